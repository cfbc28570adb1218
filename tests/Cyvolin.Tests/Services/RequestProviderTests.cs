/*
 * Runs RequestProvider against the local stub API server, which holds one e-mail user and one
 * product. It checks how access tokens are obtained, stored in Settings and renewed, and how
 * failed statuses surface. Provider builds a new RequestProvider on every use. Tokens and
 * credentials carry over only through the shared Settings, which the tests change between calls.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cyvolin.Models;
using Cyvolin.Services;
using JalteTo.Mobile.Core.Exceptions;
using JalteTo.Mobile.Core.Helpers;
using Xunit;

namespace Cyvolin.Tests.Services
{
    [Collection("AppServices")]
    public class RequestProviderTests : ApiServerTest
    {
        RequestProvider Provider => new RequestProvider(new IdentityService(Settings));
        /// <summary>
        /// Builds an absolute address under the server's base address in Settings.
        /// </summary>
        string Uri(params string[] parts) => UriHelper.CombineUri(Settings.ApiConnectionString, UriHelper.CombineUri(parts));

        [Fact]
        public async Task UserCallsCarryTheStoredCredentialsToken_AndARefusedTokenIsRenewed()
        {
            Settings.Email = "tess@example.com";
            Settings.Password = "H1";

            // With stored credentials, the first user call obtains a token and stores it in
            // Settings.
            Assert.NotNull(await Provider.GetAsync<UserPointBalance>(Uri("api/userpoint/balance")));
            string first = Settings.AccessToken;
            Assert.False(string.IsNullOrEmpty(first));

            Store.Tokens.Clear(); // the server forgets every token, as after a restart
            Assert.NotNull(await Provider.GetAsync<UserPointBalance>(Uri("api/userpoint/balance")));
            // When the server no longer knows the token, the call still succeeds with a newly
            // issued token.
            Assert.NotEqual(first, Settings.AccessToken);
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedForTheSameUser()
        {
            Settings.Email = "tess@example.com";
            Settings.Password = "H1";
            await Provider.GetAsync<UserPointBalance>(Uri("api/userpoint/balance"));
            string first = Settings.AccessToken;

            // An expiry in the past forces a refresh before the next call.
            Settings.TokenExpiryDateTime = System.DateTime.UtcNow.AddMinutes(-1);
            Settings.Password = "wrong"; // only the refresh token can give the user's token now

            Assert.NotNull(await Provider.GetAsync<UserPointBalance>(Uri("api/userpoint/balance")));
            Assert.NotEqual(first, Settings.AccessToken);
        }

        [Fact]
        public async Task WithoutCredentials_TheAppTokenIsRefusedUserData()
        {
            // Without credentials, an app token is obtained and stored, but user data is refused
            // with ServiceAuthenticationException.
            await Assert.ThrowsAsync<ServiceAuthenticationException>(() => Provider.GetAsync<UserPointBalance>(Uri("api/userpoint/balance")));
            Assert.False(string.IsNullOrEmpty(Settings.AccessToken));
        }

        [Fact]
        public async Task AFailedStatusThrowsFromTypedCalls_TheRawPostReturnsIt()
        {
            // The seed holds only product 1. Typed calls throw on the failed status, whereas the
            // raw PostAsync returns the 404 response for the caller to inspect.
            await Assert.ThrowsAsync<HttpRequestException>(() => Provider.GetAsync<Product>(Uri("api/Product/99")));

            var response = await Provider.PostAsync(Uri("api/usermobile/getbymail"), new RequestParameter { SearchText = "nobody@example.com" });
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
