// Stand-in for the app server's data: the accounts, users, sessions and records of the replacement server
// (see Program.cs for the seed format), held in memory, and the JSON the app reads for each of them.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Peltabex.ApiServer;

public sealed class Account
{
    public JsonObject Info;
    public List<JsonObject> Contacts = new(), Tasks = new(), Recordings = new(), Categories = new(), CustomFields = new();
    public List<string> Tags = new();
    public string Sub => Store.Str(Info["subdomain"]);
}

public sealed record Grant(JsonObject User, Account Account);
public sealed record Challenge(string Id, string Code, JsonObject User, Account Account);

public sealed class Store
{
    public static readonly string[] Frames = { "overdue", "today", "tomorrow", "this_week", "next_week", "later" };
    public readonly List<JsonObject> Users = new();
    public readonly List<Account> Accounts = new();
    public readonly Dictionary<string, Grant> Tokens = new(), GuestPasses = new();
    public readonly Dictionary<string, Challenge> Challenges = new();
    public int TaskPageSize = 10;
    readonly DateTime _start = DateTime.Now;
    long StartUnix => new DateTimeOffset(_start).ToUnixTimeSeconds();
    int _next = 1000;

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    readonly HashSet<string> _ids = new();

    public string NewId(string prefix)
    {
        string id;
        while (!_ids.Add(id = prefix + ++_next)) { }
        return id;
    }
    public static string Secret(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    #region Seed

    public Store(string seedPath)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedPath), null,
            new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
        if (seed["task_page_size"] is JsonNode size) TaskPageSize = size.GetValue<int>();
        foreach (var u in Objects(seed["users"])) { Ids(u, "u"); Users.Add(u); }
        foreach (var a in Objects(seed["accounts"]))
        {
            Ids(a, "a");
            var acct = new Account { Info = a };
            Accounts.Add(acct);
            acct.Categories = Take(a, "task_categories", "k");
            acct.CustomFields = Take(a, "custom_fields", "f");
            acct.Tags = Objects(a["tags"]).Select(t => Str(t["name"])).ToList();
            a.Remove("tags");
            int i = 0;
            foreach (var c in acct.Contacts = Take(a, "contacts", "c"))
            {
                c["updated"] = SeedTime(c["updated"], StartUnix - i++ * 60);
                c["created"] = SeedTime(c["created"], Num(c["updated"]));
            }
            foreach (var c in acct.Contacts) NormalizeContact(c, acct);
            i = 0;
            foreach (var t in acct.Tasks = Take(a, "tasks", "t"))
            {
                t["created_at"] = SeedTime(t["created_at"], StartUnix - i++ * 60);
                if (t["completed_at"] != null) t["completed_at"] = SeedTime(t["completed_at"], StartUnix);
                t["due"] = ParseDue(t["due"]?.AsObject());
                t["author"] ??= new JsonObject { ["id"] = Str(UsersOf(acct).FirstOrDefault()?["id"]) };
                t["visibility"] ??= "everyone";
            }
            i = 0;
            foreach (var r in acct.Recordings = Take(a, "recordings", "r"))
            {
                r["object"] ??= "note";
                r["timestamp"] = SeedTime(r["timestamp"], StartUnix - i++ * 3600);
                r["created"] = SeedTime(r["created"], Num(r["timestamp"]));
                r["modified"] = SeedTime(r["modified"], Num(r["timestamp"]));
                int j = 0;
                foreach (var m in Objects(r["comments"] ??= new JsonArray()))
                {
                    Ids(m, "m");
                    m["timestamp"] = SeedTime(m["timestamp"], Num(r["timestamp"]) + ++j * 60);
                }
            }
        }
    }

    static List<JsonObject> Objects(JsonNode n) => n is JsonArray a ? a.OfType<JsonObject>().ToList() : new List<JsonObject>();

    List<JsonObject> Take(JsonObject owner, string key, string prefix)
    {
        var list = Objects(owner[key]);
        owner.Remove(key);
        foreach (var o in list) { o.Parent?.AsArray().Remove(o); Ids(o, prefix); }
        return list;
    }

    void Ids(JsonObject o, string prefix)
    {
        if (Str(o["id"]) is string id) _ids.Add(id);
        else o["id"] = NewId(prefix);
    }

    /// <summary>Unix seconds, a numeric string, or a relative time: "now", "-3d", "+2h", "-30m", each optionally
    /// with "@HH:MM" for the local time of day ("+1d@09:30"), from the server's start. Absent: <paramref name="absent"/>.</summary>
    long SeedTime(JsonNode n, long absent)
    {
        if (n == null) return absent;
        var s = n.ToString();
        if (long.TryParse(s, out var unix)) return unix;
        var m = Regex.Match(s, @"^(now|([+-]\d+)([dhm]))(@(\d{1,2}):(\d{2}))?$");
        if (!m.Success) throw new FormatException("Bad seed date: " + s);
        var t = _start;
        if (m.Groups[2].Success)
        {
            int k = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            t = m.Groups[3].Value == "d" ? t.AddDays(k) : m.Groups[3].Value == "h" ? t.AddHours(k) : t.AddMinutes(k);
        }
        if (m.Groups[4].Success) t = t.Date.AddHours(int.Parse(m.Groups[5].Value)).AddMinutes(int.Parse(m.Groups[6].Value));
        return new DateTimeOffset(t).ToUnixTimeSeconds();
    }

    #endregion

    #region Lookups and plain values

    public static string Str(JsonNode n) => n is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToString()) : null;
    public static long Num(JsonNode n) => long.Parse(n.ToString(), CultureInfo.InvariantCulture);
    public static string Id(JsonNode n) => n is JsonObject o ? Str(o["id"]) : Str(n);

    public Account AccountBySub(string sub) => Accounts.FirstOrDefault(a => string.Equals(a.Sub, sub, StringComparison.OrdinalIgnoreCase));
    public JsonObject UserById(string id) => Users.FirstOrDefault(u => Str(u["id"]) == id);
    public JsonObject UserByEmail(string email) =>
        Users.FirstOrDefault(u => string.Equals(Str(u["email_address"]), email?.Trim(), StringComparison.OrdinalIgnoreCase));
    public List<Account> AccountsOf(JsonObject user) =>
        Objects0(user["accounts"]).Select(AccountBySub).Where(a => a != null).ToList();
    public bool HasAccount(JsonObject user, Account a) => AccountsOf(user).Contains(a);
    public IEnumerable<JsonObject> UsersOf(Account a) => Users.Where(u => HasAccount(u, a));
    static IEnumerable<string> Objects0(JsonNode n) => n is JsonArray arr ? arr.Select(Str) : Enumerable.Empty<string>();

    public static JsonObject Find(List<JsonObject> list, string id) => id == null ? null : list.FirstOrDefault(o => Str(o["id"]) == id);

    public string NewToken(JsonObject user, Account a)
    {
        var token = Secret(16);
        Tokens[token] = new Grant(user, a);
        return token;
    }

    #endregion

    #region JSON as the app reads it

    static readonly string[] UserKeys = { "id", "first_name", "last_name", "friendly_name", "initials", "avatar_url", "dropbox_address", "email_address" };

    public static JsonObject UserJson(JsonObject u)
    {
        var o = new JsonObject { ["object"] = "user" };
        foreach (var k in UserKeys) if (u[k] != null) o[k] = u[k].DeepClone();
        return o;
    }

    /// <summary>A stored reference ({"id"}) to a user, as the full user; an unknown one as it was.</summary>
    public JsonObject UserRef(JsonNode r) => UserById(Id(r)) is JsonObject u ? UserJson(u) : (JsonObject)r?.DeepClone();

    public JsonObject AccountJson(Account a, JsonObject user)
    {
        var o = new JsonObject { ["object"] = "account" };
        foreach (var k in new[] { "id", "name", "subdomain", "logo_url" }) if (a.Info[k] != null) o[k] = a.Info[k].DeepClone();
        if (user != null) o["user"] = UserJson(user);
        return o;
    }

    public JsonObject SessionJson(string token, JsonObject user, Account first)
    {
        var accounts = new List<JsonNode> { AccountJson(first, user) };
        accounts.AddRange(AccountsOf(user).Where(a => a != first).Select(a => AccountJson(a, user)));
        return new JsonObject { ["token"] = token, ["accounts"] = List(accounts) };
    }

    public static JsonObject List(IEnumerable<JsonNode> items, bool hasMore = false) =>
        new JsonObject { ["has_more"] = hasMore, ["objects"] = new JsonArray(items.ToArray()) };

    static readonly string[] ShortContactKeys = { "id", "display_name", "summary", "avatar_url", "type", "created", "updated" };

    /// <summary>A contact as lists, tasks and recordings carry it: no fields, not expanded.</summary>
    public static JsonObject ContactShort(JsonObject c)
    {
        var o = new JsonObject { ["object"] = "contact" };
        foreach (var k in ShortContactKeys) if (c[k] != null) o[k] = c[k].DeepClone();
        if (c["tags"] != null) o["tags"] = c["tags"].DeepClone();
        return o;
    }

    public JsonObject ContactRef(Account a, JsonNode r) => Find(a.Contacts, Id(r)) is JsonObject c ? ContactShort(c) : (JsonObject)r?.DeepClone();

    /// <summary>The whole contact (GET contacts/{id}, create, update): fields with each company field as that company,
    /// a company's "people" edge, tags; all three arrays always present.</summary>
    public JsonObject ContactFull(Account a, JsonObject c)
    {
        var o = (JsonObject)c.DeepClone();
        o["object"] = "contact";
        o["expanded"] = true;
        var fields = new JsonArray();
        foreach (var f in Objects(c["fields"]))
        {
            if (Str(f["type"]) == "company" && Find(a.Contacts, Str(f["id"])) is JsonObject company)
            {
                var cf = ContactShort(company);
                cf["type"] = "company";
                fields.Add(cf);
            }
            else fields.Add(f.DeepClone());
        }
        o["fields"] = fields;
        o["tags"] ??= new JsonArray();
        o["edges"] = Str(c["type"]) == "company"
            ? new JsonArray(new JsonObject { ["name"] = "people", ["count"] = PeopleOf(a, Str(c["id"])).Count() })
            : new JsonArray();
        return o;
    }

    public static string CompanyIdOf(JsonObject c) => Objects(c["fields"]).Where(f => Str(f["type"]) == "company").Select(f => Str(f["id"])).FirstOrDefault();
    public static IEnumerable<JsonObject> PeopleOf(Account a, string companyId) => a.Contacts.Where(c => Str(c["type"]) != "company" && CompanyIdOf(c) == companyId);
    public static IEnumerable<string> TagsOf(JsonObject c) => Objects(c["tags"]).Select(t => Str(t["name"])).Where(n => !string.IsNullOrEmpty(n));

    public JsonObject CommentJson(JsonObject m) => new JsonObject
    {
        ["id"] = Str(m["id"]), ["object"] = "comment", ["body"] = Str(m["body"]), ["author"] = UserRef(m["author"]), ["timestamp"] = Num(m["timestamp"]),
    };

    /// <summary>A recording; its body as stored (HTML) only when asked with html=1, otherwise as plain text.</summary>
    public JsonObject RecordingJson(Account a, JsonObject r, bool expanded = false, bool html = false)
    {
        var o = new JsonObject();
        foreach (var (k, v) in r)
        {
            switch (k)
            {
                case "author": o[k] = UserRef(v); break;
                case "contact": o[k] = ContactRef(a, v); break;
                case "sender": case "recipient": o[k] = Actor(a, v); break;
                case "comments": break;
                case "body": if (v != null) o[k] = html ? Str(v) : PlainText(Str(v)); break;
                default: if (v != null) o[k] = v.DeepClone(); break;
            }
        }
        var comments = Objects(r["comments"]);
        o["comments"] = new JsonArray(comments.Select(m => (JsonNode)CommentJson(m)).ToArray());
        o["comment_count"] = comments.Count;
        if (expanded) o["expanded"] = true;
        return o;
    }

    static string PlainText(string html) =>
        System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "")).Trim();

    JsonObject Actor(Account a, JsonNode r)
    {
        if (Str(r?["object"]) == "contact")
            return Find(a.Contacts, Id(r)) is JsonObject c ? ContactShort(c) : (JsonObject)r.DeepClone();
        var u = UserRef(r);
        if (u != null) u["object"] = "user";
        return u;
    }

    #endregion

    #region Contacts written by the app

    /// <summary>Name and summary as the app shows them: a person's display name from its person_name field, a
    /// company's from its company_name field (each added from the display name when missing), a person's summary
    /// "Title at Company" from its title and company fields.</summary>
    public void NormalizeContact(JsonObject c, Account a = null)
    {
        foreach (var k in c.Where(p => p.Value == null).Select(p => p.Key).ToList()) c.Remove(k);
        var isCompany = Str(c["type"]) == "company";
        c["type"] = isCompany ? "company" : "person";
        var fields = c["fields"] as JsonArray ?? (JsonArray)(c["fields"] = new JsonArray());
        var list = Objects(fields);
        var display = Str(c["display_name"]);
        if (string.IsNullOrWhiteSpace(display)) display = Str(c["name"]);
        if (isCompany)
        {
            var cn = list.FirstOrDefault(f => Str(f["type"]) == "company_name");
            if (!string.IsNullOrWhiteSpace(Str(cn?["value"]))) display = Str(cn["value"]).Trim();
            else if (!string.IsNullOrWhiteSpace(display)) fields.Insert(0, new JsonObject { ["type"] = "company_name", ["value"] = display });
        }
        else
        {
            var pn = list.FirstOrDefault(f => Str(f["type"]) == "person_name");
            var full = pn == null ? null : $"{Str(pn["first"])} {Str(pn["last"])}".Trim();
            if (!string.IsNullOrEmpty(full)) display = full;
            else if (pn == null && !string.IsNullOrWhiteSpace(display))
            {
                var parts = display.Trim().Split(' ', 2);
                fields.Insert(0, new JsonObject { ["type"] = "person_name", ["first"] = parts[0], ["last"] = parts.Length > 1 ? parts[1] : "" });
            }
            var title = Str(list.FirstOrDefault(f => Str(f["type"]) == "title")?["value"]);
            var companyField = list.FirstOrDefault(f => Str(f["type"]) == "company");
            var company = a != null && Find(a.Contacts, Str(companyField?["id"])) is JsonObject co ? Str(co["display_name"]) : Str(companyField?["display_name"]);
            if (!string.IsNullOrWhiteSpace(title) || !string.IsNullOrWhiteSpace(company))
                c["summary"] = string.IsNullOrWhiteSpace(title) ? company : string.IsNullOrWhiteSpace(company) ? title : $"{title} at {company}";
        }
        c["display_name"] = display?.Trim();
        c.Remove("name");
        c.Remove("is_new");
        c.Remove("expanded");
        if (c["tags"] is JsonArray tags)
            c["tags"] = new JsonArray(tags.Select(t => (JsonNode)new JsonObject { ["name"] = t is JsonObject to ? Str(to["name"]) : Str(t) }).ToArray());
    }

    #endregion

    #region Tasks

    /// <summary>A due object as the app writes it (or a seed gives it), stored as {"at","precise"} or {} for none:
    /// "at" is a precise date unless "precise" is false; a bare "time_frame" becomes a day in that frame.</summary>
    public JsonObject ParseDue(JsonObject due)
    {
        if (due?["at"] is JsonNode at)
            return new JsonObject { ["at"] = SeedTime(at, 0), ["precise"] = due["precise"] is JsonNode p ? p.GetValue<bool>() : true };
        var today = DateTime.Today;
        int monday = ((int)today.DayOfWeek + 6) % 7;
        DateTime? day = Str(due?["time_frame"]) switch
        {
            "overdue" => today.AddDays(-1),
            "today" => today,
            "tomorrow" => today.AddDays(1),
            "this_week" => today.AddDays(Math.Max(2, 6 - monday)),
            "next_week" => today.AddDays(7 - monday + 4),
            _ => null,
        };
        return day == null ? new JsonObject() : new JsonObject { ["at"] = new DateTimeOffset(day.Value.AddHours(12)).ToUnixTimeSeconds(), ["precise"] = false };
    }

    static long? DueAt(JsonObject t) => t["due"]?["at"] is JsonNode at ? Num(at) : null;

    /// <summary>The due frame of a task against the server's local date (weeks start on Monday).</summary>
    public static string FrameOf(JsonObject t)
    {
        if (DueAt(t) is not long at) return "later";
        var d = DateTimeOffset.FromUnixTimeSeconds(at).LocalDateTime.Date;
        var today = DateTime.Today;
        var endOfWeek = today.AddDays(6 - ((int)today.DayOfWeek + 6) % 7);
        return d < today ? "overdue" : d == today ? "today" : d == today.AddDays(1) ? "tomorrow"
            : d <= endOfWeek ? "this_week" : d <= endOfWeek.AddDays(7) ? "next_week" : "later";
    }

    public static (long, long, string) SortKey(JsonObject t) => (DueAt(t) ?? long.MaxValue, Num(t["created_at"]), Str(t["id"]));

    public static int Compare((long, long, string) x, (long, long, string) y)
    {
        int c = x.Item1.CompareTo(y.Item1);
        if (c == 0) c = x.Item2.CompareTo(y.Item2);
        return c != 0 ? c : string.CompareOrdinal(x.Item3, y.Item3);
    }

    public JsonObject TaskJson(Account a, JsonObject t)
    {
        var o = new JsonObject { ["id"] = Str(t["id"]), ["object"] = "task" };
        if (t["name"] != null) o["name"] = Str(t["name"]);
        if (t["contact"] != null) o["contact"] = ContactRef(a, t["contact"]);
        if (t["collection"] != null) o["collection"] = t["collection"].DeepClone();
        if (t["recording"] != null)
            o["recording"] = Find(a.Recordings, Id(t["recording"])) is JsonObject r ? RecordingJson(a, r) : t["recording"].DeepClone();
        if (t["author"] != null) o["author"] = UserRef(t["author"]);
        if (t["assignee"] != null) o["assignee"] = UserRef(t["assignee"]);
        var due = new JsonObject { ["time_frame"] = FrameOf(t) };
        if (t["due"]?["precise"]?.GetValue<bool>() == true) { due["precise"] = true; due["at"] = DueAt(t); }
        o["due"] = due;
        if (t["completed_at"] != null) o["completed_at"] = Num(t["completed_at"]);
        o["created_at"] = Num(t["created_at"]);
        o["visibility"] = Str(t["visibility"]) ?? "private";
        if (Find(a.Categories, Id(t["category"])) is JsonObject k) o["category"] = k.DeepClone();
        return o;
    }

    /// <summary>One group of the tasks list: the first page after the cursor (none: from the start), the frame's
    /// total, and the cursor of the page's last task.</summary>
    public JsonObject TaskGroup(Account a, string frame, List<JsonObject> tasks, (long, long, string)? after = null)
    {
        var inFrame = tasks.Where(t => FrameOf(t) == frame).OrderBy(SortKey, Comparer<(long, long, string)>.Create(Compare)).ToList();
        var rest = after is { } c ? inFrame.Where(t => Compare(SortKey(t), c) > 0).ToList() : inFrame;
        var page = rest.Take(TaskPageSize).ToList();
        bool more = rest.Count > page.Count;
        var g = new JsonObject { ["frame"] = frame, ["has_more"] = more, ["total"] = inFrame.Count };
        if (page.Count > 0)
        {
            var last = page[^1];
            var cursor = new JsonObject { ["created_at"] = Num(last["created_at"]).ToString(CultureInfo.InvariantCulture), ["id"] = Str(last["id"]) };
            if (DueAt(last) is long at) cursor["due_at"] = at.ToString(CultureInfo.InvariantCulture);
            g["cursor"] = cursor;
        }
        g["tasks"] = List(page.Select(t => (JsonNode)TaskJson(a, t)), more);
        return g;
    }

    #endregion
}
