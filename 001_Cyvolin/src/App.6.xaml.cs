using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Constants;
using JalteTo.Mobile.Core.DataAccess;
using Cyvolin.DataAccess;
using Cyvolin.Services;
using Cyvolin.Stores;
using Cyvolin.ViewModel;
using Cyvolin.Views;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyvolin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : BaseApp
    {
        /// <summary>
        /// Static, so the value is shared app-wide and survives page changes; it starts false and
        /// only changes when set explicitly.
        /// </summary>
        public static bool IsFromPushNotification { get; set; } = false;
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static string EventID { get; set; }
    }
}
