/*
 * Opens and closes server-side user sessions at api/MobileUserSession and keeps
 * App.SettingsService in step with the outcome. LoginAsync posts the stored credentials and hands
 * the session to SettingsService.Login only when the reply carries a session GUID. Any other
 * outcome clears the stored user and may show a dialog. LogoutAsync closes the stored session on
 * the server when one exists, then clears the local login. Both record analytics events for
 * request, completion and failure.
 */
using Acr.UserDialogs;
using JalteTo.Mobile.Core;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Cyvolin.Models;
using Cyvolin.ViewModels;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class UserSessionService : IUserSessionService
    {
        private readonly IRequestProvider _requestProvider;
        private const string ApiUrlBase = "api/MobileUserSession";

        public UserSessionService(IRequestProvider requestProvider)
        {
            try
            {
                _requestProvider = requestProvider;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<UserSession> LoginAsync(Enumerations.SystemLoginType type)
        {
            try
            {
                Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Login_1_Request);
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                // A missing or malformed stored GUID does not stop the login: TryParse leaves
                // userGUID at its default, and the other identifiers are still sent.
                _ = Guid.TryParse(App.SettingsService.UserGUID, out Guid userGUID);
                // Each attempt gets a fresh session GUID. The request carries whatever identifiers
                // and password the settings hold at call time, with the login type cast to a byte.
                UserSession param = new UserSession()
                {
                    UserSessionGUID = Guid.NewGuid(),
                    User = new User()
                    {
                        UserGUID = userGUID,
                        FacebookId = App.SettingsService.FacebookId,
                        GoogleId = App.SettingsService.GoogleId,
                        AppleId = App.SettingsService.AppleId,
                        Mobile = App.SettingsService.Mobile,
                        Email = App.SettingsService.Email
                    },
                    Password = App.SettingsService.Password,
                    StatusID = (int)CoreEnumerations.SystemUserSessionStatus.Login,
                    SystemLoginTypeID = (byte)type
                };

                UserSession result = null;

                HttpResponseMessage response = await _requestProvider.PostAsync(uri, param);
                if (response.IsSuccessStatusCode)
                {
                    Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Login_2_Completed);
                    string content = await response.Content.ReadAsStringAsync();
                    result = await Task.Run(() => JsonConvert.DeserializeObject<UserSession>(content, RequestProvider.SerializerSettings));

                    // Only a reply with a UserSessionGUID counts as logged in. A success status
                    // without one falls through to the failure path, after Completed was already
                    // tracked.
                    if (result != null)
                        if (result.UserSessionGUID.HasValue)
                        {
                            App.SettingsService.Login(result);
                            return result;
                        }
                }

                // Reached on any non-success status and on a success reply without a session GUID;
                // the stored user is cleared in both cases.
                Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Login_3_Failed);
                //else user not found or wrong password
                App.SettingsService.SetUser(null);
                // Only 403, 401 and 404 show a dialog: deactivated account, wrong password and
                // user not found. Other failures return with no dialog.
                if (response.StatusCode == HttpStatusCode.Forbidden)
                    await MessageDialog.ShowAsync(AppResources.MSG_UserAccountDeactivated, AppResources.MSG_UserAccountDeactivated_Title, "OK");
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    await MessageDialog.ShowAsync(AppResources.MSG_WrongPassword, AppResources.MSG_WrongPassword_Title, "OK");
                else if (response.StatusCode == HttpStatusCode.NotFound)
                    await MessageDialog.ShowAsync(AppResources.MSG_UserNotFound, AppResources.MSG_UserNotFound_Title, "OK");
                // Null after a failed status. After a success reply without a GUID it is that
                // deserialized session, so callers must check UserSessionGUID and not only null.
                return result;

            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<UserSession> LogoutAsync()
        {
            try
            {
                Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Logout_1_Request);
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase);
                UserSession result = null;
                // No session is stored when none was opened on the server: nothing to close there.
                if (Guid.TryParse(App.SettingsService.UserSessionGUID, out Guid userSessionGUID))
                {
                    // The stored session GUID is sent with Logout status by PUT to the same base
                    // address that login posts to.
                    UserSession param = new UserSession()
                    {
                        UserSessionGUID = userSessionGUID,
                        StatusID = (int)CoreEnumerations.SystemUserSessionStatus.Logout
                    };

                    result = await _requestProvider.PutAsync<UserSession>(uri, param);
                }
                // Failed is tracked when no session was stored or the server returned nothing; the
                // local logout still proceeds.
                if (result == null) Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Logout_3_Failed);
                // Runs whether or not the server returned a session, so a failed server logout
                // still clears local state. An exception from PutAsync skips this step.
                App.SettingsService.Logout();
                if (result != null) Functions.Analytics_TrackEvent(CoreAnalyticsEventNames.Logout_2_Completed);

                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
