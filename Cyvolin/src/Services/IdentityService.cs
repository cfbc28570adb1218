using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using JalteTo.Mobile.Core.Models;
using JalteTo.Mobile.Core.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    /// <summary>
    /// Gets the API's bearer token from its OAuth2 token endpoint (connect/token) and keeps it in
    /// the settings (AccessToken, RefreshToken, TokenExpiryDateTime). The stored credentials are
    /// the e-mail, or the guest's UserGUID, with Settings.Password; without them the app gets a
    /// token of its own (client credentials), which a login binds to the user on the server.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private static readonly HttpClient _httpClient = new HttpClient();
        private static readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        private readonly ISettingsService _settingsService;

        public IdentityService(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        private string ConnectUri(string path)
        {
            try
            {
                return UriHelper.CombineUri(_settingsService.ApiConnectionString, "connect", path);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public string CreateAuthorizationRequest()
        {
            try
            {
                return ConnectUri("authorize");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public string CreateLogoutRequest(string token)
        {
            try
            {
                return ConnectUri("endsession") + "?id_token_hint=" + Uri.EscapeDataString(token ?? "");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// The stored token while it is valid, else a refreshed or new one.
        /// </summary>
        public async Task<UserToken> GetTokenAsync()
        {
            await _lock.WaitAsync();
            try
            {
                if (!string.IsNullOrEmpty(_settingsService.AccessToken) && _settingsService.TokenExpiryDateTime > DateTime.UtcNow)
                {
                    return new UserToken()
                    {
                        AccessToken = _settingsService.AccessToken,
                        RefreshToken = _settingsService.RefreshToken,
                        IdToken = _settingsService.AuthIdToken,
                        TokenType = "Bearer",
                        ExpiresIn = (int)(_settingsService.TokenExpiryDateTime.Value - DateTime.UtcNow).TotalSeconds
                    };
                }
                return await RefreshTokenAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
            finally
            {
                _lock.Release();
            }
        }

        public Task<UserToken> GetTokenAsync(string username, string password)
        {
            try
            {
                return RequestTokenAsync(new Dictionary<string, string>()
                {
                    ["grant_type"] = "password",
                    ["username"] = username,
                    ["password"] = password
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Refreshes the held token; when none is held or the server refuses it, a new token is
        /// requested with the stored credentials, and without credentials for the app itself.
        /// </summary>
        public async Task<UserToken> RefreshTokenAsync()
        {
            try
            {
                UserToken token = null;
                if (!string.IsNullOrEmpty(_settingsService.AccessToken) && !string.IsNullOrEmpty(_settingsService.RefreshToken))
                {
                    token = await RequestTokenAsync(new Dictionary<string, string>()
                    {
                        ["grant_type"] = "refresh_token",
                        ["refresh_token"] = _settingsService.RefreshToken
                    });
                }

                string username = _settingsService.IsGuestUser ? _settingsService.UserGUID : _settingsService.Email;
                if (token == null && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(_settingsService.Password))
                    token = await GetTokenAsync(username, _settingsService.Password);

                return token ?? await RequestTokenAsync(new Dictionary<string, string>() { ["grant_type"] = "client_credentials" });
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Posts the form to the token endpoint and stores the reply; a refused request gives null.
        /// </summary>
        private async Task<UserToken> RequestTokenAsync(Dictionary<string, string> form)
        {
            try
            {
                using (var response = await _httpClient.PostAsync(ConnectUri("token"), new FormUrlEncodedContent(form)))
                {
                    if (!response.IsSuccessStatusCode)
                        return null;

                    var token = JsonConvert.DeserializeObject<UserToken>(await response.Content.ReadAsStringAsync());
                    if (string.IsNullOrEmpty(token?.AccessToken))
                        return null;

                    _settingsService.AccessToken = token.AccessToken;
                    _settingsService.RefreshToken = token.RefreshToken ?? string.Empty;
                    _settingsService.TokenExpiryDateTime = DateTime.UtcNow.AddSeconds(token.ExpiresIn);
                    return token;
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
