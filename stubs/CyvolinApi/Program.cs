// Stands in for the app's web API server, which cannot be had: every route the app's services call, the OAuth2
// token endpoint (connect/token), and the work behind each over the in-memory Store loaded from seed.json (or --seed FILE).
// Start: dotnet run --project stubs/CyvolinApi -- --urls http://127.0.0.1:5080
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using static CyvolinApi.Store;

namespace CyvolinApi;

public static class Program
{
    static readonly JsonSerializerOptions Out = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>Builds and starts the server (e.g. with "--urls http://127.0.0.1:0"); app.Urls then holds the bound address
    /// and app.Services the Store.</summary>
    public static WebApplication Start(string[] args)
    {
        var app = Build(args);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static IResult J(JsonNode n) => Results.Content(n == null ? "null" : n.ToJsonString(Out), "application/json");

    static async Task<JsonObject> Body(HttpRequest r)
    {
        try { return await JsonNode.ParseAsync(r.Body, NodeOpts) as JsonObject ?? new JsonObject(NodeOpts); }
        catch (JsonException) { return new JsonObject(NodeOpts); }
    }

    /// <summary>The user the caller's token is bound to; 0 for none.</summary>
    static int Caller(HttpContext c) => (c.Items["token"] as Token)?.UserID ?? 0;
    /// <summary>The user id the body carries, else the caller's.</summary>
    static int UserOr(HttpContext c, JsonNode body) => G<int>(body, "UserID") is > 0 and var id ? id : Caller(c);
    static string BaseUrl(HttpRequest r) => $"{r.Scheme}://{r.Host}";

    static void Copy(JsonObject from, JsonObject to, params string[] keys)
    {
        foreach (var k in keys)
            if (from.TryGetPropertyValue(k, out var v)) to[k] = v?.DeepClone();
    }

    static readonly string[] NotificationFlags = { "IsAgreeNotifications", "IsAgreeNotifications_BeautyTips", "IsAgreeNotifications_Recipes",
        "IsAgreeNotifications_Events", "IsAgreeNotifications_FeaturedProducts", "IsAgreeNotifications_Promos" };

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var store = new Store(File.ReadAllText(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
        if (int.TryParse(builder.Configuration["otp-seconds"], out var otpSeconds)) store.OtpLifetime = TimeSpan.FromSeconds(otpSeconds);
        builder.Services.AddSingleton(store);
        var app = builder.Build();
        var gate = new SemaphoreSlim(1);

        // One request at a time over the store. A bearer token names the caller; an unknown or expired one is refused.
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                var auth = ctx.Request.Headers.Authorization.ToString();
                if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    var t = store.TokenOf(auth[7..].Trim());
                    if (t == null) { ctx.Response.StatusCode = 401; return; }
                    ctx.Items["token"] = t;
                }
                await next();
            }
            finally { gate.Release(); }
        });

        MapAccounts(app, store);
        MapContent(app, store);
        MapUserData(app, store);
        app.MapGet("pictures/{name}", (string name) => store.Pictures.TryGetValue(name, out var b) ? Results.File(b, "image/jpeg") : Results.NotFound());
        return app;
    }

    static void MapAccounts(WebApplication app, Store store)
    {
        // OAuth2 token endpoint: password (e-mail or UserGUID + the password hash), refresh_token, client_credentials.
        app.MapPost("connect/token", async (HttpRequest req) =>
        {
            var f = req.HasFormContentType ? await req.ReadFormAsync() : null;
            var invalid = Results.Json(new { error = "invalid_grant" }, statusCode: 400);
            int? uid = null;
            switch (f?["grant_type"].ToString())
            {
                case "password":
                    string name = f["username"], pw = f["password"];
                    var u = Guid.TryParse(name, out var g) ? store.UserByGuid(g) : store.UserBy("Email", name);
                    if (u == null || Removed(u) || G<string>(u, "Password") != pw) return invalid;
                    uid = G<int>(u, "UserID");
                    break;
                case "refresh_token":
                    string refresh = f["refresh_token"];
                    var old = store.Tokens.FirstOrDefault(t => !string.IsNullOrEmpty(refresh) && t.Value.Refresh == refresh);
                    if (old.Value == null) return invalid;
                    store.Tokens.Remove(old.Key);
                    uid = old.Value.UserID;
                    break;
                // This stub issues a token for client_credentials without checking a client ID or
                // secret, whereas OAuth2 requires the token endpoint to authenticate the client
                // for this grant.
                case "client_credentials":
                    break;
                default:
                    return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
            }
            return J(store.Issue(uid));
        });

        // Login: the password hash is compared as sent for the login type's key; binds the caller's token to the user.
        app.MapPost("api/MobileUserSession", async (HttpContext ctx) =>
        {
            var s = await Body(ctx.Request);
            var who = s["User"];
            string Key(string k) => G<string>(who, k);
            var u = G<int>(s, "SystemLoginTypeID") switch
            {
                1 => store.UserBy("Email", Key("Email")),
                2 => store.UserBy("Mobile", Key("Mobile")),
                3 => store.UserBy("FacebookId", Key("FacebookId")),
                4 => store.UserBy("GoogleId", Key("GoogleId")),
                5 => store.UserBy("AppleId", Key("AppleId")),
                _ => null
            };
            if (u == null) return Results.NotFound();
            if (G<string>(u, "Password") != G<string>(s, "Password")) return Results.Unauthorized();
            if (Removed(u)) return Results.StatusCode(403);
            int uid = G<int>(u, "UserID");
            var session = new JsonObject(NodeOpts)
            {
                ["UserSessionGUID"] = G<Guid?>(s, "UserSessionGUID") is { } g && g != Guid.Empty ? g : Guid.NewGuid(),
                ["UserID"] = uid, ["DeviceUniqueID"] = G<string>(s, "DeviceUniqueID"), ["LoginDate"] = store.Now(), ["LogoutDate"] = null,
                ["StatusID"] = 1, ["SystemApplicationID"] = G<int>(s, "SystemApplicationID"), ["SystemLoginTypeID"] = G<int>(s, "SystemLoginTypeID"),
                ["CreatedDate"] = store.Now()
            };
            store.Sessions.Add(session);
            if (ctx.Items["token"] is Token t) t.UserID = uid;
            var o = Clone(session);
            o["User"] = store.UserOut(u);
            return J(o);
        });

        // Logout: closes the session and unbinds the caller's token.
        app.MapPut("api/MobileUserSession", async (HttpContext ctx) =>
        {
            var s = await Body(ctx.Request);
            var g = G<Guid?>(s, "UserSessionGUID");
            var session = store.Sessions.FirstOrDefault(x => G<Guid>(x, "UserSessionGUID") == g);
            if (session == null) return Results.NotFound();
            session["StatusID"] = G<int>(s, "StatusID") is > 1 and var st ? st : 2;
            session["LogoutDate"] = store.Now();
            session["ModifiedDate"] = store.Now();
            if (ctx.Items["token"] is Token t) t.UserID = null;
            return J(Clone(session));
        });

        app.MapPost("api/MobileUserSignUp", async (HttpContext ctx) =>
        {
            var b = await Body(ctx.Request);
            var r = Clone(b);
            r.Remove("NewProfilePictureBytes");
            bool dupEmail = store.Taken("Email", G<string>(b, "Email"), null), dupMobile = store.Taken("Mobile", G<string>(b, "Mobile"), null);
            r["Result_IsEmailDuplicate"] = dupEmail;
            r["Result_IsMobileDuplicate"] = dupMobile;
            r["Result_IsSuccess"] = !dupEmail && !dupMobile;
            if (dupEmail || dupMobile) return J(r);
            int id = Objs(store.Users).Select(x => G<int>(x, "UserID")).DefaultIfEmpty().Max() + 1;
            var u = new JsonObject(NodeOpts)
            {
                ["UserID"] = id, ["UserGUID"] = Guid.NewGuid(), ["Password"] = G<string>(b, "PasswordEncrypted"), ["MemberTypeID"] = 1,
                ["SystemGenderID"] = G<bool>(b, "IsGenderMale") ? 1 : G<bool>(b, "IsGenderFemale") ? 2 : G<bool>(b, "IsGenderOther") ? 3 : 0
            };
            Copy(b, u, "FirstName", "LastName", "Nickname", "DateOfBirth", "Email", "Mobile", "Address", "FacebookId", "GoogleId", "AppleId");
            foreach (var k in NotificationFlags) u[k] = G<bool?>(b, "IsAgreeNotifications") ?? true;
            if (G<byte[]>(b, "NewProfilePictureBytes") is { Length: > 0 } pic) u["ImageURL"] = store.SavePicture(BaseUrl(ctx.Request), pic);
            SetMappings(u, b["UserProductProfileMappings"]);
            store.Users.Add(u);
            r["UserSignUpID"] = id;
            return J(r);
        });

        app.MapGet("api/usermobile/{id:int}", (int id) => store.User(id) is { } u ? J(store.UserOut(u)) : Results.NotFound());

        foreach (var (route, key) in new[] { ("getbymail", "Email"), ("getbyfacebookid", "FacebookId"), ("getbygoogleid", "GoogleId"), ("getbyappleid", "AppleId") })
            app.MapPost("api/usermobile/" + route, async (HttpRequest req) =>
            {
                var u = store.UserBy(key, G<string>(await Body(req), "SearchText"));
                return u == null ? Results.NotFound() : J(store.UserOut(u));
            });

        app.MapPost("api/usermobile/UpdateProfile", async (HttpContext ctx) =>
        {
            var b = await Body(ctx.Request);
            var u = store.User(G<int>(b, "UserID")) ?? store.UserByGuid(G<Guid>(b, "UserGUID"));
            if (u == null) return Results.NotFound();
            bool dupEmail = store.Taken("Email", G<string>(b, "Email"), u), dupMobile = store.Taken("Mobile", G<string>(b, "Mobile"), u);
            if (!dupEmail && !dupMobile)
            {
                Copy(b, u, "FirstName", "LastName", "Nickname", "DateOfBirth", "Email", "Mobile", "Address", "SystemGenderID", "FacebookId", "GoogleId", "AppleId");
                Copy(b, u, NotificationFlags);
                if (G<byte[]>(b, "NewProfilePictureBytes") is { Length: > 0 } pic) u["ImageURL"] = store.SavePicture(BaseUrl(ctx.Request), pic);
                else if (G<bool>(b, "RemoveProfilePicture")) u["ImageURL"] = null;
                if (b["UserProducProfileMapping"] is JsonArray m) SetMappings(u, m);
            }
            var o = store.UserOut(u);
            o["Result_IsSuccess"] = !dupEmail && !dupMobile;
            o["Result_IsEmailDuplicate"] = dupEmail;
            o["Result_IsMobileDuplicate"] = dupMobile;
            return J(o);
        });

        // Current password checked, or in recovery mode an OTP validated for the user's e-mail shortly before.
        app.MapPost("api/usermobile/ChangePassword", async (HttpContext ctx) =>
        {
            var b = await Body(ctx.Request);
            var u = store.User(UserOr(ctx, b));
            if (u == null) return Results.NotFound();
            bool recovery = G<bool>(b, "IsRecoveryMode");
            string email = G<string>(u, "Email")?.Trim().ToLowerInvariant() ?? "", next = G<string>(b, "NewPassword");
            bool currentOk = recovery || G<string>(b, "CurrentPassword") == G<string>(u, "Password");
            bool otpOk = !recovery || store.OtpVerified.TryGetValue(email, out var until) && store.Now() <= until;
            bool ok = currentOk && otpOk && !string.IsNullOrEmpty(next) && next == G<string>(b, "ConfirmPassword");
            if (ok)
            {
                u["Password"] = next;
                store.OtpVerified.Remove(email);
            }
            b["IsCurrentPasswordValid"] = currentOk;
            b["IsOTPValid"] = otpOk;
            b["IsSuccessful"] = ok;
            return J(b);
        });

        app.MapPost("api/usermobile/GetMyPassword", async (HttpRequest req) =>
            store.UserByGuid(G<Guid>(await Body(req), "GUID")) is { } u ? J(JsonValue.Create(G<string>(u, "Password"))) : Results.NotFound());

        app.MapGet("api/UserProductProfileMapping/ByUser/{type:int}", (HttpContext ctx, int type) => J(store.Mappings(store.User(Caller(ctx)), type)));

        // A 4-digit code for the e-mail, written to the log in place of the mail; the reply names it by a GUID, without the code.
        app.MapPost("api/OTP/Generate", async (HttpRequest req) =>
        {
            var b = await Body(req);
            var email = (G<string>(b, "Email") ?? G<string>(b, "Mobile"))?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(email)) return Results.BadRequest();
            foreach (var old in store.Otps.Where(o => o.Value.Email == email).ToList()) store.Otps.Remove(old.Key);
            var g = Guid.NewGuid();
            int code = RandomNumberGenerator.GetInt32(1000, 10000);
            store.Otps[g] = (email, code, store.Now() + store.OtpLifetime);
            app.Logger.LogInformation("OTP for {Email}: {Code}", email, code);
            b["GUID"] = g;
            b["OTP"] = 0;
            return J(b);
        });

        // {GUID, OTP} -> IsSuccessful once for the right code before it expires; the right code after it, IsExpired.
        app.MapPost("api/OTP/Validate", async (HttpRequest req) =>
        {
            var b = await Body(req);
            var g = G<Guid>(b, "GUID");
            JsonObject Result(bool successful, bool expired) => new() { ["IsSuccessful"] = successful, ["IsExpired"] = expired };
            if (!store.Otps.TryGetValue(g, out var otp) || otp.Code != G<int>(b, "OTP")) return J(Result(false, false));
            store.Otps.Remove(g);
            if (store.Now() > otp.Expires) return J(Result(false, true));
            store.OtpVerified[otp.Email] = store.Now() + store.OtpLifetime;
            return J(Result(true, false));
        });
    }

    static void MapContent(WebApplication app, Store store)
    {
        app.MapGet("api/Category/{type?}", (string type) =>
            J(Arr(Objs(store.Categories).Where(c => !int.TryParse(type, out var t) || G<int?>(c, "Type") == t).OrderBy(c => G<string>(c, "Description")))));

        foreach (var (route, k) in new[] { ("api/BeautyTip", Tip), ("api/Recipe", Rec) })
        {
            app.MapPost(route + "/GetRange", async (HttpRequest req) => J(Arr(store.Range(k, await Body(req), Caller(req.HttpContext)))));
            app.MapGet(route + "/GetRangeByProduct/{productID:int}", (HttpContext ctx, int productID) =>
                J(Arr(Objs(store.Items(k)).Where(i => Published(i) && store.ProductIDs(k, i).Contains(productID))
                    .OrderByDescending(i => G<DateTimeOffset>(i, "DateCreated")).Select(i => store.ItemOut(k, i, Caller(ctx))))));
            app.MapGet(route + "/{id:int}", (HttpContext ctx, int id) =>
            {
                var item = Find(store.Items(k), k.IdKey, id);
                if (item == null) return Results.NotFound();
                store.View(k.Type, id, Caller(ctx));
                return J(store.ItemOut(k, item, Caller(ctx)));
            });
        }

        app.MapGet("api/ProductProfile", () => J(Arr(Objs(store.Profiles).OrderBy(p => G<int>(p, "SortOrder")))));
        app.MapGet("api/ProductOnlineCategory", () => J(Arr(Objs(store.OnlineCategories))));
        app.MapGet("api/Product/{id:int}", (int id) => store.Product(id) is { } p ? J(store.ProductOut(p)) : Results.NotFound());
        app.MapPost("api/Product/GetByName", async (HttpRequest req) =>
        {
            var name = G<string>(await Body(req), "SearchText");
            return Objs(store.Products).FirstOrDefault(p => Same(name, G<string>(p, "Name"))) is { } p ? J(store.ProductOut(p)) : Results.NotFound();
        });

        JsonObject FeaturedOut(JsonObject f)
        {
            var o = Clone(f);
            o["ProductName"] ??= G<string>(store.Product(G<int>(f, "ProductID")), "Name");
            return o;
        }
        JsonObject PromoOut(JsonObject f)
        {
            var o = Clone(f);
            var p = store.Product(G<int>(f, "ProductID"));
            o["Product_Name"] = G<string>(p, "Name");
            o["Product_MediaURL"] = G<string>(p, "DefaultImageURL");
            return o;
        }
        app.MapGet("api/FeaturedProduct/Home", () =>
            J(Arr(Objs(store.Featured).Where(f => Published(f) && store.Active(f)).OrderByDescending(f => G<DateTimeOffset>(f, "StartDate")).Select(FeaturedOut))));
        app.MapPost("api/FeaturedProduct/List", async (HttpRequest req) =>
            J(Arr(store.ProductFilter(Objs(store.Featured), await Body(req), Caller(req.HttpContext)).Select(FeaturedOut))));
        app.MapPost("api/Promo/List", async (HttpContext ctx) =>
        {
            var p = await Body(ctx.Request);
            var promos = Objs(store.Promos);
            if (G<int?>(p, "OutletPromoID") is int outlet) promos = promos.Where(x => Ints(x, "OutletPromoIDs").Contains(outlet));
            return J(Arr(store.ProductFilter(promos, p, Caller(ctx)).Select(PromoOut)));
        });
        app.MapGet("api/OutletPromo", () => J(Arr(Objs(store.Outlets).OrderBy(o => G<string>(o, "Name")))));
        app.MapGet("api/OutletPromo/ByProduct/{productID:int}", (int productID) =>
        {
            var ids = Objs(store.Promos).Where(p => G<int>(p, "ProductID") == productID && Published(p) && store.Active(p))
                .SelectMany(p => Ints(p, "OutletPromoIDs")).ToHashSet();
            return J(Arr(Objs(store.Outlets).Where(o => ids.Contains(G<int>(o, "OutletPromoID")))));
        });

        // Events: "true" gives the next 10 not yet ended, "false" pages through all, latest first.
        app.MapGet("api/EventMobile/GetRange/{skip:int}/{top10}", (int skip, string top10) =>
        {
            var events = Objs(store.Events).Where(Published);
            DateTimeOffset Start(JsonObject e) => G<DateTimeOffset>(e, "StartDateTimeUTC");
            if (bool.TryParse(top10, out var top) && top)
                return J(Arr(events.Where(e => (G<DateTimeOffset?>(e, "EndDateTimeUTC") ?? Start(e)) >= store.Now()).OrderBy(Start).Take(10)));
            return J(Arr(events.OrderByDescending(Start).Skip(Math.Max(0, skip)).Take(ListPageSize)));
        });
        app.MapGet("api/EventMobile/{id:int}", (int id) => Find(store.Events, "EventID", id) is { } e ? J(Clone(e)) : Results.NotFound());

        JsonObject GiftOut(JsonObject g)
        {
            var o = Clone(g);
            var views = store.Views.Where(v => v.Type == 5 && v.Id == G<int>(g, "GiftItemID")).ToList();
            o["TotalViews"] = views.Count;
            o["UniqueViews"] = views.Select(v => v.UserID).Distinct().Count();
            return o;
        }
        app.MapPost("api/giftitem/list", async (HttpRequest req) =>
        {
            var p = await Body(req);
            return J(Arr(Page(Objs(store.Gifts).Where(g => !G<bool>(p, "PublishedOnly") || Published(g)).OrderBy(g => G<decimal>(g, "Points")), p).Select(GiftOut)));
        });
        app.MapGet("api/giftitem/{id:int}", (HttpContext ctx, int id) =>
        {
            var g = Find(store.Gifts, "GiftItemID", id);
            if (g == null) return Results.NotFound();
            store.View(5, id, Caller(ctx));
            return J(GiftOut(g));
        });

        app.MapPost("api/Reason/GetRange", async (HttpRequest req) =>
        {
            var p = await Body(req);
            var type = G<int?>(p, "Type");
            return J(Arr(Objs(store.Reasons).Where(r => (type == null || G<int>(r, "SystemReasonTypeID") == type) && (!G<bool>(p, "PublishedOnly") || Published(r)))));
        });
    }

    static void MapUserData(WebApplication app, Store store)
    {
        app.MapGet("api/UserComment/{type:int}/{id:int}", (int type, int id) =>
            J(Arr(store.CommentsOf(type, id).OrderBy(c => G<DateTimeOffset>(c, "CreatedDate")))));

        // Upsert by GUID: a new comment gets its author from the caller; only the author edits or deletes it.
        app.MapPost("api/UserComment", async (HttpContext ctx) =>
        {
            int uid = Caller(ctx);
            if (uid == 0) return Results.Unauthorized();
            var b = await Body(ctx.Request);
            var g = G<Guid>(b, "GUID");
            var c = store.Comments.FirstOrDefault(x => g != Guid.Empty && G<Guid>(x, "GUID") == g);
            if (c == null)
            {
                var u = store.User(uid);
                store.Comments.Add(c = new JsonObject(NodeOpts)
                {
                    ["GUID"] = g == Guid.Empty ? Guid.NewGuid() : g, ["SystemTransactionTypeID"] = G<int>(b, "SystemTransactionTypeID"),
                    ["TransactionID"] = G<int>(b, "TransactionID"), ["CreatedBy"] = uid, ["CreatedDate"] = store.Now(),
                    ["Author"] = G<string>(u, "Nickname") is { Length: > 0 } nick ? nick : $"{G<string>(u, "FirstName")} {G<string>(u, "LastName")}".Trim(),
                    ["Author_ProfilePictureURL"] = G<string>(u, "ImageURL"), ["IsApproved"] = true
                });
            }
            else if (G<int>(c, "CreatedBy") != uid) return Results.StatusCode(403);
            c["Text"] = G<string>(b, "Text");
            c["IsDeleted"] = G<bool>(b, "IsDeleted");
            return J(Clone(c));
        });

        // Like / un-like: one reaction per user, item and kind, found by GUID or by those; IsDeleted un-likes.
        app.MapPost("api/UserReaction", async (HttpContext ctx) =>
        {
            int uid = Caller(ctx);
            if (uid == 0) return Results.Unauthorized();
            var b = await Body(ctx.Request);
            var g = G<Guid>(b, "GUID");
            int type = G<int>(b, "SystemTransactionTypeID"), id = G<int>(b, "TransactionID"), kind = G<int>(b, "SystemUserReactionTypeID") is > 0 and var x ? x : 1;
            var r = store.Reactions.FirstOrDefault(y => g != Guid.Empty && G<Guid>(y, "GUID") == g)
                ?? store.Reactions.FirstOrDefault(y => G<int>(y, "UserID") == uid && G<int>(y, "SystemTransactionTypeID") == type
                    && G<int>(y, "TransactionID") == id && G<int>(y, "SystemUserReactionTypeID") == kind);
            if (r == null)
                store.Reactions.Add(r = new JsonObject(NodeOpts)
                {
                    ["GUID"] = g == Guid.Empty ? Guid.NewGuid() : g, ["UserID"] = uid, ["SystemTransactionTypeID"] = type,
                    ["TransactionID"] = id, ["SystemUserReactionTypeID"] = kind, ["CreatedDate"] = store.Now()
                });
            else if (G<int>(r, "UserID") != uid) return Results.StatusCode(403);
            r["IsDeleted"] = G<bool>(b, "IsDeleted");
            r["ModifiedDate"] = store.Now();
            return J(Clone(r));
        });

        app.MapPost("api/SnapAndSend", async (HttpContext ctx) =>
        {
            int uid = Caller(ctx);
            if (uid == 0) return Results.Unauthorized();
            var b = await Body(ctx.Request);
            var s = Clone(b);
            s.Remove("PictureBytes");
            if (G<Guid>(s, "GUID") == Guid.Empty) s["GUID"] = Guid.NewGuid();
            s["UserID"] = uid;
            if (G<byte[]>(b, "PictureBytes") is { Length: > 0 } pic) s["PictureURL"] = store.SavePicture(BaseUrl(ctx.Request), pic);
            store.Snaps.Add(s);
            app.Logger.LogInformation("Snap and send from user {User}: {Title} {Url}", uid, G<string>(s, "Title"), G<string>(s, "PictureURL"));
            return J(Clone(s));
        });

        app.MapPost("api/contactus", async (HttpContext ctx) =>
        {
            var b = await Body(ctx.Request);
            var c = Clone(b);
            c["UserID"] = UserOr(ctx, b);
            if (G<Guid>(c, "GUID") == Guid.Empty) c["GUID"] = Guid.NewGuid();
            c["CreatedDate"] = store.Now();
            store.Contacts.Add(c);
            app.Logger.LogInformation("Contact us from user {User}: {Title}", G<int>(c, "UserID"), G<string>(c, "Title"));
            return J(Clone(c));
        });

        // The account is marked removed: its open session goes on, and its next sign-in answers 403.
        app.MapPost("api/AccountRemovalRequest", async (HttpContext ctx) =>
        {
            var b = await Body(ctx.Request);
            int uid = UserOr(ctx, b);
            var u = store.User(uid);
            if (u == null) return Results.NotFound();
            var r = Clone(b);
            r["UserID"] = uid;
            if (G<Guid>(r, "GUID") == Guid.Empty) r["GUID"] = Guid.NewGuid();
            r["CreatedDate"] = store.Now();
            store.Removals.Add(r);
            u["IsRemoved"] = true;
            return J(Clone(r));
        });

        app.MapGet("api/userpoint/balance", (HttpContext ctx) => Caller(ctx) is var uid && uid == 0 ? Results.Unauthorized()
            : J(new JsonObject { ["PointBalance"] = store.MovementsOf(uid).Sum(m => G<decimal>(m, "Points")) }));
        app.MapPost("api/userpoint/scanqr", async (HttpContext ctx) =>
        {
            int uid = Caller(ctx);
            return uid == 0 ? Results.Unauthorized() : J(store.Scan(G<string>(await Body(ctx.Request), "SearchText"), uid));
        });
        app.MapPost("api/userpoint/getmovement", async (HttpContext ctx) =>
        {
            int uid = Caller(ctx);
            if (uid == 0) return Results.Unauthorized();
            var p = await Body(ctx.Request);
            DateTime? from = G<DateTime?>(p, "DateFrom")?.Date, to = G<DateTime?>(p, "DateTo")?.Date;
            var list = store.MovementsOf(uid).Where(m => G<DateTime>(m, "TransactionDate").Date is var d && (from == null || d >= from) && (to == null || d <= to))
                .OrderByDescending(m => G<DateTime>(m, "TransactionDate")).ThenByDescending(m => G<DateTimeOffset>(m, "CreatedDate"));
            return J(Arr(Page(list, p, MovementPageSize)));
        });

        const string N = "api/FSMNotification/Mobile/";
        app.MapPost(N + "Inbox", async (HttpContext ctx) =>
        {
            var p = await Body(ctx.Request);
            int uid = UserOr(ctx, p);
            if (uid == 0) return Results.Unauthorized();
            return J(Arr(Page(store.NotificationsOf(uid), p).Select(n => store.NotificationOut(n, uid))));
        });
        app.MapPost(N + "Detail", async (HttpContext ctx) =>
        {
            var p = await Body(ctx.Request);
            int uid = UserOr(ctx, p);
            var n = store.NotificationsOf(uid).FirstOrDefault(x => G<int>(x, "FSMNotificationID") == G<int>(p, "FSMNotificationID"));
            return uid == 0 || n == null ? Results.NotFound() : J(store.NotificationOut(n, uid));
        });
        app.MapPost(N + "UpdateRead", async (HttpContext ctx) =>
        {
            var p = await Body(ctx.Request);
            int uid = UserOr(ctx, p);
            var d = store.Details.FirstOrDefault(x => G<int>(x, "FSMNotificationDetailID") == G<int>(p, "FSMNotificationDetailID") && G<int>(x, "UserID") == uid);
            if (uid == 0 || d == null) return Results.NotFound();
            d["IsRead"] = true;
            d["DateRead"] = p["ReadAt"]?.DeepClone() ?? JsonValue.Create(store.Now());
            return J(p);
        });
        app.MapPost(N + "UnreadCount", (HttpContext ctx) => Caller(ctx) is var uid && uid == 0 ? Results.Unauthorized() : J(JsonValue.Create(store.Unread(uid))));
        app.MapPost(N + "MarkAllAsRead", (HttpContext ctx) =>
        {
            int uid = Caller(ctx), count = 0;
            if (uid == 0) return Results.Unauthorized();
            foreach (var n in store.NotificationsOf(uid).ToList())
            {
                var d = store.Detail(G<int>(n, "FSMNotificationID"), uid);
                if (G<bool>(d, "IsRead")) continue;
                d["IsRead"] = true;
                d["DateRead"] = store.Now();
                count++;
            }
            return J(JsonValue.Create(count));
        });

        // Push installations are only kept (the real server handed them to the push hub).
        app.MapPost("api/AzureNotification/UpdateInstallation", async (HttpRequest req) =>
        {
            var b = await Body(req);
            var id = G<string>(b, "installationId");
            if (string.IsNullOrEmpty(id)) return Results.BadRequest();
            store.Installations[id] = Clone(b);
            return J(b);
        });
        app.MapPost("api/AzureNotification/DeleteInstallation", async (HttpRequest req) =>
        {
            var b = await Body(req);
            store.Installations.Remove(G<string>(b, "installationId") ?? "");
            return J(b);
        });
    }
}
