using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using CyvolinApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Cyvolin.Tests.Api
{
    /// <summary>The rules of stubs/CyvolinApi, through HTTP on 127.0.0.1, each test on a fresh server with this seed.</summary>
    public class ApiTests : IAsyncLifetime
    {
        const string Seed = """
        {
          "Users": [
            { "UserID": 1, "UserGUID": "11111111-1111-1111-1111-111111111111", "Email": "tess@example.com", "FacebookId": "fb-1", "Password": "H1", "FirstName": "Tess", "ProductProfileIDs": [1] },
            { "UserID": 2, "UserGUID": "22222222-2222-2222-2222-222222222222", "Email": "gone@example.com", "Password": "H2", "IsRemoved": true },
            { "UserID": 3, "UserGUID": "E25B1EBA-1069-4348-941B-8DA3EDED9078", "Password": "G", "FirstName": "Guest" }
          ],
          "ProductProfiles": [ { "ProductProfileID": 1, "SystemProductProfileTypeID": 1, "Description": "Vegan" },
                               { "ProductProfileID": 2, "SystemProductProfileTypeID": 2, "Description": "Nuts" } ],
          "Products": [ { "ProductID": 1, "Name": "Cream", "ProductProfileIDs": [1] }, { "ProductID": 2, "Name": "Nut butter", "ProductProfileIDs": [2] } ],
          "BeautyTips": [
            { "BeautyTipID": 1, "DateCreated": "2026-12-01T00:00:00+00:00", "BeautyTipSteps": [ { "BeautyTipProducts": [ { "ProductID": 1 } ] } ] },
            { "BeautyTipID": 2, "DateCreated": "2026-11-01T00:00:00+00:00", "BeautyTipSteps": [ { "BeautyTipProducts": [ { "ProductID": 2 } ] } ] },
            { "BeautyTipID": 3, "DateCreated": "2026-10-01T00:00:00+00:00" }
          ],
          "QRCodes": [
            { "QRCodeID": 1, "Code": "QR-OK", "Points": 100, "ValidFrom": "2026-01-01T00:00:00+00:00", "ValidTo": "2030-12-31T00:00:00+00:00" },
            { "QRCodeID": 2, "Code": "QR-LATE", "Points": 5, "ValidFrom": "2029-01-01T00:00:00+00:00", "ValidTo": "2030-12-31T00:00:00+00:00" },
            { "QRCodeID": 3, "Code": "QR-OLD", "Points": 5, "ValidFrom": "2025-01-01T00:00:00+00:00", "ValidTo": "2025-12-31T00:00:00+00:00" }
          ]
        }
        """;

        WebApplication _app;
        Store _store;
        HttpClient _http;
        string _seedFile;

        public Task InitializeAsync()
        {
            _seedFile = Path.GetTempFileName();
            File.WriteAllText(_seedFile, Seed);
            _app = Program.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", _seedFile, "--Logging:LogLevel:Default=Warning" });
            _store = _app.Services.GetRequiredService<Store>();
            _store.Now = () => new DateTimeOffset(2026, 12, 13, 12, 0, 0, TimeSpan.Zero);
            _http = new HttpClient { BaseAddress = new Uri(_app.Urls.First()) };
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            _http.Dispose();
            await _app.StopAsync();
            await _app.DisposeAsync();
            File.Delete(_seedFile);
        }

        async Task<HttpResponseMessage> Send(HttpMethod method, string path, object body, string token)
        {
            var req = new HttpRequestMessage(method, path);
            if (body != null) req.Content = new StringContent(body as string ?? System.Text.Json.JsonSerializer.Serialize(body), Encoding.UTF8, "application/json");
            if (token != null) req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return await _http.SendAsync(req);
        }

        async Task<JsonNode> Post(string path, object body, string token = null)
        {
            var res = await Send(HttpMethod.Post, path, body, token);
            Assert.True(res.IsSuccessStatusCode, $"{path}: {res.StatusCode}");
            return JsonNode.Parse(await res.Content.ReadAsStringAsync());
        }

        async Task<string> Token(params (string, string)[] form)
        {
            var res = await _http.PostAsync("connect/token", new FormUrlEncodedContent(form.Select(f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2))));
            return res.IsSuccessStatusCode ? (string)JsonNode.Parse(await res.Content.ReadAsStringAsync())["access_token"] : null;
        }

        Task<string> Anonymous() => Token(("grant_type", "client_credentials"));

        static object Login(int type, string key, string password) => new
        {
            SystemLoginTypeID = type, Password = password, UserSessionGUID = Guid.NewGuid(),
            User = new { Email = type == 1 ? key : null, FacebookId = type == 3 ? key : null }
        };

        async Task<string> LoggedIn(string email, string password)
        {
            var token = await Anonymous();
            await Post("api/MobileUserSession", Login(1, email, password), token);
            return token;
        }

        [Theory]
        [InlineData(1, "tess@example.com", "H1", HttpStatusCode.OK)]
        [InlineData(3, "fb-1", "H1", HttpStatusCode.OK)]
        [InlineData(1, "nobody@example.com", "H1", HttpStatusCode.NotFound)]
        [InlineData(1, "tess@example.com", "wrong", HttpStatusCode.Unauthorized)]
        [InlineData(1, "gone@example.com", "H2", HttpStatusCode.Forbidden)]
        public async Task Login_answers_by_account_and_password(int type, string key, string password, HttpStatusCode expected)
        {
            var res = await Send(HttpMethod.Post, "api/MobileUserSession", Login(type, key, password), null);
            Assert.Equal(expected, res.StatusCode);
        }

        [Fact]
        public async Task Login_binds_the_token_and_logout_unbinds_it()
        {
            var token = await Anonymous();
            Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Get, "api/userpoint/balance", null, token)).StatusCode);

            var session = await Post("api/MobileUserSession", Login(1, "tess@example.com", "H1"), token);
            Assert.Equal(1, (int)session["User"]["UserID"]);
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Get, "api/userpoint/balance", null, token)).StatusCode);

            await Send(HttpMethod.Put, "api/MobileUserSession", new { UserSessionGUID = (string)session["UserSessionGUID"], StatusID = 2 }, token);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Get, "api/userpoint/balance", null, token)).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await Send(HttpMethod.Get, "api/userpoint/balance", null, "unknown")).StatusCode);
        }

        [Theory]
        [InlineData("tess@example.com", "H1", true)]
        [InlineData("E25B1EBA-1069-4348-941B-8DA3EDED9078", "G", true)]
        [InlineData("tess@example.com", "wrong", false)]
        [InlineData("gone@example.com", "H2", false)]
        public async Task Password_grant_needs_the_stored_hash(string username, string password, bool granted)
        {
            var token = await Token(("grant_type", "password"), ("username", username), ("password", password));
            Assert.Equal(granted, token != null);
        }

        [Fact]
        public async Task A_code_earns_points_once_per_user()
        {
            string tess = await LoggedIn("tess@example.com", "H1"), guest = await Token(("grant_type", "password"), ("username", "E25B1EBA-1069-4348-941B-8DA3EDED9078"), ("password", "G"));
            var first = await Post("api/userpoint/scanqr", new { SearchText = "QR-OK" }, tess);
            var again = await Post("api/userpoint/scanqr", new { SearchText = "QR-OK" }, tess);
            var other = await Post("api/userpoint/scanqr", new { SearchText = "QR-OK" }, guest);

            Assert.True((bool)first["IsValid"]);
            Assert.Equal(100m, (decimal)first["Points"]);
            Assert.False((bool)again["IsValid"]);
            Assert.True((bool)again["IsAlreadyEarned"]);
            Assert.True((bool)other["IsValid"]);
            var balance = JsonNode.Parse(await (await Send(HttpMethod.Get, "api/userpoint/balance", null, tess)).Content.ReadAsStringAsync());
            Assert.Equal(100m, (decimal)balance["PointBalance"]);
        }

        [Theory]
        [InlineData("QR-LATE", true, false, true)]
        [InlineData("QR-OLD", true, true, false)]
        [InlineData("NO-SUCH-CODE", false, false, false)]
        public async Task A_code_outside_its_dates_or_unknown_earns_nothing(string code, bool validScan, bool validFrom, bool validTo)
        {
            var r = await Post("api/userpoint/scanqr", new { SearchText = code }, await LoggedIn("tess@example.com", "H1"));
            Assert.False((bool)r["IsValid"]);
            Assert.Equal(validScan, (bool)r["IsValidScan"]);
            Assert.Equal(validFrom, (bool)r["IsValidDateFrom"]);
            Assert.Equal(validTo, (bool)r["IsValidDateTo"]);
        }

        async Task<int[]> Range(object parameter, string token) =>
            ((JsonArray)await Post("api/BeautyTip/GetRange", parameter, token)).Select(t => (int)t["BeautyTipID"]).ToArray();

        [Fact]
        public async Task Ranges_follow_the_caller()
        {
            string tess = await LoggedIn("tess@example.com", "H1"), guest = await Anonymous();
            await Send(HttpMethod.Get, "api/BeautyTip/2", null, tess);
            await Post("api/UserReaction", new { SystemTransactionTypeID = 1, TransactionID = 3, SystemUserReactionTypeID = 1 }, tess);

            Assert.Equal(new[] { 1, 2, 3 }, await Range(new { Type = 1 }, guest));
            Assert.Equal(3, (await Range(new { Type = 2 }, guest))[0]);
            Assert.Equal(new[] { 2 }, await Range(new { Type = 3 }, tess));
            Assert.Equal(new[] { 3 }, await Range(new { Type = 4 }, tess));
            Assert.Empty(await Range(new { Type = 4 }, guest));
            Assert.Equal(new[] { 1 }, await Range(new { Type = 1, PreferredOnly = true }, tess));
            Assert.Equal(new[] { 3 }, await Range(new { Type = 1, Skip = 2 }, guest));
        }

        [Fact]
        public async Task Likes_and_unlikes_move_the_totals()
        {
            string tess = await LoggedIn("tess@example.com", "H1"), guest = await Token(("grant_type", "password"), ("username", "E25B1EBA-1069-4348-941B-8DA3EDED9078"), ("password", "G"));
            var like = await Post("api/UserReaction", new { SystemTransactionTypeID = 1, TransactionID = 1, SystemUserReactionTypeID = 1 }, tess);
            await Post("api/UserReaction", new { SystemTransactionTypeID = 1, TransactionID = 1, SystemUserReactionTypeID = 1 }, guest);
            async Task<JsonNode> Tip(string token) => JsonNode.Parse(await (await Send(HttpMethod.Get, "api/BeautyTip/1", null, token)).Content.ReadAsStringAsync());

            Assert.Equal(2, (int)(await Tip(tess))["TotalLikes"]);
            Assert.Equal((string)like["GUID"], (string)(await Tip(tess))["UserLikeGUID"]);

            await Post("api/UserReaction", new { GUID = (string)like["GUID"], SystemTransactionTypeID = 1, TransactionID = 1, SystemUserReactionTypeID = 1, IsDeleted = true }, tess);
            var afterUnlike = await Tip(tess);
            Assert.Equal(1, (int)afterUnlike["TotalLikes"]);
            Assert.False((bool)afterUnlike["IsLikedByUser"]);
            Assert.True((bool)(await Tip(guest))["IsLikedByUser"]);
        }

        [Fact]
        public async Task An_otp_is_good_once_and_not_after_expiry_and_opens_one_recovery()
        {
            var start = _store.Now();
            async Task<(string Guid, int Code)> Generate()
            {
                var otp = await Post("api/OTP/Generate", new { Email = "tess@example.com" });
                Assert.Equal(0, (int)otp["OTP"]);
                string g = (string)otp["GUID"];
                return (g, _store.Otps[Guid.Parse(g)].Code);
            }
            Task<JsonNode> Validate((string Guid, int Code) otp, int code) => Post("api/OTP/Validate", new { GUID = otp.Guid, OTP = code });
            Task<JsonNode> Recover() => Post("api/usermobile/ChangePassword", new { UserID = 1, IsRecoveryMode = true, NewPassword = "N", ConfirmPassword = "N" });

            Assert.False((bool)(await Recover())["IsSuccessful"]);
            var otp = await Generate();
            Assert.False((bool)await Validate(otp, otp.Code == 9999 ? 1000 : otp.Code + 1));
            Assert.True((bool)await Validate(otp, otp.Code));
            Assert.False((bool)await Validate(otp, otp.Code));

            Assert.True((bool)(await Recover())["IsSuccessful"]);
            var second = await Recover();
            Assert.False((bool)second["IsOTPValid"]);
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "api/MobileUserSession", Login(1, "tess@example.com", "N"), null)).StatusCode);

            var late = await Generate();
            _store.Now = () => start.AddMinutes(6);
            Assert.False((bool)await Validate(late, late.Code));
        }
    }
}
