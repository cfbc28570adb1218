/*
 * Handles the mobile user account against api/usermobile: loading a user by ID, looking one up by
 * email or by Facebook, Google or Apple ID, updating the profile, changing the password and
 * fetching the stored password. The four lookups share one shape. Each posts its key in
 * RequestParameter.SearchText and deserializes the body on success; otherwise it can show a
 * translated error dialog and returns null. UpdateUserAsync also registers or deregisters Azure
 * push notifications to match the saved profile. Every method logs and rethrows exceptions, and
 * every address starts from App.SettingsService.ApiConnectionString.
 */
using Acr.UserDialogs;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Resources;
using JalteTo.Mobile.Core.Services;
using Microsoft.AppCenter.Analytics;
using Cyvolin.Models;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Base path of every request here. Some methods append their action by string
        /// concatenation, others pass it to CombineUri as a separate segment.
        /// </summary>
        private const string ApiUrlBase = "api/usermobile";

        /// <summary>
        /// Assigned once in the constructor and used by every call; a null provider is stored
        /// without a check and fails only on first use.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        public UserService(IRequestProvider requestProvider)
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

        /// <summary>
        /// Loads one user by numeric ID with a GET. It shows no dialog; any exception is logged and
        /// rethrown.
        /// </summary>
        public async Task<User> GetUserAsync(int userID)
        {
            try
            {
                // The ID is appended to the base path, so user 15 becomes api/usermobile/15 under
                // the connection string.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/" + userID);
                User user = await _requestProvider.GetAsync<User>(uri);
                return user;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Finds a user by email. Any non-success response gives null, with a dialog shown first
        /// only when displayErrorMessage is true.
        /// </summary>
        public async Task<User> GetUser_ByMail_Async(string email, bool displayErrorMessage)
        {
            try
            {
                // Only SearchText is set; the other RequestParameter fields keep their defaults.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = email
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "getbymail");
                // Stays null unless the response succeeds, so callers must treat null as not found
                // or failed, whether or not a dialog was shown.
                User returnResult = null;
                // The untyped PostAsync overload is used here so the status code stays available
                // for the error mapping below.
                HttpResponseMessage response = await _requestProvider.PostAsync(uri, param);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    // Deserialization runs in a thread-pool task with the provider's shared
                    // serializer settings, which keeps JSON parsing off the calling thread.
                    returnResult = await Task.Run(() => JsonConvert.DeserializeObject<User>(content, RequestProvider.SerializerSettings));
                }
                else
                {
                    // With displayErrorMessage false, failures are silent and only the null result
                    // reports them.
                    if (displayErrorMessage)
                    {
                        string message = string.Empty;
                        // Maps the status to a translation key. 404 gives
                        // EmailUserAccountNotFound; 403 and 300 give MSG_UserNotFound; 400, 500
                        // and any other code give MSG_ErrorOccured.
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                message = Translator.Translate("EmailUserAccountNotFound");
                                break;

                            case HttpStatusCode.Forbidden:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.Ambiguous:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.BadRequest:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            case HttpStatusCode.InternalServerError:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            default:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;
                        }
                        // The status name is appended, so a 404 shows the translated text, a new
                        // line, then "(Code:NotFound)".
                        MessageDialog.Show(message + Environment.NewLine + "(Code:" + response.StatusCode.ToString() + ")", "", "OK");
                    }
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                // Network and parsing errors land here and are logged and rethrown; they never
                // reach the dialog above.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<User> GetUser_ByFacebookId_Async(string facebookId, bool displayErrorMessage)
        {
            try
            {
                // Same flow as the email lookup; only the key and the getbyfacebookid action
                // differ. Keep the four lookups in step when changing their shape.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = facebookId
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "getbyfacebookid");
                User returnResult = null;
                HttpResponseMessage response = await _requestProvider.PostAsync(uri, param);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    returnResult = await Task.Run(() => JsonConvert.DeserializeObject<User>(content, RequestProvider.SerializerSettings));
                }
                else
                {
                    if (displayErrorMessage)
                    {
                        string message = string.Empty;
                        // Uses the same status-to-key table as the email lookup, including
                        // EmailUserAccountNotFound for 404.
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                message = Translator.Translate("EmailUserAccountNotFound");
                                break;

                            case HttpStatusCode.Forbidden:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.Ambiguous:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.BadRequest:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            case HttpStatusCode.InternalServerError:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            default:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;
                        }
                        MessageDialog.Show(message + Environment.NewLine + "(Code:" + response.StatusCode.ToString() + ")", "", "OK");
                    }
                }
                // Null whenever the response failed, with or without the dialog.
                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<User> GetUser_ByGoogleId_Async(string googleId, bool displayErrorMessage)
        {
            try
            {
                // The Google ID goes in SearchText and the getbygoogleid action selects the
                // lookup; the rest mirrors the email lookup.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = googleId
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "getbygoogleid");
                User returnResult = null;
                HttpResponseMessage response = await _requestProvider.PostAsync(uri, param);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    returnResult = await Task.Run(() => JsonConvert.DeserializeObject<User>(content, RequestProvider.SerializerSettings));
                }
                else
                {
                    if (displayErrorMessage)
                    {
                        string message = string.Empty;
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                message = Translator.Translate("EmailUserAccountNotFound");
                                break;

                            case HttpStatusCode.Forbidden:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.Ambiguous:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.BadRequest:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            case HttpStatusCode.InternalServerError:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            default:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;
                        }
                        MessageDialog.Show(message + Environment.NewLine + "(Code:" + response.StatusCode.ToString() + ")", "", "OK");
                    }
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<User> GetUser_ByAppleId_Async(string appleId, bool displayErrorMessage)
        {
            try
            {
                // The Apple ID goes in SearchText for getbyappleid; success, dialog and null
                // handling match the other three lookups.
                RequestParameter param = new RequestParameter()
                {
                    SearchText = appleId
                };

                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase, "getbyappleid");
                User returnResult = null;
                HttpResponseMessage response = await _requestProvider.PostAsync(uri, param);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    returnResult = await Task.Run(() => JsonConvert.DeserializeObject<User>(content, RequestProvider.SerializerSettings));
                }
                else
                {
                    if (displayErrorMessage)
                    {
                        string message = string.Empty;
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.NotFound:
                                message = Translator.Translate("EmailUserAccountNotFound");
                                break;

                            case HttpStatusCode.Forbidden:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.Ambiguous:
                                message = Translator.Translate("MSG_UserNotFound");
                                break;

                            case HttpStatusCode.BadRequest:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            case HttpStatusCode.InternalServerError:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;

                            default:
                                message = Translator.Translate("MSG_ErrorOccured");
                                break;
                        }
                        MessageDialog.Show(message + Environment.NewLine + "(Code:" + response.StatusCode.ToString() + ")", "", "OK");
                    }
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Saves profile changes, then aligns push notification registration with the saved choice.
        /// </summary>
        public async Task<User> UpdateUserAsync(User user)
        {
            try
            {
                // UpdateProfile is appended to the base path by concatenation, giving
                // api/usermobile/UpdateProfile.
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/UpdateProfile");
                // The whole user object is posted and the server's version comes back. That
                // returned copy, not the argument, drives the notification choice below.
                User result = await _requestProvider.PostAsync<User>(uri, user);
                // Registration changes only when a result came back, it reports success and
                // someone is logged in; otherwise the result is returned unchanged.
                if (result != null)
                    if (result.Result_IsSuccess)
                    {
                        //Update azure notification registration accordingly
                        if (App.SettingsService.IsLoggedIn)
                        {
                            // Follows the saved IsAgreeNotifications flag: true registers with
                            // Azure notifications and false deregisters, so the device matches the
                            // profile just stored.
                            if (result.IsAgreeNotifications) AzureNotificationFunctions.RegisterAzureNotification();
                            else AzureNotificationFunctions.DeregisterAzureNotification();
                        }
                    }
                // Returned even when Result_IsSuccess is false, so callers must check that flag
                // themselves.
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<ChangePasswordParameter> ChangePasswordAsync(ChangePasswordParameter param)
        {
            try
            {
                string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/ChangePassword");
                // Returns the reply deserialized as ChangePasswordParameter rather than the
                // argument, so the caller reads the outcome flags from the return value.
                ChangePasswordParameter result = await _requestProvider.PostAsync<ChangePasswordParameter>(uri, param);
                return result;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Requests the stored password for the current user's GUID from the GetMyPassword action.
        /// </summary>
        public async Task<string> GetMyPassword()
        {
            try
            {
                // Null is returned with no request at all when the stored UserGUID does not parse
                // as a GUID, for example when it is null.
                string returnResult = null;
                if (Guid.TryParse(App.SettingsService.UserGUID, out Guid GUID))
                {
                    RequestParameter param = new RequestParameter()
                    {
                        GUID = GUID
                    };

                    string uri = UriHelper.CombineUri(App.SettingsService.ApiConnectionString, ApiUrlBase + "/GetMyPassword");

                    // Uses the two-type PostAsync overload, so the body is read as a string
                    // result.
                    returnResult = await _requestProvider.PostAsync<string, RequestParameter>(uri, param);
                }
                return returnResult;
            }
            catch (Exception ex)
            {
                // Logged and rethrown like every other method here.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
