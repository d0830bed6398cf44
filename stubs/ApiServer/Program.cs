// Replacement for the app's server (the `mobile_api` at {subdomain}.{PeltabexHost}, here *.localhost on port 80) and
// for the feedback relay (https://feedback-relay.example/receive on port 443, with the certificate stubs/setup-machine
// makes in /etc/peltabex-relay/relay.crt and relay.key; without it the relay is left out, with a warning).
// The global subdomain `api` serves status, sessions/* and accounts/{sub}; an account's subdomain serves the user API
// behind HRHQ-AUTH-TOKEN. Everything is held in memory, loaded at start from a seed (first argument; default seed.json
// next to the binary). Tests start it in-process: `await using var server = await ApiServerHost.StartAsync(seedPath, writer);`
//
// Seed (JSON; comments and trailing commas allowed). Records are written as the API sends them; links to other records
// are references {"id": ...}. Any date is Unix seconds or a time relative to the server's start: "now", "-3d", "+2h",
// "-30m", optionally with "@HH:MM" local time of day ("+1d@09:30", "+0d@17:00"). Missing ids are assigned.
// {
//   "task_page_size": 10,                                   // tasks per group page (optional)
//   "users": [ { "id": "u1", "first_name", "last_name", "friendly_name", "initials", "avatar_url", "dropbox_address",
//                "email_address": "ann@acme.example", "password": "secret", "accounts": ["acme", "globex"],
//                "sms_phone": "+15550142" } ],             // sms_phone: optional, turns on the SMS two-factor challenge
//   "accounts": [ { "id": "a1", "name": "Acme", "subdomain": "acme", "logo_url",
//       "task_categories": [ { "id": "k1", "name": "Call", "hex_color": "FF0000" } ],
//       "custom_fields":   [ { "id", "name", "label", "constraint": { "type": "list", "value": [ { "label", "value" } ] } } ],
//       "tags":            [ { "name": "vip" } ],           // more tags than the contacts carry (optional)
//       "contacts": [ { "id": "c1", "type": "person"|"company", "display_name", "summary", "avatar_url", "created", "updated",
//                       "fields": [ { "type": "phone", "value", "label" }, { "type": "company", "id": "c2" }, ... ],
//                       "tags": [ { "name": "vip" } ] } ],  // default updated: start minus 1 min per place in the list
//       "tasks": [ { "id": "t1", "name", "contact": { "id": "c1" }, "author": { "id": "u1" }, "assignee": { "id": "u2" },
//                    "due": { "at": "+0d@15:00" } | { "at": "+3d", "precise": false } | { "time_frame": "tomorrow" },
//                    "completed_at", "created_at", "visibility": "private"|"everyone", "category": { "id": "k1" } } ],
//       "recordings": [ { "id": "r1", "object": "note"|"email", "body" (HTML), "author": { "id": "u1" }, "contact": { "id": "c1" },
//                         "timestamp", "subject_line", "sender": { "object": "user"|"contact", "id" }, "recipient": { ... },
//                         "comments": [ { "id", "body", "author": { "id": "u1" }, "timestamp" } ] } ] } ] }
//                        // default timestamp: start minus 1 hour per place in the list; tasks' default author: the
//                        // account's first user, visibility "everyone"; a task without due is in "later".
//
// Console lines (one each): "HTTP {method} {host} {path?query} {status}" per request;
// "SMS code {4 digits} to {sms_phone} for {email} (challenge {id})"; "GUEST PASS for {email} ({subdomain}): peltabex://gp/{PASS}";
// "MAIL to {email}: accounts {sub} ({name}), ..."; "FEEDBACK {json of Name, Email, AccountUrl, Platform, Version, Body,
// Category, Attachment (file name), AttachmentBytes}"; "WARNING ..." when the relay certificate is missing; "ERROR ..." with
// a 500; once started: "ApiServer listening on http://*.localhost ...".
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using static Peltabex.ApiServer.Store;

namespace Peltabex.ApiServer;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var app = await ApiServerHost.Start(args.FirstOrDefault(), Console.Out);
        await app.WaitForShutdownAsync();
    }
}

public static class ApiServerHost
{
    public const string GlobalSubdomain = "api", RelayHost = "feedback-relay.example";
    public const string CertPath = "/etc/peltabex-relay/relay.crt", KeyPath = "/etc/peltabex-relay/relay.key";
    static readonly JsonSerializerOptions JsonOut = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>Starts the server in-process on ports 80 (and 443 for the relay); disposing stops it.</summary>
    public static async Task<IAsyncDisposable> StartAsync(string seedPath = null, TextWriter console = null) =>
        new Running(await Start(seedPath, console));

    sealed class Running(WebApplication app) : IAsyncDisposable
    {
        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    internal static async Task<WebApplication> Start(string seedPath, TextWriter console)
    {
        console ??= Console.Out;
        void Print(string line) { lock (console) { console.WriteLine(line); console.Flush(); } }
        seedPath ??= Path.Combine(AppContext.BaseDirectory, "seed.json");
        var store = new Store(seedPath);

        X509Certificate2 cert = null;
        if (File.Exists(CertPath) && File.Exists(KeyPath)) cert = X509Certificate2.CreateFromPemFile(CertPath, KeyPath);
        else Print($"WARNING no relay certificate at {CertPath} (run stubs/setup-machine): running without the feedback relay");

        var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Services.Configure<ConsoleLifetimeOptions>(o => o.SuppressStatusMessages = true);
        builder.WebHost.ConfigureKestrel(k =>
        {
            k.ListenLocalhost(80);
            if (cert != null) k.ListenLocalhost(443, l => l.UseHttps(cert));
        });
        var app = builder.Build();

        // One request at a time (the data has no other lock), each logged in one line.
        var gate = new SemaphoreSlim(1);
        app.Use(async (c, next) =>
        {
            await gate.WaitAsync();
            try { await next(c); }
            catch (Exception e)
            {
                Print("ERROR " + e);
                if (!c.Response.HasStarted) { c.Response.StatusCode = 500; await c.Response.WriteAsync("{}"); }
            }
            finally
            {
                gate.Release();
                Print($"HTTP {c.Request.Method} {c.Request.Host.Host} {c.Request.Path}{c.Request.QueryString} {c.Response.StatusCode}");
            }
        });

        app.MapMethods("/mobile_api/status", new[] { "HEAD", "GET" }, () => Results.Ok());

        #region Global subdomain: sessions and accounts

        var g = app.MapGroup("/mobile_api").AddEndpointFilter(async (f, next) =>
            Sub(f.HttpContext) == GlobalSubdomain ? await next(f) : Error(404, "not found"));

        g.MapPost("/sessions/authenticate", async (HttpContext c) =>
        {
            var b = await Body(c);
            if (b == null) return Error(422, "the body must be a JSON object");
            string S(string key) => Str(b[key]);
            JsonObject user;
            Account acct;
            string pass = null;
            if (S("auth_token") is string token)
            {
                // Restore, or switch to another account of the same user (a new token for that account).
                if (!store.Tokens.TryGetValue(token, out var grant)) return Error(401, "unknown auth_token");
                user = grant.User;
                acct = S("account_subdomain") is string sub ? store.AccountBySub(sub) : grant.Account;
                if (acct == null || !store.HasAccount(user, acct)) return Error(401, "no such account for this user");
                return Json(store.SessionJson(acct == grant.Account ? token : store.NewToken(user, acct), user, acct));
            }
            if (S("guest_pass") is string gp)
            {
                if (!store.GuestPasses.TryGetValue(gp, out var grant)) return Error(401, "unknown guest_pass");
                (user, acct, pass) = (grant.User, grant.Account, gp);
            }
            else if (S("email") is string email && S("password") is string password)
            {
                acct = store.AccountBySub(S("account_subdomain"));
                user = store.UserByEmail(email);
                if (acct == null || user == null || Str(user["password"]) != password || !store.HasAccount(user, acct))
                    return Error(401, "incorrect login");
            }
            else return Error(422, "no credentials");

            if (Str(user["sms_phone"]) is string phone && phone != "")
            {
                string id = S("challenge_id"), secret = S("challenge_secret");
                if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(secret))
                {
                    // First step, or "send a new code": a new challenge replaces the user's earlier ones.
                    foreach (var old in store.Challenges.Values.Where(ch => ch.User == user).ToList()) store.Challenges.Remove(old.Id);
                    var challenge = new Challenge("ch" + Secret(4), RandomNumberGenerator.GetInt32(10000).ToString("D4"), user, acct);
                    store.Challenges[challenge.Id] = challenge;
                    Print($"SMS code {challenge.Code} to {phone} for {Str(user["email_address"])} (challenge {challenge.Id})");
                    var digits = new string(phone.Where(char.IsDigit).ToArray());
                    var resp = new JsonObject
                    {
                        ["challenge"] = new JsonObject { ["id"] = challenge.Id, ["phone_number_suffix"] = digits[Math.Max(0, digits.Length - 2)..] },
                    };
                    if (pass != null) resp["guest_pass"] = pass;
                    return Json(resp);
                }
                if (!store.Challenges.TryGetValue(id ?? "", out var ch) || ch.User != user || ch.Account != acct || ch.Code != secret)
                    return Error(401, "wrong code");
                store.Challenges.Remove(id);
            }
            if (pass != null) store.GuestPasses.Remove(pass);
            return Json(store.SessionJson(store.NewToken(user, acct), user, acct));
        });

        g.MapPost("/sessions/revoke", async (HttpContext c) =>
        {
            var token = Str((await Body(c))?["auth_token"]);
            if (string.IsNullOrEmpty(token)) return Error(422, "auth_token missing");
            return store.Tokens.Remove(token) ? Json(new JsonObject()) : Error(404, "unknown auth_token");
        });

        g.MapGet("/sessions/accounts", (HttpContext c) =>
            store.Tokens.TryGetValue(Query(c, "auth_token") ?? "", out var grant)
                ? Json(List(store.AccountsOf(grant.User).Select(a => store.AccountJson(a, grant.User))))
                : Error(401, "unknown auth_token"));

        g.MapPost("/sessions/guest_pass", async (HttpContext c) =>
        {
            var b = await Body(c);
            string email = Str(b?["email"]), sub = Str(b?["account_subdomain"]);
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(sub)) return Error(422, "email and account_subdomain needed");
            var user = store.UserByEmail(email);
            var acct = store.AccountBySub(sub);
            if (user == null || acct == null || !store.HasAccount(user, acct)) return Error(404, "no such user in that account");
            var pass = Secret(8);
            store.GuestPasses[pass] = new Grant(user, acct);
            Print($"GUEST PASS for {Str(user["email_address"])} ({acct.Sub}): peltabex://gp/{pass}");
            return Json(new JsonObject());
        });

        g.MapPost("/sessions/account_list", async (HttpContext c) =>
        {
            var email = Str((await Body(c))?["email"]);
            if (string.IsNullOrWhiteSpace(email)) return Error(422, "email needed");
            if (store.UserByEmail(email) is not JsonObject user) return Error(404, "no such user");
            Print($"MAIL to {Str(user["email_address"])}: accounts " +
                  string.Join(", ", store.AccountsOf(user).Select(a => $"{a.Sub} ({Str(a.Info["name"])})")));
            return Json(new JsonObject());
        });

        g.MapGet("/accounts/{sub}", (string sub) =>
            store.AccountBySub(sub) is Account a ? Json(store.AccountJson(a, null)) : Error(404, "account not found"));

        #endregion

        #region An account's subdomain: the user API

        var u = app.MapGroup("/mobile_api").AddEndpointFilter(async (f, next) =>
        {
            var c = f.HttpContext;
            var acct = Sub(c) == GlobalSubdomain ? null : store.AccountBySub(Sub(c));
            if (acct == null) return Error(404, "not found");
            if (!store.Tokens.TryGetValue(c.Request.Headers["HRHQ-AUTH-TOKEN"].ToString(), out var grant) || grant.Account != acct)
                return Error(401, "unauthorized");
            c.Items[typeof(Grant)] = grant;
            return await next(f);
        });
        static Grant G(HttpContext c) => (Grant)c.Items[typeof(Grant)];

        u.MapGet("/contacts", (HttpContext c) =>
        {
            var a = G(c).Account;
            IEnumerable<JsonObject> list = a.Contacts;
            if (Query(c, "company_id") is string company) list = PeopleOf(a, company);
            if (Query(c, "q") is string q)
            {
                q = q.Trim();
                list = list.Where(x => Contains(x["display_name"], q) || Contains(x["summary"], q));
            }
            if (Query(c, "type") is string type) list = list.Where(x => Str(x["type"]) == type);
            if (Query(c, "tags") is string tags)
            {
                var names = tags.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                list = list.Where(x => names.All(n => TagsOf(x).Contains(n, StringComparer.OrdinalIgnoreCase)));
            }
            return Json(List(list.OrderByDescending(x => Num(x["updated"])).Select(ContactShort)));
        });

        u.MapGet("/contacts/custom_fields", (HttpContext c) => Json(List(G(c).Account.CustomFields.Select(x => x.DeepClone()))));

        u.MapGet("/contacts/{id}", (HttpContext c, string id) =>
            Find(G(c).Account.Contacts, id) is JsonObject x ? Json(store.ContactFull(G(c).Account, x)) : Error(404, "contact not found"));

        u.MapPost("/contacts", async Task<IResult> (HttpContext c) => SaveContact(G(c).Account, await Body(c), null));

        u.MapPut("/contacts/{id}", async (HttpContext c, string id) =>
            Find(G(c).Account.Contacts, id) is JsonObject old ? SaveContact(G(c).Account, await Body(c), old) : Error(404, "contact not found"));

        IResult SaveContact(Account a, JsonObject b, JsonObject old)
        {
            if (b == null) return Error(422, "the body must be a JSON object");
            var x = (JsonObject)b.DeepClone();
            var now = Now;
            var created = new List<JsonObject>();
            if (x["fields"] is JsonArray fields)
                for (int i = 0; i < fields.Count; i++)
                {
                    if (fields[i] is JsonObject li && Str(li["type"]) == "linkedin" && Str(li["username"]) is string username)
                        fields[i] = new JsonObject { ["type"] = "linkedin", ["value"] = "https://www.linkedin.com/in/" + Uri.EscapeDataString(username) };
                    if (fields[i] is not JsonObject f || Str(f["type"]) != "company") continue;
                    if (f["is_new"]?.GetValue<bool>() == true)
                    {
                        // A new company typed in the editor becomes a company contact of its own.
                        var name = Str(f["name"])?.Trim();
                        if (string.IsNullOrEmpty(name)) return Error(422, "a new company needs a name");
                        var company = new JsonObject { ["id"] = store.NewId("c"), ["type"] = "company", ["display_name"] = name, ["created"] = now, ["updated"] = now };
                        created.Add(company);
                        fields[i] = new JsonObject { ["type"] = "company", ["id"] = Str(company["id"]), ["display_name"] = name };
                    }
                    else if (Find(a.Contacts, Str(f["id"])) == null) return Error(422, "unknown company");
                    else fields[i] = new JsonObject { ["type"] = "company", ["id"] = Str(f["id"]) };
                }
            store.NormalizeContact(x, a);
            if (string.IsNullOrWhiteSpace(Str(x["display_name"]))) return Error(422, "Name cannot be blank");
            foreach (var company in created) { store.NormalizeContact(company, a); a.Contacts.Add(company); }
            x["id"] = old == null ? store.NewId("c") : Str(old["id"]);
            x["created"] = old == null ? now : old["created"].DeepClone();
            x["updated"] = now;
            if (old != null && x["tags"] == null && old["tags"] != null) x["tags"] = old["tags"].DeepClone();
            if (old == null) a.Contacts.Add(x);
            else a.Contacts[a.Contacts.IndexOf(old)] = x;
            return Json(store.ContactFull(a, x));
        }

        u.MapGet("/tags", (HttpContext c) =>
        {
            var a = G(c).Account;
            var names = a.Tags.Concat(a.Contacts.SelectMany(TagsOf)).Where(n => !string.IsNullOrEmpty(n))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n, StringComparer.OrdinalIgnoreCase);
            return Json(List(names.Select(n => new JsonObject { ["name"] = n })));
        });

        u.MapGet("/tags/contacts", (HttpContext c) =>
        {
            var tag = Query(c, "tag");
            if (string.IsNullOrEmpty(tag)) return Error(422, "tag needed");
            int limit = int.TryParse(Query(c, "limit"), out var l) && l > 0 ? l : 25;
            long before = long.TryParse(Query(c, "before_timestamp"), out var t) ? t : long.MaxValue;
            var list = G(c).Account.Contacts.Where(x => TagsOf(x).Contains(tag, StringComparer.OrdinalIgnoreCase) && Num(x["updated"]) < before)
                .OrderByDescending(x => Num(x["updated"])).ToList();
            return Json(List(list.Take(limit).Select(ContactShort), list.Count > limit));
        });

        u.MapGet("/users", (HttpContext c) => Json(List(store.UsersOf(G(c).Account).Select(UserJson))));

        List<JsonObject> VisibleTasks(Grant grant)
        {
            var me = Str(grant.User["id"]);
            return grant.Account.Tasks.Where(t => Str(t["visibility"]) != "private" || Id(t["author"]) == me || Id(t["assignee"]) == me).ToList();
        }
        JsonObject FindTask(HttpContext c, string id) => Find(VisibleTasks(G(c)), id);

        u.MapGet("/tasks", (HttpContext c) =>
        {
            var a = G(c).Account;
            var tasks = VisibleTasks(G(c));
            if (Query(c, "contact_id") is string contact) tasks = tasks.Where(t => Id(t["contact"]) == contact).ToList();
            if (Query(c, "frame") is not string frame) return Json(List(Frames.Select(f => store.TaskGroup(a, f, tasks))));
            if (!Frames.Contains(frame)) return Error(422, "unknown frame");
            (long, long, string)? after = null;
            if (Query(c, "id") != null || Query(c, "created_at") != null || Query(c, "due_at") != null)
                after = (long.TryParse(Query(c, "due_at"), out var due) ? due : long.MaxValue,
                         long.TryParse(Query(c, "created_at"), out var cr) ? cr : long.MinValue, Query(c, "id") ?? "");
            return Json(List(new JsonNode[] { store.TaskGroup(a, frame, tasks, after) }));
        });

        u.MapGet("/tasks/categories", (HttpContext c) => Json(List(G(c).Account.Categories.Select(x => x.DeepClone()))));

        u.MapPut("/tasks/{id}/complete", (HttpContext c, string id) =>
        {
            if (FindTask(c, id) is not JsonObject t) return Error(404, "task not found");
            t["completed_at"] ??= Now;
            return Json(store.TaskJson(G(c).Account, t));
        });

        u.MapPut("/tasks/{id}/incomplete", (HttpContext c, string id) =>
        {
            if (FindTask(c, id) is not JsonObject t) return Error(404, "task not found");
            t.Remove("completed_at");
            return Json(store.TaskJson(G(c).Account, t));
        });

        u.MapPost("/tasks", async Task<IResult> (HttpContext c) => SaveTask(G(c), await Body(c), null));

        u.MapPut("/tasks/{id}", async (HttpContext c, string id) =>
            FindTask(c, id) is JsonObject old ? SaveTask(G(c), await Body(c), old) : Error(404, "task not found"));

        u.MapDelete("/tasks/{id}", (HttpContext c, string id) =>
            FindTask(c, id) is JsonObject t && G(c).Account.Tasks.Remove(t) ? Json(new JsonObject()) : Error(404, "task not found"));

        IResult SaveTask(Grant grant, JsonObject b, JsonObject old)
        {
            if (b == null) return Error(422, "the body must be a JSON object");
            var a = grant.Account;
            var t = new JsonObject { ["id"] = old == null ? store.NewId("t") : Str(old["id"]), ["name"] = Str(b["name"]) };
            if (Id(b["contact"]) is string contact)
            {
                if (Find(a.Contacts, contact) == null) return Error(422, "unknown contact");
                t["contact"] = new JsonObject { ["id"] = contact };
            }
            if (b["collection"] is JsonObject collection) t["collection"] = collection.DeepClone();
            if (Id(b["recording"]) is string recording)
                t["recording"] = Find(a.Recordings, recording) != null ? new JsonObject { ["id"] = recording } : b["recording"].DeepClone();
            if (string.IsNullOrWhiteSpace(Str(t["name"])) && t["contact"] == null && t["collection"] == null && t["recording"] == null)
                return Error(422, "a task needs a name or a subject");
            t["author"] = new JsonObject { ["id"] = Id(b["author"]) ?? Id(old?["author"]) ?? Str(grant.User["id"]) };
            if (Id(b["assignee"]) is string assignee) t["assignee"] = new JsonObject { ["id"] = assignee };
            t["due"] = store.ParseDue(b["due"] as JsonObject);
            if (b["completed_at"] != null) t["completed_at"] = Num(b["completed_at"]);
            else if (b["completed"] is JsonValue done && done.GetValue<bool>()) t["completed_at"] = old?["completed_at"]?.DeepClone() ?? Now;
            t["created_at"] = old?["created_at"]?.DeepClone() ?? Now;
            var visibility = Str(b["visibility"]);
            t["visibility"] = visibility is "private" or "everyone" ? visibility : Str(old?["visibility"]) ?? "private";
            if (Id(b["category"]) is string category && Find(a.Categories, category) != null) t["category"] = new JsonObject { ["id"] = category };
            if (old == null) a.Tasks.Add(t);
            else a.Tasks[a.Tasks.IndexOf(old)] = t;
            return Json(store.TaskJson(a, t));
        }

        u.MapGet("/recordings", (HttpContext c) =>
        {
            var a = G(c).Account;
            IEnumerable<JsonObject> list = a.Recordings;
            if (Query(c, "contact_id") is string contact) list = list.Where(r => Id(r["contact"]) == contact);
            if (long.TryParse(Query(c, "before_timestamp"), out var before)) list = list.Where(r => Num(r["timestamp"]) < before);
            if (long.TryParse(Query(c, "after_timestamp"), out var after)) list = list.Where(r => Num(r["timestamp"]) > after);
            int limit = int.TryParse(Query(c, "limit"), out var l) && l > 0 ? l : 25;
            var sorted = list.OrderByDescending(r => Num(r["timestamp"])).ThenByDescending(r => Str(r["id"]), StringComparer.Ordinal).ToList();
            return Json(List(sorted.Take(limit).Select(r => store.RecordingJson(a, r)), sorted.Count > limit));
        });

        u.MapGet("/recordings/{id}", (HttpContext c, string id) =>
            Find(G(c).Account.Recordings, id) is JsonObject r ? Json(store.RecordingJson(G(c).Account, r, true, Query(c, "html") == "1")) : Error(404, "recording not found"));

        u.MapPost("/recordings", async (HttpContext c) =>
        {
            var (user, a) = G(c);
            var b = await Body(c);
            var body = Str(b?["body"]);
            var contact = Id(b?["contact"]);
            if (string.IsNullOrWhiteSpace(body)) return Error(422, "a note needs a body");
            if (Find(a.Contacts, contact) == null) return Error(422, "a note needs a known contact");
            var now = Now;
            var r = new JsonObject
            {
                ["id"] = store.NewId("r"), ["object"] = "note", ["body"] = "<p>" + System.Net.WebUtility.HtmlEncode(body).Replace("\n", "<br>") + "</p>", ["author"] = new JsonObject { ["id"] = Str(user["id"]) },
                ["timestamp"] = now, ["created"] = now, ["modified"] = now, ["contact"] = new JsonObject { ["id"] = contact },
                ["comments"] = new JsonArray(),
            };
            if (b["collection"] is JsonObject collection) r["collection"] = collection.DeepClone();
            a.Recordings.Add(r);
            return Json(store.RecordingJson(a, r, true));
        });

        u.MapPost("/recordings/{id}/comments", async (HttpContext c, string id) =>
        {
            var (user, a) = G(c);
            if (Find(a.Recordings, id) is not JsonObject r) return Error(404, "recording not found");
            var body = Str((await Body(c))?["body"]);
            if (string.IsNullOrWhiteSpace(body)) return Error(422, "a comment needs a body");
            var m = new JsonObject { ["id"] = store.NewId("m"), ["body"] = body, ["author"] = new JsonObject { ["id"] = Str(user["id"]) }, ["timestamp"] = Now };
            ((JsonArray)(r["comments"] ??= new JsonArray())).Add(m);
            return Json(store.CommentJson(m));
        });

        #endregion

        if (cert != null)
            app.MapPost("/receive", async (HttpContext c) =>
            {
                if (!c.Request.HasFormContentType) return Error(422, "multipart form expected");
                var form = await c.Request.ReadFormAsync();
                var o = new JsonObject();
                foreach (var k in new[] { "Name", "Email", "AccountUrl", "Platform", "Version", "Body", "Category" }) o[k] = form[k].ToString();
                var file = form.Files["Attachment"];
                o["Attachment"] = file?.FileName;
                o["AttachmentBytes"] = file?.Length ?? 0;
                Print("FEEDBACK " + o.ToJsonString(JsonOut));
                return Json(new JsonObject());
            }).RequireHost(RelayHost);

        await app.StartAsync();
        Print($"ApiServer listening on http://*.localhost (global subdomain {GlobalSubdomain}; accounts {string.Join(", ", store.Accounts.Select(a => a.Sub))})" +
              (cert != null ? $" and https://{RelayHost}/receive" : "") + $"; seed {seedPath}");
        return app;
    }

    static string Sub(HttpContext c)
    {
        var host = c.Request.Host.Host.ToLowerInvariant();
        return host.EndsWith(".localhost") ? host[..host.IndexOf('.')] : null;
    }

    static string Query(HttpContext c, string key) => c.Request.Query.TryGetValue(key, out var v) ? v.ToString() : null;

    static bool Contains(JsonNode n, string term) => Str(n)?.Contains(term, StringComparison.OrdinalIgnoreCase) == true;

    static async Task<JsonObject> Body(HttpContext c)
    {
        try { return JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync()) as JsonObject; }
        catch (JsonException) { return null; }
    }

    static IResult Json(JsonNode n, int status = 200) => Results.Text(n.ToJsonString(JsonOut), "application/json", Encoding.UTF8, status);

    static IResult Error(int status, string message) => Json(new JsonObject { ["error"] = message }, status);
}
