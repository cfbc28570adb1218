/*
 * Holds app-wide static state on the App class: a push-notification flag, an event ID, the
 * settings service and local database, and the current user ID taken from settings.
 */
using JalteTo.Mobile.Core.Base;
using Cyvolin.LocalDatabases;
using Cyvolin.Services;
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
        /// Static, so one value is shared by the whole app; it starts as false.
        /// </summary>
        public static bool IsFromPushNotification { get; set; } = false;
        public static string EventID { get; set; }

        /// <summary>
        /// The app-wide settings and local database that services and view models read.
        /// </summary>
        public static ISettingsService SettingsService { get; set; }

        public static MainDatabase LocalDatabase { get; set; }

        /// <summary>
        /// Gives 0 when SettingsService is still null.
        /// </summary>
        public override int UserID => SettingsService?.UserID ?? 0;
    }
}
