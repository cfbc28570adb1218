using Cyvolin.LocalDatabases;
using Cyvolin.Services;
using JalteTo.Mobile.Core.Base;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        /// <summary>
        /// The app-wide settings and local database that services and view models read.
        /// </summary>
        public static ISettingsService SettingsService { get; set; }

        public static MainDatabase LocalDatabase { get; set; }
    }
}
