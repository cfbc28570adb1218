/*
 * Registers, deregisters and refreshes this device's push notification installation through the
 * api/AzureNotification routes. Registration builds a tag list from the user GUID, the GUIDs of
 * active preference mappings fetched live, and one broadcast tag per notification category the
 * user agreed to. It then asks the platform IDeviceInstallationService for an installation
 * carrying those tags and posts it to UpdateInstallation. The reply's push channel and tags are
 * cached in settings, and RefreshRegistrationAsync compares that cached channel with the
 * platform's current token to decide whether to register again. Every method logs a failure and
 * rethrows it.
 */
using Microsoft.AppCenter.Analytics;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;

namespace Cyvolin.Services
{
    public class AzureNotificationDeviceInstallationService : BaseDataService<DeviceInstallation>, IAzureNotificationDeviceInstallationService
    {
        /// <summary>
        /// Source of the live preference mappings whose GUIDs become per-preference notification
        /// tags.
        /// </summary>
        private readonly IUserProductProfileMappingService UserProductProfileMappingService;

        public AzureNotificationDeviceInstallationService(JalteTo.Mobile.Core.Services.IRequestProvider requestProvider, IUserProductProfileMappingService userProductProfileMappingService)
            : base(requestProvider, "api/AzureNotification")
        {
            UserProductProfileMappingService = userProductProfileMappingService;
        }

        public async Task<DeviceInstallation> RegisterDeviceAsync()
        {
            try
            {
                // The user's GUID is always the first tag, so even a user with no preferences or
                // consents still gets a personal tag.
                List<string> tags = new List<string>();
                tags.Add(App.SettingsService.UserGUID);

                List<UserProductProfileMapping> userProductProfileMappings = await UserProductProfileMappingService.GetItemsLiveAsync(Enumerations.SystemProductProfileType.Preference);
                // A null result skips preference tags entirely, and only mappings with IsActive
                // set contribute.
                if (userProductProfileMappings != null)
                {
                    List<UserProductProfileMapping> preferences = userProductProfileMappings.Where(x => x.IsActive).ToList();
                    if (preferences.Count > 0)
                    {
                        // For example, two active mappings add two GUID strings, giving three tags
                        // before the consent flags are checked.
                        tags.AddRange(preferences.Select(x => x.GUID.ToString()));
                    }
                }

                // Each consent flag adds exactly one fixed broadcast tag; a user who agreed to
                // none of them receives only personal and preference tags.
                if (App.SettingsService.IsAgreeNotifications_BeautyTips)
                    tags.Add(Definitions.NotificationBroadcastTag_BeautyTips);
                if (App.SettingsService.IsAgreeNotifications_Events)
                    tags.Add(Definitions.NotificationBroadcastTag_Event);
                if (App.SettingsService.IsAgreeNotifications_FeaturedProducts)
                    tags.Add(Definitions.NotificationBroadcastTag_FeaturedProduct);
                if (App.SettingsService.IsAgreeNotifications_Promos)
                    tags.Add(Definitions.NotificationBroadcastTag_Promo);
                if (App.SettingsService.IsAgreeNotifications_Recipes)
                    tags.Add(Definitions.NotificationBroadcastTag_Recipe);

                // Resolved on each call from the service container, so the platform-specific
                // implementation supplies the device id, token and installation shape.
                IDeviceInstallationService installationService = ServiceContainer.Resolve<IDeviceInstallationService>();
                DeviceInstallation installation = installationService.GetDeviceInstallation(tags.ToArray());

                // The route is the API connection string, then ApiUrlBase, then
                // UpdateInstallation; a null ApiUrlBase falls back to an empty segment.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "UpdateInstallation");
                DeviceInstallation returnResult = await _requestProvider.PostAsync<DeviceInstallation>(uri, installation, "", true);

                // Settings are updated only when the server returns an installation; the stored
                // channel is what RefreshRegistrationAsync compares against later.
                if (returnResult != null)
                {
                    App.SettingsService.AzureNotificationToken = returnResult.PushChannel;
                    App.SettingsService.AzureNotificationTags = JsonConvert.SerializeObject(returnResult.Tags);
                }

                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task DeregisterDeviceAsync()
        {
            try
            {
                IDeviceInstallationService installationService = ServiceContainer.Resolve<IDeviceInstallationService>();
                // Removal needs only the installation id, so the posted object carries no tags or
                // token.
                string deviceId = installationService.GetDeviceId();

                DeviceInstallation installation = new DeviceInstallation()
                {
                    InstallationId = deviceId
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase ?? "", "DeleteInstallation");
                await _requestProvider.PostAsync<DeviceInstallation>(uri, installation, "", true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task RefreshRegistrationAsync()
        {
            try
            {
                IDeviceInstallationService installationService = ServiceContainer.Resolve<IDeviceInstallationService>();

                // Registers again only when the platform holds a non-blank token that differs from
                // the cached one; for example, a cached null with a new token triggers
                // registration, while an unchanged token does nothing.
                if (!string.IsNullOrWhiteSpace(installationService.Token) &&
                    App.SettingsService.AzureNotificationToken != installationService.Token)
                {
                    await RegisterDeviceAsync();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
