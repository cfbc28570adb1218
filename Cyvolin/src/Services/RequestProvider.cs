/*
 * Sends the app's JSON calls through one static HttpClient. Each public method supplies a request
 * builder, SendAsync attaches the token and retries once, and ReadAsync turns the response into a
 * result or an exception. Requests come from a builder because an HttpRequestMessage can be sent
 * only once, so the retry after a 401 needs a fresh message with fresh content. ReadAsync disposes
 * every response it reads, while the raw PostAsync leaves its response to the caller to dispose.
 */
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Services;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Cyvolin.Services
{
    /// <summary>
    /// JSON over one shared HttpClient. With requireToken the call carries the bearer token
    /// IIdentityService gives; a refused token is renewed once and the call sent again.
    /// Typed calls throw on a failed status (401/403 ServiceAuthenticationException, others
    /// HttpRequestException); the raw PostAsync returns the response as it came.
    /// </summary>
    public class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// Null properties are omitted when writing. The same settings serve ToJson and ReadAsync,
        /// and they are public for other callers.
        /// </summary>
        public static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Static, so every instance shares one client and its connection pool.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        private readonly IIdentityService _identityService;

        public RequestProvider(IIdentityService identityService)
        {
            _identityService = identityService;
        }

        public async Task<TResult> GetAsync<TResult>(string uri, bool requireToken = true)
        {
            try
            {
                // A GET carries no body and no extra header, hence the null content builder and
                // empty header.
                return await ReadAsync<TResult>(await SendAsync(HttpMethod.Get, uri, null, "", requireToken));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task<TResult> PostAsync<TResult>(string uri, object data, string header = "", bool requireToken = true)
        {
            try
            {
                // Routing through the generic overload with object changes nothing in the JSON,
                // because serialization uses the runtime type of data.
                return PostAsync<TResult, object>(uri, data, header, requireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public Task<HttpResponseMessage> PostAsync(string uri, object data, string header = "", bool requireToken = true)
        {
            try
            {
                // The lambda postpones serialization until each send, so a retry serializes data
                // again into new content.
                return SendAsync(HttpMethod.Post, uri, () => ToJson(data), header, requireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<TResult> PostAsync<TResult, TParameter>(string uri, TParameter data, string header = "", bool requireToken = true)
        {
            try
            {
                return await ReadAsync<TResult>(await SendAsync(HttpMethod.Post, uri, () => ToJson(data), header, requireToken));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Posts form-encoded data with the client's id and secret as Basic authentication.
        /// </summary>
        public async Task<TResult> PostAsync<TResult>(string uri, string data, string clientId, string clientSecret, bool requireToken = true)
        {
            try
            {
                Func<HttpRequestMessage> build = () =>
                {
                    // The request is rebuilt from data on each attempt, and a null body is sent as
                    // an empty form.
                    var request = new HttpRequestMessage(HttpMethod.Post, uri)
                    {
                        Content = new StringContent(data ?? "", Encoding.UTF8, "application/x-www-form-urlencoded")
                    };
                    // For example, id "app" and secret "s" give "app:s", which is UTF-8 encoded
                    // and then Base64 encoded. With requireToken true and a token present,
                    // WithToken later replaces this Basic value with Bearer.
                    if (!string.IsNullOrEmpty(clientId))
                        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes($"{clientId}:{clientSecret}")));
                    return request;
                };
                return await ReadAsync<TResult>(await SendAsync(build, requireToken));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task<TResult> PutAsync<TResult>(string uri, TResult data, string header = "", bool requireToken = true)
        {
            try
            {
                // The same type is sent and read back.
                return await ReadAsync<TResult>(await SendAsync(HttpMethod.Put, uri, () => ToJson(data), header, requireToken));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        public async Task DeleteAsync(string uri, bool requireToken = true)
        {
            try
            {
                // Reading as object applies the status checks; any body is parsed and dropped.
                await ReadAsync<object>(await SendAsync(HttpMethod.Delete, uri, null, "", requireToken));
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private static HttpContent ToJson(object data)
        {
            try
            {
                return new StringContent(JsonConvert.SerializeObject(data, SerializerSettings), Encoding.UTF8, "application/json");
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// A non-empty header names a request header sent with a new GUID.
        /// </summary>
        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string uri, Func<HttpContent> content, string header, bool requireToken)
        {
            try
            {
                return SendAsync(() =>
                {
                    // Invoking the content builder on each build gives every attempt its own
                    // HttpContent. A null builder sends no body.
                    var request = new HttpRequestMessage(method, uri) { Content = content?.Invoke() };
                    // A fresh GUID is made per build, so a retried request carries a different
                    // value from the first attempt.
                    if (!string.IsNullOrEmpty(header))
                        request.Headers.Add(header, Guid.NewGuid().ToString());
                    return request;
                }, requireToken);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> build, bool requireToken)
        {
            try
            {
                // Without a token the request goes once, with no retry on 401.
                if (!requireToken)
                    return await _httpClient.SendAsync(build());

                var token = await _identityService.GetTokenAsync();
                var response = await _httpClient.SendAsync(WithToken(build(), token?.AccessToken));
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The server no longer knows the token (it expired or the server restarted).
                    var renewed = await _identityService.RefreshTokenAsync();
                    // The request is sent again only when the refresh yields a token different
                    // from the one just refused. Otherwise the 401 response is returned and
                    // ReadAsync turns it into ServiceAuthenticationException. A second 401 is
                    // never retried.
                    if (renewed != null && renewed.AccessToken != token?.AccessToken)
                    {
                        // The refused response is disposed before it is replaced, so only the
                        // final response reaches the caller.
                        response.Dispose();
                        response = await _httpClient.SendAsync(WithToken(build(), renewed.AccessToken));
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private static HttpRequestMessage WithToken(HttpRequestMessage request, string accessToken)
        {
            try
            {
                // Without a token the request goes unauthenticated, and a resulting 401 leads to
                // the refresh above.
                if (!string.IsNullOrEmpty(accessToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                return request;
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }

        private static async Task<TResult> ReadAsync<TResult>(HttpResponseMessage response)
        {
            try
            {
                using (response)
                {
                    // The body is read before the status checks so that exceptions can carry the
                    // server's text.
                    string content = await response.Content.ReadAsStringAsync();

                    // 401 and 403 are split off first, so callers can tell sign-in failures from
                    // other errors.
                    if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                        throw new ServiceAuthenticationException(content);

                    // For example, a 404 yields "404 Not Found: " followed by the body.
                    if (!response.IsSuccessStatusCode)
                        throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {content}");

                    // An empty body gives default(TResult): null for reference types, 0 for
                    // numbers.
                    return string.IsNullOrEmpty(content) ? default(TResult) : JsonConvert.DeserializeObject<TResult>(content, SerializerSettings);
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
