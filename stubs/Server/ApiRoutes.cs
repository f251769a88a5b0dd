// Stand-in for the Bravatec API: the REST calls (Bearer token from the sign-in site) and the legacy
// procedure / MIRIVO / web-method calls (Session header) that the app makes, each answer computed
// from the seed and the calls made before it. Result shapes follow the app's model classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public class Call
    {
        public Store Store;
        public HttpContext Http;
        public JObject User;
        public string Token;
        public JToken Body;

        public string Q(string name) => Http.Request.Query[name].ToString();
        public int QInt(string name, int otherwise) => int.TryParse(Q(name), out var v) ? v : otherwise;
        public string Route(string name) => Http.GetRouteValue(name)?.ToString();
        /// <summary>The caller's company user; 0, which no row holds, for an individual account (none).</summary>
        public int MultiUserId => (int?)User["MultiUserId"] ?? 0;
        /// <summary>The caller's company id; "0", which no row holds, for an individual account (none).</summary>
        public string MultiId => User["MultiId"]?.ToString() ?? "0";
    }

    public static partial class ApiRoutes
    {
        /// <summary>Generic configuration keys the app reads: disallowed app versions (Login.cs) and, in this seed, the landing page's login buttons.</summary>
        const int IosDisallowedVersionKey = 1144, AndroidDisallowedVersionKey = 1145, LoginButtonsKey = 1148;

        /// <summary>REST calls. Open ones answer without a token (the signed-out landing page); the rest give 401 without a valid one.</summary>
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] Rest =
        {
            ("GET", "/v1/account/user/association", false, c => new JArray(Association(c))),
            ("GET", "/v1/account/user/association/full", false, AssociationFull),
            ("POST", "/v1/account/SessionActions", false, SessionAction),
            ("GET", "/v1/applogin/LoginInformation", false, LoginInformation),
            ("PUT,POST", "/v1/applogin/UnauthenticateUserSession", false, Unauthenticate),
            ("GET", "/v1/applogin/NotificationEmailAddress", false, c => new JArray(new JObject { ["Email_Address"] = c.User["NotificationEmail"] })),
            ("GET", "/v1/applogin/NotificationBubbleCounts", false, Bubbles),
            ("GET", "/v1/Stats/DirectDescendants", false, DirectDescendants),
            ("GET", "/v1/Activity", false, c => new JObject { ["l_ResActivity"] = Activities(c), ["av_Summary"] = Summary(Activities(c)) }),
            ("GET", "/v1/campus/configuration", false, CampusConfiguration),
            ("POST", "/v1/campus/configuration/branding", false, Files),
            ("GET", "/v1/campus/splash/items", false, c => new JArray(c.Store.Rows("splashItems").Where(i => !SplashViewed(c, i["id"])))),
            ("GET", "/v1/campus/splash/item/{id}/viewed", false, SplashView),
            ("GET", "/v1/applanding/industrynews", true, IndustryNews),
            ("GET", "/v1/applanding/LoginButtons", true, c => new JArray(c.Store.GenericConfiguration(Store.ApplicationsTable, c.Q("ApplicationId"), LoginButtonsKey))),
            ("POST", "/v1/applanding/AppResources", true, Files),
            ("GET", "/v1/applanding/newslettersignup", true, NewsletterSignup),
            ("POST", "/v1/notifications/register", true, RegisterDevice),
            ("GET", "/v1/account/IsApiEnabled", false, c => (bool?)c.User["ApiEnabled"] == true),
            ("GET", "/v1/misc/GenericConfig", false, GenericConfig),
            ("POST,PUT", "/v1/misc/GenericBit", false, GenericBit),
            ("GET", "/v1/survey/engagementSurvey", false, c => c.Store.Rows("surveys").FirstOrDefault(s => (bool?)s["Engagement"] == true
                && !c.Store.Rows("surveyAssigns").Any(a => a["SurveyId"].ToString() == s["SurveyId"].ToString() && (int)a["MultiUserId"] == c.MultiUserId && a["CompletedDate"]?.Type == JTokenType.Date))),
        };

        /// <summary>Legacy calls: POST /legacy/{kind}/{name}, params as a JSON object, Session header or param (Authenticate opens one).</summary>
        static readonly Dictionary<string, Func<Call, JToken>> Legacy = new(StringComparer.OrdinalIgnoreCase)
        {
            ["webmethod/Authenticate"] = Authenticate,
            ["webmethod/GetAzureIncidentDocuments"] = IncidentDocuments,
            ["procedure/Set_MultiUsers_Notification_Email_Address"] = SetNotificationEmail,
            ["procedure/RecordActivity"] = c => { c.Store.Table("activityLog").Add(new JObject { ["MultiUserId"] = c.Body?["MultiUserId"], ["ActivityId"] = c.Body?["ActivityId"], ["Detail"] = c.Body?["Detail"], ["Date"] = DateTime.Now }); return true; },
        };

        public static void Map(WebApplication app, Store store)
        {
            // Every area's table of REST calls (a static *Rest field) and of legacy calls (a static *Legacy field).
            var tables = typeof(ApiRoutes).GetFields(BindingFlags.Static | BindingFlags.NonPublic);
            foreach (var more in tables.Where(f => f.FieldType == Legacy.GetType() && f.Name != nameof(Legacy)))
                foreach (var (name, answer) in (Dictionary<string, Func<Call, JToken>>)more.GetValue(null))
                    Legacy[name] = answer;
            foreach (var (verbs, path, open, answer) in tables.Where(f => f.FieldType == Rest.GetType()).SelectMany(f => ((string, string, bool, Func<Call, JToken>)[])f.GetValue(null)))
                app.MapMethods(path, verbs.Split(','), async (HttpContext http) =>
                {
                    var call = await Read(http, store);
                    var auth = http.Request.Headers.Authorization.ToString();
                    call.Token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : "";
                    lock (store)
                    {
                        if (store.Tokens.TryGetValue(call.Token, out var t))
                            call.User = t.User;
                        else if (!open)
                            return Results.StatusCode(StatusCodes.Status401Unauthorized);
                        // An answer may carry its own result (a refusal's status, a page that is not JSON).
                        var answered = answer(call);
                        return answered?.Annotation<IResult>() ?? Json(answered);
                    }
                });

            app.MapPost("/legacy/{kind}/{name}", async (HttpContext http, string kind, string name) =>
            {
                if (!Legacy.TryGetValue(kind + "/" + name, out var answer))
                    return Results.NotFound();
                var call = await Read(http, store);
                lock (store)
                {
                    if (store.Sessions.TryGetValue(http.Request.Headers["Session"].ToString() is { Length: > 0 } h ? h : (string)call.Body?["Session"] ?? "", out var session))
                    {
                        call.Token = (string)session["Token"];
                        call.User = session["MultiUserId"].Type == JTokenType.Integer ? store.User((int)session["MultiUserId"]) : null;
                    }
                    else if (answer != Authenticate)
                        return Results.Text("Session has expired.", "text/plain", null, StatusCodes.Status401Unauthorized);
                    return Json(answer(call));
                }
            });
            MapStorage(app, store);
        }

        static async System.Threading.Tasks.Task<Call> Read(HttpContext http, Store store)
        {
            // A multipart upload is read here, outside the store's lock; its files are then in Http.Request.Form.
            if (http.Request.HasFormContentType)
            {
                await http.Request.ReadFormAsync();
                return new Call { Store = store, Http = http };
            }
            var body = await new StreamReader(http.Request.Body).ReadToEndAsync();
            return new Call { Store = store, Http = http, Body = string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body) };
        }

        /// <summary>The rows of a seed table that belong to the caller's company (none when the seed has no such table).</summary>
        static JArray CompanyRows(Call c, string table) =>
            new JArray(c.Store.Rows(table).Where(r => r["MultiId"]?.ToString() == c.MultiId));

        static IResult Json(JToken value) => Results.Text((value ?? JValue.CreateNull()).ToString(Formatting.None), "application/json");

        /// <summary>An answer that is not JSON: a refusal (Results.StatusCode(403)) or a page of another type.</summary>
        static JToken Answer(IResult result) { var t = JValue.CreateNull(); t.AddAnnotation(result); return t; }

        /// <summary>The notification hub: a device's push handle is registered with its tags; the same handle keeps its registration id.</summary>
        static JToken RegisterDevice(Call c)
        {
            var handle = (string)c.Body?["Handle"];
            var row = c.Store.Row("hubRegistrations", "Handle", handle);
            if (row == null)
                c.Store.Table("hubRegistrations").Add(row = new JObject { ["Handle"] = handle, ["RegistrationId"] = Store.NewId() });
            row["HubPath"] = c.Body?["HubPath"];
            row["Tags"] = c.Body?["Tags"];
            return new JObject { ["RegistrationId"] = row["RegistrationId"] };
        }

        #region Sign-in and session
        static JObject Association(Call c) => new JObject
        {
            ["User_Id"] = c.User["User_Id"],
            ["MultiUserId"] = c.User["MultiUserId"],
            ["MultiId"] = c.User["MultiId"],
            ["UserName"] = c.User["UserName"],
        };

        /// <summary>Shaped as Bravatec.Core.Models.Api.User.Association holding one Multiuser.</summary>
        static JToken AssociationFull(Call c)
        {
            var groups = c.User["UserGroupIds"]?.Select(g => g.ToString()).ToList() ?? new List<string>();
            var position = c.Store.Row("positions", "PositionId", c.User["PositionId"]);
            var company = c.Store.Row("companies", "MultiId", c.MultiId);
            return new JObject
            {
                ["id"] = c.User["User_Id"],
                ["associations"] = new JArray(new JObject
                {
                    ["id"] = c.User["MultiUserId"],
                    ["firstname"] = c.User["Firstname"],
                    ["surname"] = c.User["Surname"],
                    ["position"] = position == null ? null : new JObject { ["id"] = position["PositionId"], ["description"] = position["Description"] },
                    ["company"] = company == null ? null : new JObject { ["id"] = company["MultiId"], ["name"] = company["CompanyName"] },
                    ["usergroups"] = new JArray(c.Store.Rows("userGroups").Where(g => groups.Contains(g["id"].ToString()))),
                }),
            };
        }

        /// <summary>Opens an app session (payload AppSession) for the token's user; answers its id.</summary>
        static JToken SessionAction(Call c)
        {
            var id = Store.NewId();
            var session = (JObject)c.Body.DeepClone();
            session["Token"] = c.Token;
            session["MultiUserId"] = c.User["MultiUserId"];
            session["Created"] = DateTime.UtcNow;
            c.Store.Sessions[id] = session;
            c.User["LastSignIn"] = session["Created"];
            return id;
        }

        static JToken LoginInformation(Call c)
        {
            var key = string.Equals(c.Q("iOS"), "true", StringComparison.OrdinalIgnoreCase) ? IosDisallowedVersionKey : AndroidDisallowedVersionKey;
            // Value is "versions~message~store id"; the first piece lists the disallowed versions, comma separated.
            var gate = c.Store.GenericConfiguration(Store.ApplicationsTable, c.Q("ApplicationId"), key)
                .FirstOrDefault(r => ((string)r["Value"]).Split('~')[0].Split(',').Select(v => v.Trim()).Contains(c.Q("currentVersion")));
            // An individual (single) account has no company user, so none of its activity, settings or position.
            if (c.User["SingleId"] != null)
            {
                var su = (JObject)c.User.DeepClone();
                su.Remove("Password");
                return new JObject { ["mu_MultiUser"] = null, ["su_Single"] = su, ["l_UserActivity"] = new JArray(), ["av_Summary"] = Summary(new JArray()), ["versionNotSupported"] = gate };
            }
            var activity = Activities(c);
            var mu = (JObject)c.User.DeepClone();
            mu.Remove("Password");
            mu["HasDescendants"] = c.Store.Rows("users").Any(u => (int?)u["ManagerMultiUserId"] == c.MultiUserId);
            // The settings of the user's company, of the user, and of the app they sign in to.
            mu["GenericConfigMultiLevel"] = new JArray(c.Store.GenericConfiguration(Store.MultiTable, c.MultiId)
                .Concat(c.Store.GenericConfiguration(Store.MultiUserTable, c.MultiUserId)).Concat(c.Store.GenericConfiguration(Store.ApplicationsTable, c.Q("ApplicationId"))));
            return new JObject
            {
                ["mu_MultiUser"] = mu,
                ["su_Single"] = null,
                ["l_UserActivity"] = activity,
                ["av_Summary"] = Summary(activity),
                ["Position"] = c.Store.Row("positions", "PositionId", c.User["PositionId"]),
                ["versionNotSupported"] = gate,
            };
        }

        static JToken Unauthenticate(Call c)
        {
            foreach (var s in c.Body?.Values<string>() ?? Enumerable.Empty<string>())
                c.Store.Sessions.Remove(s);
            return true;
        }

        static JToken Authenticate(Call c)
        {
            if (!c.Store.Rows("apiAccounts").Any(a => (string)a["Username"] == (string)c.Body?["Username"] && (string)a["Password"] == (string)c.Body?["Password"]))
                return new JObject { ["Value"] = null };
            var id = Store.NewId();
            var session = (JObject)c.Body.DeepClone();
            session.Remove("Password");
            session["MultiUserId"] = null;
            session["Created"] = DateTime.UtcNow;
            c.Store.Sessions[id] = session;
            return new JObject { ["Value"] = id };
        }

        static JToken SetNotificationEmail(Call c)
        {
            if (c.User == null || (int?)c.Body?["MultiUserId"] != c.MultiUserId)
                return null;
            c.User["NotificationEmail"] = c.Body["Email_Address"];
            return new JObject { ["MultiUserId"] = c.MultiUserId, ["Email_Address"] = c.User["NotificationEmail"] };
        }
        #endregion

        #region Menu
        /// <summary>The user's activity feed (ActivityView rows), newest first.</summary>
        static JArray Activities(Call c) => new JArray(c.Store.Rows("activities")
            .Where(a => (int)a["MultiUserId"] == c.MultiUserId).OrderByDescending(a => (DateTime)a["UTC_Create_Date"]));

        static JObject Summary(JArray activities) => new JObject { ["Unseen_Count"] = activities.Count(a => !(bool)a["Seen"]) };

        /// <summary>The menu tokens of the areas whose names differ from the seed's activity areas.</summary>
        static readonly Dictionary<string, string> TileTokens = new() { ["Authorisations"] = "Checklists" };

        /// <summary>Unseen activity counted per menu tile that has activity, 0 once all of it is seen, and the Inbox's unread messages (a bubble's Description holds the tile's token).</summary>
        static JToken Bubbles(Call c) => new JArray(Activities(c).Where(a => (string)a["Tile"] != "Messages").GroupBy(a => TileTokens.GetValueOrDefault((string)a["Tile"], (string)a["Tile"]))
            .Select(g => new JObject { ["Description"] = g.Key, ["Counted"] = g.Count(a => !(bool)a["Seen"]) })
            .Append(new JObject { ["Description"] = "Inbox", ["Counted"] = Mailbox(c).Count(m => (int)m["HasRead"] == 0) }));

        static JToken DirectDescendants(Call c)
        {
            var staff = c.Store.Rows("users").Where(u => (int?)u["ManagerMultiUserId"] == c.QInt("CurrentMultiUserId", c.MultiUserId));
            return new JArray(staff.Select(u => new JObject
            {
                ["MultiUserId"] = u["MultiUserId"],
                ["Firstname"] = u["Firstname"],
                ["Surname"] = u["Surname"],
                ["Position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"],
                ["HasChildren"] = c.Store.Rows("users").Any(d => (int?)d["ManagerMultiUserId"] == (int)u["MultiUserId"]) ? 1 : 0,
            }));
        }

        /// <summary>Campus channels (with their campusTiles) of the application the caller's latest session was opened for (none: the app draws menu V2).</summary>
        static JToken CampusConfiguration(Call c)
        {
            var appId = c.Store.Sessions.Values.Where(s => (string)s["Token"] == c.Token).OrderBy(s => (DateTime)s["Created"]).LastOrDefault()?["ApplicationId"];
            return new JArray(c.Store.Rows("campusChannels").Where(ch => ch["ApplicationId"].ToString() == appId?.ToString()).Select(ch =>
            {
                var o = (JObject)ch.DeepClone();
                o.Remove("ApplicationId");
                // Tiles seeded apart from their channel (campusTiles rows name it by ChannelId).
                foreach (var tile in c.Store.Rows("campusTiles").Where(t => t["ChannelId"].ToString() == ch["id"].ToString()))
                {
                    var t = (JObject)tile.DeepClone();
                    t.Remove("ChannelId");
                    ((JArray)o["children"]).Add(t);
                }
                return o;
            }));
        }

        static bool SplashViewed(Call c, JToken id) => c.Store.Rows("splashViews").Any(v => (int)v["MultiUserId"] == c.MultiUserId && v["id"].ToString() == id.ToString());

        static JToken SplashView(Call c)
        {
            if (!SplashViewed(c, c.Route("id")))
                c.Store.Table("splashViews").Add(new JObject { ["MultiUserId"] = c.MultiUserId, ["id"] = c.Route("id") });
            return true;
        }

        /// <summary>Generic configuration rows of a table for the listed parents (parentIds) and keys (keys), both comma lists.</summary>
        static JToken GenericConfig(Call c)
        {
            var parents = c.Q("parentIds").Split(',');
            var keys = c.Q("keys").Split(',');
            return new JArray(c.Store.Rows("genericConfiguration").Where(r => r["Generic_Configuration_Table_Id"].ToString() == c.Q("TableId")
                && parents.Contains(r["Parent_Id"].ToString()) && keys.Contains(r["Generic_Configuration_Key_Id"].ToString())));
        }

        /// <summary>Sets a generic bit (ParentId, TableId, KeyId) on or off; answers its row id (IdObj).</summary>
        static JToken GenericBit(Call c)
        {
            var row = c.Store.Rows("genericBits").FirstOrDefault(b => b["ParentId"].ToString() == c.Q("ParentId") && b["TableId"].ToString() == c.Q("TableId") && b["KeyId"].ToString() == c.Q("KeyId"));
            if (row == null)
                c.Store.Table("genericBits").Add(row = new JObject { ["Id"] = c.Store.Table("genericBits").Count + 1, ["ParentId"] = c.Q("ParentId"), ["TableId"] = c.Q("TableId"), ["KeyId"] = c.Q("KeyId") });
            row["Active"] = !string.Equals(c.Q("Active"), "false", StringComparison.OrdinalIgnoreCase);
            return new JObject { ["Id"] = row["Id"] };
        }
        #endregion

        #region Landing
        /// <summary>Payload List&lt;Urls&gt;: for each, the file from its first location that has it, as Configuration {Filename, Value}.</summary>
        static JToken Files(Call c) => new JArray(c.Body.Children<JObject>().Select(u =>
            u["Locations"]?.Values<string>().Select(l => c.Store.Rows("files").FirstOrDefault(f => (string)f["Location"] == l && (string)f["Filename"] == (string)u["Filename"]))
                .FirstOrDefault(f => f != null)).Where(f => f != null)
            .Select(f => new JObject { ["Filename"] = f["Filename"], ["Value"] = f["Value"] }));

        static JToken IndustryNews(Call c)
        {
            var from = DateTime.TryParse(c.Q("From"), out var f) ? f : DateTime.MinValue;
            var to = DateTime.TryParse(c.Q("To"), out var t) ? t.AddDays(1) : DateTime.MaxValue;
            int page = c.QInt("Page", 1), size = c.QInt("PageSize", 5);
            return new JArray(c.Store.Rows("industryNews")
                .Where(n => (n["ApplicationId"] == null || n["ApplicationId"].ToString() == c.Q("ApplicationId")) && (DateTime)n["Create_Date"] >= from && (DateTime)n["Create_Date"] < to)
                .OrderByDescending(n => (DateTime)n["Create_Date"]).Skip((page - 1) * size).Take(size));
        }

        /// <summary>Answers [{Id}]: a new sign-up's id, or a negative Id when the address is already signed up.</summary>
        static JToken NewsletterSignup(Call c)
        {
            var email = c.Q("email").Trim();
            if (c.Store.Rows("newsletterSignups").Any(s => string.Equals((string)s["Email"], email, StringComparison.OrdinalIgnoreCase)))
                return new JArray(new JObject { ["Id"] = -1 });
            var id = c.Store.Table("newsletterSignups").Count + 1;
            c.Store.Table("newsletterSignups").Add(new JObject { ["Id"] = id, ["Email"] = email });
            return new JArray(new JObject { ["Id"] = id });
        }
        #endregion
    }
}
