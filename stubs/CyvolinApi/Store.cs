// Stands in for the app's web API server (not available): the in-memory store behind it, loaded from a seed
// file, with the rules the routes in Program.cs rest on. Items are kept as JSON objects shaped like the app's models.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CyvolinApi;

/// <summary>
/// Keeps all server state in memory. The arrays come from the seed file, whose top-level names are
/// matched without regard to case, and a missing name gives an empty array. Lists and dictionaries
/// fill at run time with sessions, comments, reactions, views, OTPs, tokens and pictures. Every
/// item is a JsonObject read through G and V, which give the type's default when a key is missing
/// or won't convert, so an absent id reads as 0 and an absent flag as false. The Out methods return
/// clones with derived fields added: user mappings, category paths, like, comment and view counts,
/// and per-user read state. NotificationOut, Unread and Detail create a read-state record the first
/// time a user's notification is looked up. Now is a replaceable clock, and token expiry, OTP
/// checks, Active and Scan all read it.
/// </summary>
public class Token
{
    public int? UserID;
    public DateTimeOffset Expires;
    public string Refresh;
}

/// <summary>Beauty tips and recipes share one shape; this names the parts of each.</summary>
public record Kind(int Type, string IdKey, string Steps, string Products);

public class Store
{
    public static readonly JsonNodeOptions NodeOpts = new() { PropertyNameCaseInsensitive = true };
    /// <summary>Page sizes the app counts on: beauty tips and recipes; other lists; point movements.</summary>
    public const int PageSize = 10, ListPageSize = 30, MovementPageSize = 50;
    public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);
    public static readonly Kind Tip = new(1, "BeautyTipID", "BeautyTipSteps", "BeautyTipProducts");
    public static readonly Kind Rec = new(2, "RecipeID", "RecipeSteps", "RecipeProducts");

    /// <summary>The server's clock; tests move it.</summary>
    public Func<DateTimeOffset> Now = () => DateTimeOffset.UtcNow;
    /// <summary>How long an OTP code holds (--otp-seconds).</summary>
    public TimeSpan OtpLifetime = TimeSpan.FromMinutes(5);

    public readonly JsonArray Users, Profiles, OnlineCategories, Products, Categories, BeautyTips, Recipes, Featured, Promos,
        Outlets, Events, Gifts, Reasons, QRCodes, Movements, Notifications;
    public readonly List<JsonObject> Sessions = new(), Comments = new(), Reactions = new(), Snaps = new(), Contacts = new(),
        Removals = new(), Details = new();
    public readonly List<(int Type, int Id, int UserID, DateTimeOffset At)> Views = new();
    public readonly Dictionary<string, JsonObject> Installations = new();
    public readonly Dictionary<Guid, (string Email, int Code, DateTimeOffset Expires)> Otps = new();
    public readonly Dictionary<string, DateTimeOffset> OtpVerified = new();
    public readonly Dictionary<string, Token> Tokens = new();
    public readonly Dictionary<string, byte[]> Pictures = new();

    public Store(string seedJson)
    {
        var seed = JsonNode.Parse(seedJson, NodeOpts) as JsonObject;
        JsonArray A(string k) => seed[k] as JsonArray ?? new JsonArray(NodeOpts);
        Users = A("Users"); Profiles = A("ProductProfiles"); OnlineCategories = A("ProductOnlineCategories");
        Products = A("Products"); Categories = A("Categories"); BeautyTips = A("BeautyTips"); Recipes = A("Recipes");
        Featured = A("FeaturedProducts"); Promos = A("Promos"); Outlets = A("OutletPromos"); Events = A("Events");
        Gifts = A("GiftItems"); Reasons = A("Reasons"); QRCodes = A("QRCodes"); Movements = A("PointMovements");
        Notifications = A("Notifications");
    }

    // ---- JSON helpers
    public static T G<T>(JsonNode n, string k) => V<T>(n?[k]);
    public static T V<T>(JsonNode v)
    {
        if (v == null) return default;
        if (v is JsonValue jv && jv.TryGetValue(out T t)) return t;
        try { return v.Deserialize<T>(); } catch (Exception) { return default; }
    }
    public static IEnumerable<JsonObject> Objs(JsonNode a) => (a as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();
    public static IEnumerable<int> Ints(JsonNode n, string k) => (n?[k] as JsonArray)?.Select(V<int>) ?? Enumerable.Empty<int>();
    public static JsonArray Ints(IEnumerable<int> ids) => new(ids.Select(i => (JsonNode)i).ToArray());
    public static JsonObject Clone(JsonObject o) => (JsonObject)o.DeepClone();
    public static JsonArray Arr(IEnumerable<JsonObject> items) => new(NodeOpts, items.Select(i => (JsonNode)Clone(i)).ToArray());
    public static JsonObject Find(JsonArray a, string key, int id) => Objs(a).FirstOrDefault(o => G<int>(o, key) == id);
    public static bool Same(string a, string b) => !string.IsNullOrWhiteSpace(a) && string.Equals(a.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    public static bool Published(JsonObject o) => G<bool?>(o, "IsPublished") != false;
    public bool Active(JsonObject o) =>
        (o["StartDate"] == null || G<DateTimeOffset>(o, "StartDate") <= Now()) && (o["EndDate"] == null || Now() <= G<DateTimeOffset>(o, "EndDate"));
    /// <summary>The top 10, or a page from Skip of the request's Take, or of <paramref name="size"/> where it sends none.</summary>
    public static IEnumerable<JsonObject> Page(IEnumerable<JsonObject> items, JsonNode p, int size = ListPageSize) =>
        G<bool>(p, "IsTop10") ? items.Take(10) : items.Skip(Math.Max(0, G<int>(p, "Skip"))).Take(G<int>(p, "Take") is > 0 and var t ? t : size);

    // ---- users
    public JsonObject User(int id) => Find(Users, "UserID", id);
    public JsonObject UserByGuid(Guid g) => Objs(Users).FirstOrDefault(u => G<Guid>(u, "UserGUID") == g);
    public JsonObject UserBy(string key, string value) => Objs(Users).FirstOrDefault(u => Same(value, G<string>(u, key)));
    public static bool Removed(JsonObject u) => G<bool>(u, "IsRemoved");

    /// <summary>Every product profile of the type (0 = all) as the user's mapping, active where the user holds it.</summary>
    public JsonArray Mappings(JsonObject user, int type)
    {
        var held = Ints(user, "ProductProfileIDs").ToHashSet();
        return Arr(Objs(Profiles).Where(p => type == 0 || G<int>(p, "SystemProductProfileTypeID") == type)
            .OrderBy(p => G<int>(p, "SortOrder"))
            .Select(p => new JsonObject(NodeOpts)
            {
                ["GUID"] = G<Guid>(p, "GUID"), ["ProductProfileID"] = G<int>(p, "ProductProfileID"),
                ["Description"] = G<string>(p, "Description"), ["SystemProductProfileTypeID"] = G<int>(p, "SystemProductProfileTypeID"),
                ["IsActive"] = held.Contains(G<int>(p, "ProductProfileID"))
            }));
    }

    public static void SetMappings(JsonObject user, JsonNode mappings) =>
        user["ProductProfileIDs"] = Ints(Objs(mappings).Where(m => G<bool>(m, "IsActive")).Select(m => G<int>(m, "ProductProfileID")).Distinct());

    public JsonObject UserOut(JsonObject u)
    {
        var o = Clone(u);
        foreach (var k in new[] { "Password", "ProductProfileIDs", "IsRemoved" }) o.Remove(k);
        o["GUID"] = G<Guid>(u, "UserGUID");
        o["FullName"] = $"{G<string>(u, "FirstName")} {G<string>(u, "LastName")}".Trim();
        o["UserProducProfileMapping"] = Mappings(u, 0);
        return o;
    }

    /// <summary>Another user than <paramref name="self"/> holding the value under the key.</summary>
    public bool Taken(string key, string value, JsonObject self) => Objs(Users).Any(u => u != self && Same(value, G<string>(u, key)));

    public string SavePicture(string baseUrl, byte[] bytes)
    {
        var name = Guid.NewGuid().ToString("N") + ".jpg";
        Pictures[name] = bytes;
        return $"{baseUrl}/pictures/{name}";
    }

    // ---- tokens
    public Token TokenOf(string access) => Tokens.TryGetValue(access, out var t) && t.Expires > Now() ? t : null;

    public JsonObject Issue(int? userId)
    {
        string access = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)), refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        Tokens[access] = new Token { UserID = userId, Expires = Now() + TokenLifetime, Refresh = refresh };
        return new JsonObject
        {
            ["access_token"] = access, ["token_type"] = "Bearer", ["expires_in"] = (int)TokenLifetime.TotalSeconds, ["refresh_token"] = refresh
        };
    }

    // ---- products and profiles
    public JsonObject Product(int id) => Find(Products, "ProductID", id);

    /// <summary>Preference profiles (type 1) the user holds.</summary>
    public HashSet<int> Preferences(int userId) =>
        Ints(User(userId), "ProductProfileIDs").Where(id => G<int>(Find(Profiles, "ProductProfileID", id), "SystemProductProfileTypeID") == 1).ToHashSet();

    public bool Preferred(int productId, HashSet<int> prefs) => Ints(Product(productId), "ProductProfileIDs").Any(prefs.Contains);

    public JsonObject ProductOut(JsonObject p)
    {
        var o = Clone(p);
        // The path of the product's own (first) category: its parents at Level1 and Level2, then itself.
        var own = Find(OnlineCategories, "ProductOnlineCategoryID", Ints(p, "ProductOnlineCategoryIDs").FirstOrDefault());
        var cats = new[] { G<int>(own, "Level1"), G<int>(own, "Level2") }.Where(id => id != 0 && id != G<int>(own, "ProductOnlineCategoryID"))
            .Select(id => Find(OnlineCategories, "ProductOnlineCategoryID", id)).Append(own).Where(c => c != null).Select(c => G<string>(c, "Description")).ToList();
        for (int i = 0; i < 4; i++) o[$"ProductOnlineCategory{i + 1}"] = i < cats.Count ? cats[i] : null;
        o["ProductProfiles"] = Arr(Ints(p, "ProductProfileIDs").Select(id => Find(Profiles, "ProductProfileID", id)).Where(x => x != null));
        return o;
    }

    /// <summary>Filters of featured products and promos: online category, preferred products only, top 10 or a page.</summary>
    public IEnumerable<JsonObject> ProductFilter(IEnumerable<JsonObject> items, JsonNode p, int userId)
    {
        int? cat = G<int?>(p, "CategoryID");
        if (cat != null) items = items.Where(i => Ints(Product(G<int>(i, "ProductID")), "ProductOnlineCategoryIDs").Contains(cat.Value));
        if (G<bool?>(p, "PreferredOnly") == true) { var prefs = Preferences(userId); items = items.Where(i => Preferred(G<int>(i, "ProductID"), prefs)); }
        if (G<bool>(p, "PublishedOnly")) items = items.Where(i => Published(i) && Active(i));
        return Page(items.OrderByDescending(i => G<DateTimeOffset>(i, "StartDate")), p);
    }

    // ---- counts per item
    bool Of(JsonObject o, int type, int id) => G<int>(o, "SystemTransactionTypeID") == type && G<int>(o, "TransactionID") == id;
    public IEnumerable<JsonObject> Likes(int type, int id) =>
        Reactions.Where(r => Of(r, type, id) && !G<bool>(r, "IsDeleted") && G<int>(r, "SystemUserReactionTypeID") == 1);
    public IEnumerable<JsonObject> CommentsOf(int type, int id) => Comments.Where(c => Of(c, type, id) && !G<bool>(c, "IsDeleted"));
    public JsonObject LikeOf(int type, int id, int userId) => userId == 0 ? null : Likes(type, id).FirstOrDefault(r => G<int>(r, "UserID") == userId);

    public void View(int type, int id, int userId) => Views.Add((type, id, userId, Now()));

    // ---- beauty tips and recipes
    public JsonArray Items(Kind k) => k.Type == 1 ? BeautyTips : Recipes;
    public IEnumerable<int> ProductIDs(Kind k, JsonObject item) =>
        Objs(item[k.Steps]).SelectMany(s => Objs(s[k.Products])).Select(p => G<int>(p, "ProductID"));

    /// <summary>The item with its products filled in from the store and the caller's like and the totals.</summary>
    public JsonObject ItemOut(Kind k, JsonObject item, int userId)
    {
        var o = Clone(item);
        int id = G<int>(item, k.IdKey);
        foreach (var link in Objs(o[k.Steps]).SelectMany(s => Objs(s[k.Products])))
        {
            var p = Product(G<int>(link, "ProductID"));
            link["Product_Name"] = G<string>(p, "Name"); link["Product_Code"] = G<string>(p, "Code");
            link["Product_GUID"] = G<Guid>(p, "GUID"); link["Product_MediaURL"] = G<string>(p, "DefaultImageURL");
        }
        var like = LikeOf(k.Type, id, userId);
        o["TotalLikes"] = Likes(k.Type, id).Count();
        o["TotalComments"] = CommentsOf(k.Type, id).Count();
        o["CameraCount"] = Snaps.Count(s => Of(s, k.Type, id));
        o["TotalViews"] = Views.Count(v => v.Type == k.Type && v.Id == id);
        o["UniqueViews"] = Views.Where(v => v.Type == k.Type && v.Id == id).Select(v => v.UserID).Distinct().Count();
        o["IsLikedByUser"] = like != null;
        o["UserLikeGUID"] = like == null ? null : G<Guid>(like, "GUID");
        return o;
    }

    /// <summary>Type 1 New (by date), 2 Popular (by likes, then views), 3 Recently viewed and 4 Favorites of the caller;
    /// by category, preferred products only, paged by Skip.</summary>
    public IEnumerable<JsonObject> Range(Kind k, JsonNode p, int userId)
    {
        var items = Objs(Items(k)).Where(Published);
        int Id(JsonObject i) => G<int>(i, k.IdKey);
        int? cat = G<int?>(p, "CategoryID");
        if (cat != null) items = items.Where(i => Ints(i, "CategoryID").Contains(cat.Value));
        if (G<bool?>(p, "PreferredOnly") == true) { var prefs = Preferences(userId); items = items.Where(i => ProductIDs(k, i).Any(pid => Preferred(pid, prefs))); }
        switch (G<int?>(p, "Type"))
        {
            case 2:
                items = items.OrderByDescending(i => Likes(k.Type, Id(i)).Count()).ThenByDescending(i => Views.Count(v => v.Type == k.Type && v.Id == Id(i)));
                break;
            case 3:
                var seen = Views.Where(v => userId != 0 && v.UserID == userId && v.Type == k.Type).GroupBy(v => v.Id).ToDictionary(g => g.Key, g => g.Max(v => v.At));
                items = items.Where(i => seen.ContainsKey(Id(i))).OrderByDescending(i => seen[Id(i)]);
                break;
            case 4:
                items = items.Select(i => (i, like: LikeOf(k.Type, Id(i), userId))).Where(x => x.like != null)
                    .OrderByDescending(x => G<DateTimeOffset>(x.like, "CreatedDate")).Select(x => x.i);
                break;
            default:
                items = items.OrderByDescending(i => G<DateTimeOffset>(i, "DateCreated"));
                break;
        }
        return Page(items, p, PageSize).Select(i => ItemOut(k, i, userId));
    }

    // ---- points
    public IEnumerable<JsonObject> MovementsOf(int userId) => Objs(Movements).Where(m => G<int>(m, "UserID") == userId);

    public JsonObject Scan(string text, int userId)
    {
        var r = new JsonObject { ["IsValid"] = false, ["IsValidScan"] = false, ["IsValidDate"] = false, ["IsValidDateFrom"] = false,
            ["IsValidDateTo"] = false, ["IsAlreadyEarned"] = false, ["IsError"] = false, ["Points"] = null };
        var qr = Objs(QRCodes).FirstOrDefault(q => G<string>(q, "Code") == text?.Trim());
        if (qr == null) return r;
        int qrId = G<int>(qr, "QRCodeID");
        bool from = G<DateTimeOffset>(qr, "ValidFrom") <= Now(), to = Now() <= G<DateTimeOffset>(qr, "ValidTo");
        bool earned = MovementsOf(userId).Any(m => G<int>(m, "SystemPointTypeID") == 1 && G<int>(m, "DocumentID") == qrId);
        r["IsValidScan"] = true; r["IsValidDateFrom"] = from; r["IsValidDateTo"] = to; r["IsValidDate"] = from && to; r["IsAlreadyEarned"] = earned;
        if (!from || !to || earned) return r;
        var points = G<decimal>(qr, "Points");
        Movements.Add(new JsonObject(NodeOpts)
        {
            ["GUID"] = Guid.NewGuid(), ["UserID"] = userId, ["TransactionDate"] = Now().DateTime, ["CreatedDate"] = Now(), ["Points"] = points,
            ["Description"] = G<string>(qr, "Description"), ["DocumentID"] = qrId, ["DocumentDetailID"] = 0,
            ["SystemPointTypeID"] = 1, ["SystemPointType_Description"] = "QR code"
        });
        r["IsValid"] = true; r["Points"] = points;
        return r;
    }

    // ---- notifications: one detail (read state) per notification and recipient, made when first listed
    public IEnumerable<JsonObject> NotificationsOf(int userId) => Objs(Notifications)
        .Where(n => n["UserIDs"] == null || Ints(n, "UserIDs").Contains(userId))
        .OrderByDescending(n => G<DateTimeOffset>(n, "NotificationDateTime"));

    public JsonObject Detail(int notificationId, int userId)
    {
        var d = Details.FirstOrDefault(x => G<int>(x, "FSMNotificationID") == notificationId && G<int>(x, "UserID") == userId);
        if (d == null)
            Details.Add(d = new JsonObject(NodeOpts)
            {
                ["FSMNotificationDetailID"] = Details.Count + 1, ["FSMNotificationDetailGUID"] = Guid.NewGuid(),
                ["FSMNotificationID"] = notificationId, ["UserID"] = userId, ["IsRead"] = false, ["DateRead"] = null
            });
        return d;
    }

    public JsonObject NotificationOut(JsonObject n, int userId)
    {
        var o = Clone(n);
        o.Remove("UserIDs");
        var d = Detail(G<int>(n, "FSMNotificationID"), userId);
        foreach (var k in new[] { "FSMNotificationDetailID", "FSMNotificationDetailGUID", "IsRead", "DateRead" }) o[k] = d[k]?.DeepClone();
        o["GUID"] = d["FSMNotificationDetailGUID"]?.DeepClone();
        return o;
    }

    public int Unread(int userId) => NotificationsOf(userId).Count(n => !G<bool>(Detail(G<int>(n, "FSMNotificationID"), userId), "IsRead"));
}
