// Stand-in for the Bravatec API, messages and the people and places they are sent to: inbox and sent
// lists (GetMultiUserMessagesResult), read marks, archiving, sending (MessageContent), user search.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] MessagesRest =
        {
            ("GET", "/v1/messages/all", false, c => new JArray(Mailbox(c).Where(m => m.ToString().Contains(c.Q("SearchTerm"), StringComparison.OrdinalIgnoreCase)))),
            ("GET", "/v1/messages/Paged", false, c => new JArray(Mailbox(c).Skip((c.QInt("CurrentPage", 1) - 1) * c.QInt("PageSize", 20)).Take(c.QInt("PageSize", 20)))),
            ("POST", "/v1/messages/Read", false, c => SetAssign(c, c.Q("MessageId"), a => a["HasRead"] = 1)),
            ("DELETE", "/v1/messages/archive", false, c => SetAssign(c, c.Q("MessageId"), a => a["Archived"] = true)),
            ("DELETE", "/v1/messages/archivemessages", false, c => c.Http.Request.Query["MessageIdList"].Select(id => (bool)SetAssign(c, id, a => a["Archived"] = true)).ToList().All(b => b)),
            ("GET", "/v1/messages/MessageAssign", false, c => new JArray(c.Store.Rows("messageAssigns").Where(a => a["MessageId"].ToString() == c.Q("MessageId"))
                .Select(a => c.Store.User((int)a["MultiUserId"])).Select(u => new JObject { ["MultiUserId"] = u["MultiUserId"], ["FirstName"] = u["Firstname"], ["Surname"] = u["Surname"] }))),
            ("POST", "/v1/messages/Send", false, SendMessage),
            ("GET", "/v1/misc/Search/MultiUsers", false, c => new JArray(Colleagues(c).Where(u => (u["Firstname"] + " " + u["Surname"]).Contains(c.Q("SearchTerm"), StringComparison.OrdinalIgnoreCase)).Select(u => Summary(c, u)))),
            // The company's users, the caller included (the video meeting and the recipient picker look themselves up in it), at Site (or SiteId) when given.
            ("GET", "/v1/misc/Users", false, c => new JArray(CompanyUsers(c).Where(u => c.Q("PositionId") == "" || u["PositionId"].ToString() == c.Q("PositionId"))
                .Where(u => new[] { c.Q("Site"), c.Q("SiteId") }.All(s => s == "" || u["SiteId"].ToString() == s))
                .Where(u => c.Q("DescendantsBased") != "true" && c.Q("DescendantsBased") != "True" || IsBelow(c, u, c.QInt("MultiUserId", c.MultiUserId))).Select(u => Summary(c, u)))),
            ("GET", "/v1/misc/Positions", false, c => new JArray(c.Store.Rows("positions").Where(p => p["MultiId"].ToString() == c.MultiId))),
            // The company's sites (with MultiUserId, that user's); Site_View names the site SiteName; the seed's Description is sent under both names.
            ("GET", "/v1/misc/Sites", false, c => new JArray(c.Store.Rows("sites").Where(p => p["MultiId"].ToString() == c.MultiId)
                .Where(p => c.Q("MultiUserId") == "" || p["SiteId"].ToString() == c.Store.User(c.QInt("MultiUserId", 0))?["SiteId"]?.ToString())
                .Select(p => { var site = (JObject)p.DeepClone(); site["SiteName"] = p["Description"]; return site; }))),
            ("GET", "/v1/misc/Divisions", false, c => new JArray(c.Store.Rows("divisions").Where(p => p["MultiId"].ToString() == c.MultiId))),
            ("GET", "/v1/misc/Roles", false, c => new JArray(c.Store.Rows("userGroups").Select(g => new JObject { ["RoleId"] = g["id"], ["Description"] = g["description"] }))),
        };

        /// <summary>Active users of the caller's company other than the caller.</summary>
        static IEnumerable<JObject> Colleagues(Call c) => c.Store.Rows("users").Where(u => u["MultiId"].ToString() == c.MultiId && (int)u["Active"] == 1 && (int)u["MultiUserId"] != c.MultiUserId);

        static bool IsBelow(Call c, JObject u, int managerId)
        {
            for (var m = u; m?["ManagerMultiUserId"]?.Type == JTokenType.Integer; m = c.Store.User((int)m["ManagerMultiUserId"]))
                if ((int)m["ManagerMultiUserId"] == managerId)
                    return true;
            return false;
        }

        static JObject Summary(Call c, JObject u) => new JObject
        {
            ["MultiUserId"] = u["MultiUserId"], ["MultiId"] = u["MultiId"], ["Title"] = u["Title"], ["Firstname"] = u["Firstname"], ["Surname"] = u["Surname"],
            ["Position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"], ["PositionId"] = u["PositionId"],
            ["SiteName"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"], ["SiteId"] = u["SiteId"], ["DivisionId"] = u["DivisionId"], ["Active"] = u["Active"],
        };

        /// <summary>Inbox (Inbox=true: messages to the caller not archived) or sent box, newest first, as GetMultiUserMessagesResult.</summary>
        static IEnumerable<JObject> Mailbox(Call c)
        {
            var inbox = !string.Equals(c.Q("Inbox"), "false", StringComparison.OrdinalIgnoreCase);
            var mine = c.Store.Rows("messageAssigns").Where(a => (int)a["MultiUserId"] == c.MultiUserId && !(bool)a["Archived"]).ToDictionary(a => a["MessageId"].ToString());
            return c.Store.Rows("messages").Where(m => inbox ? mine.ContainsKey(m["MessageId"].ToString()) : (int)m["CreateId"] == c.MultiUserId)
                .OrderByDescending(m => (DateTime)m["CreateDate"]).Select(m =>
                {
                    var o = (JObject)m.DeepClone();
                    o["Creator"] = c.Store.FullName(m["CreateId"]);
                    o["HasRead"] = inbox ? mine[m["MessageId"].ToString()]["HasRead"] : 1;
                    o["Recipients"] = string.Join(", ", c.Store.Rows("messageAssigns").Where(a => a["MessageId"].ToString() == m["MessageId"].ToString()).Select(a => c.Store.FullName(a["MultiUserId"])));
                    return o;
                });
        }

        static JToken SetAssign(Call c, string messageId, Action<JObject> change)
        {
            var a = c.Store.Rows("messageAssigns").FirstOrDefault(r => r["MessageId"].ToString() == messageId && (int)r["MultiUserId"] == c.MultiUserId);
            if (a == null)
                return false;
            change(a);
            return true;
        }

        /// <summary>Sends a MessageContent to the listed users and everyone at the listed positions, sites, divisions and roles (and, asked, all the sender's staff).</summary>
        static JToken SendMessage(Call c)
        {
            HashSet<string> Ids(string key) => new(((string)c.Body[key] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            var (users, positions, sites, divisions, roles) = (Ids("ToMultiUserIds"), Ids("ToPositionIds"), Ids("ToSiteIds"), Ids("ToDivisionIds"), Ids("ToRoleIds"));
            var to = Colleagues(c).Where(u => users.Contains(u["MultiUserId"].ToString()) || positions.Contains(u["PositionId"].ToString()) || sites.Contains(u["SiteId"].ToString())
                || divisions.Contains(u["DivisionId"].ToString()) || u["UserGroupIds"].Any(g => roles.Contains(g.ToString()))
                || (int?)c.Body["SendToAllDescendants"] == 1 && IsBelow(c, u, c.MultiUserId)).ToList();
            if (to.Count == 0)
                return new JArray();
            var id = c.Store.NextId("messages", "MessageId");
            c.Store.Table("messages").Add(new JObject
            {
                ["MessageId"] = id, ["MultiId"] = c.User["MultiId"], ["CreateId"] = c.MultiUserId, ["MessageTitle"] = c.Body["Title"], ["HtmlContent"] = c.Body["Body"],
                ["MessageLink"] = null, ["CreateDate"] = DateTime.Now, ["Active"] = 1,
            });
            foreach (var u in to)
                c.Store.Table("messageAssigns").Add(new JObject { ["MessageId"] = id, ["MultiUserId"] = u["MultiUserId"], ["HasRead"] = 0, ["Archived"] = false });
            return new JArray(new JObject { ["MessageId"] = id, ["TotalRecipients"] = to.Count });
        }
    }
}
