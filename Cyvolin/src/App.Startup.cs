using System;
using JalteTo.Mobile.Core.Base;
using JalteTo.Mobile.Core.Exceptions;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Cyvolin.Services;
using Cyvolin.ViewModels;
using Xamarin.Forms;

namespace Cyvolin
{
    public partial class App : BaseApp
    {
        protected override void OnStart()
        {
            AppCenter.Start($"android={Definitions.AppCenterAndroidKey};ios={Definitions.AppCenterIosKey}", typeof(Analytics), typeof(Crashes));

            // Track Open App
            Analytics.TrackEvent("Event:AppOpen");

            // Login registers the device for push; on later starts a signed-in user who agreed to
            // notifications only has the registration refreshed (it re-registers when the token changed).
            if (SettingsService.IsLoggedIn && !SettingsService.IsGuestUser && SettingsService.IsAgreeNotifications)
                RefreshPushRegistration();
        }

        async void RefreshPushRegistration()
        {
            try
            {
                await ViewModelLocator.Resolve<IAzureNotificationDeviceInstallationService>().RefreshRegistrationAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
