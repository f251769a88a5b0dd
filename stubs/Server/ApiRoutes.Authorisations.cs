// Stand-in for the Bravatec API, checklists / authorisations v2: a user's groups, items and assignments
// (AuthorisationAssignV2), evidence settings, self sign-off, not applicable, comments, and the manager's
// side: the staff below them (descendants, with what awaits their sign-off), a staff member's open
// assignments (Assignment) and the manager's sign-off of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] AuthRest =
        {
            ("GET", "/v1/authorisations/GroupsAuthsAndAssigns", false, c => AuthGroupsAndAssigns(c, c.MultiUserId)),
            ("GET", "/v1/authorisations/Evidence", false, c => new JObject { ["l_EvidenceConfig"] = new JArray(AuthEvidenceConfig(c, c.QInt("MultiUserId", c.MultiUserId), c.Q("CallAllConfig").ToLower() != "false")),
                ["l_ResourceConfig"] = new JArray(), ["l_ViewedResourceIds"] = new JArray(), ["l_EvidenceUploaded"] = AuthEvidence(c, c.QInt("MultiUserId", c.MultiUserId)) }),
            ("GET", "/v1/authorisations/AuthCommentList", false, c => new JArray(c.Store.Rows("authComments")
                .Where(m => (int?)c.Store.Row("authAssigns", "AuthorisationAssignId", m["authorisationassignid"])?["MultiUserId"] == c.QInt("MultiUserid", c.MultiUserId)).Select(AuthComment(c)))),
            ("GET", "/v1/authorisations/ChangeGroupDescriptions", false, c => CompanyRows(c, "authGroupDescriptions")),
            ("GET", "/v1/authorisations/ExcludeGroups", false, c => CompanyRows(c, "authExcludedGroups")),
            ("GET", "/v1/authorisations/ManagerOnlyAuths", false, c => CompanyRows(c, "authManagerOnly")),
            ("GET", "/v1/authorisations/AuthorisationToolCount", false, c => new JArray(new JObject { ["Number_of_outstanding_authorisation_assigns"] =
                c.Store.Rows("authAssigns").Count(a => IsStaffOf(c, (int)a["MultiUserId"]) && a["AuthorisedDate"]?.Type != JTokenType.Date && a["SelfAuthDate"]?.Type == JTokenType.Date) })),
            ("POST", "/v1/authorisations/SelfAuth", false, c => SetAuthAssign(c, true, a => a["SelfAuthDate"] = DateTime.Now)),
            ("POST", "/v1/authorisations/CancelSelfAuth", false, c => SetAuthAssign(c, true, a => a["SelfAuthDate"] = null)),
            ("PUT,POST", "/v1/authorisations/MarkAsNA", false, c => SetAuthAssign(c, true, a => a["NADate"] = DateTime.Now)),
            ("PUT,POST", "/v1/authorisations/UnMarkAsNA", false, c => SetAuthAssign(c, true, a => a["NADate"] = null)),
            ("GET,POST,PATCH", "/v1/authorisations/ManagerSignOff", false, c => SetAuthAssign(c, false, a => { a["AuthorisedDate"] = DateTime.Now; a["AuthorisedById"] = c.MultiUserId; })),
            ("GET,POST,PATCH", "/v1/authorisations/CancelManagerSignOff", false, c => SetAuthAssign(c, false, a => { a["AuthorisedDate"] = null; a["AuthorisedById"] = null; })),
            ("POST", "/v1/authorisations/MultipleSignOffs", false, c => c.Body.Values<int>().Select(id => c.Store.Row("authAssigns", "AuthorisationAssignId", id)).Where(a => a != null && IsStaffOf(c, (int)a["MultiUserId"])).ToList()
                .All(a => { a["AuthorisedDate"] = c.Q("Unauthorise").ToLower() == "true" ? null : DateTime.Now; a["AuthorisedById"] = c.Q("Unauthorise").ToLower() == "true" ? null : c.MultiUserId; return true; })),
            ("POST", "/v1/authorisations/CreateAuthAssignComment", false, AddAuthComment),
            ("POST,PUT,PATCH", "/v1/authorisations/UpdateAuthAssignComment", false, EditAuthComment),
            ("POST", "/v1/authorisations/StaffGroupsAuthsAndAssigns", false, c => IsStaffOf(c, c.QInt("StaffMuid", 0)) ? new JObject
            {
                ["l_StaffAssigns"] = AuthGroupsAndAssigns(c, c.QInt("StaffMuid", 0))["l_AuthAssigns"],
                ["l_EvidenceUploaded"] = AuthEvidence(c, c.QInt("StaffMuid", 0)),
            } : null),
            ("GET", "/v2/authorisations/assigns/descendants", false, AuthDescendantsOutstanding),
            ("GET", "/v1/authorisations/descendants", false, c => ResultsetOf(Descendants(c).Select(u => TypedItem(new JObject
            {
                ["id"] = u["MultiUserId"], ["multiuserId"] = u["MultiUserId"], ["multiId"] = u["MultiId"], ["firstname"] = u["Firstname"], ["surname"] = u["Surname"],
                ["siteId"] = u["SiteId"], ["sitename"] = c.Store.Row("sites", "SiteId", u["SiteId"])?["Description"],
                ["psoitionId"] = u["PositionId"], ["position"] = c.Store.Row("positions", "PositionId", u["PositionId"])?["Description"], ["email"] = u["Email"],
            }, "Bravatec.Core.Models.Api.Authorisation.Descendant, Bravatec.Core")))),
            ("POST", "/v2/site/users", false, c => ResultsetOf(c.Body?.Values<int>().Distinct().Select(id => c.Store.Row("sites", "SiteId", id)).Where(s => s != null && s["MultiId"].ToString() == c.MultiId)
                .Select(s => TypedItem(new JObject { ["MultiId"] = s["MultiId"], ["SiteId"] = s["SiteId"], ["SiteName"] = s["Description"], ["Name"] = s["Description"] }, "Bravatec.Xamarin.Forms.Site_View, Bravatec.Xamarin.Forms"))
                ?? Enumerable.Empty<JObject>())),
            ("POST", "/v2/authorisations/assigns/site/{siteId}/hierarchy-counts/multiusers", false, c => ResultsetOf(c.Body?.Children<JObject>().Select(h => (int?)h["MultiUserId"] ?? 0)
                .Where(m => IsStaffOf(c, m)).Select(m => TypedItem(new JObject { ["Id"] = m, ["Number_of_outstanding_authorisation_assigns"] = c.Store.Rows("authAssigns").Count(a => (int)a["MultiUserId"] == m && AwaitsManager(a)) },
                    "Bravatec.Xamarin.Forms.AuthorisationAssignToolCount, Bravatec.Xamarin.Forms")) ?? Enumerable.Empty<JObject>())),
            ("GET", "/v2/authorisations/assigns/{muid:int}", false, StaffOpenAssignments),
        };

        const int AssignmentsPageSize = 10;

        /// <summary>Self signed off and waiting for the manager's sign-off.</summary>
        static bool AwaitsManager(JObject a) => a["AuthorisedDate"]?.Type != JTokenType.Date && a["SelfAuthDate"]?.Type == JTokenType.Date && a["NADate"]?.Type != JTokenType.Date;

        /// <summary>The users below the caller, at any depth.</summary>
        static IEnumerable<JObject> Descendants(Call c) => c.Store.Rows("users").Where(u => (int?)u["Active"] != 0 && IsStaffOf(c, (int)u["MultiUserId"]));

        /// <summary>
        /// The caller's staff that have checklists (Authorisation.User), each with how many of their items await the caller's
        /// sign-off, and (searchTerm) whose name holds the term; the summary counts all that await it.
        /// </summary>
        static JToken AuthDescendantsOutstanding(Call c)
        {
            var term = c.Q("searchTerm").Trim();
            var staff = Descendants(c).Where(u => c.Store.Rows("authAssigns").Any(a => (int)a["MultiUserId"] == (int)u["MultiUserId"])
                && c.Store.FullName(u["MultiUserId"]).Contains(term, StringComparison.OrdinalIgnoreCase)).ToList();
            var rs = ResultsetOf(staff.Select(u => TypedItem(new JObject
            {
                ["id"] = u["MultiUserId"],
                ["firstname"] = u["Firstname"],
                ["surname"] = u["Surname"],
                ["site"] = c.Store.Row("sites", "SiteId", u["SiteId"]) is JObject s ? new JObject { ["id"] = s["SiteId"], ["name"] = s["Description"] } : null,
                ["position"] = c.Store.Row("positions", "PositionId", u["PositionId"]) is JObject p ? new JObject { ["id"] = p["PositionId"], ["description"] = p["Description"] } : null,
                ["active"] = true,
                ["outstandingauthorisations"] = c.Store.Rows("authAssigns").Count(a => (int)a["MultiUserId"] == (int)u["MultiUserId"] && AwaitsManager(a)),
            }, "Bravatec.Core.Models.Api.Authorisation.User, Bravatec.Core")));
            rs["Summary"]["UnAcknowledged_Count"] = rs["Items"].Sum(i => (int)i["outstandingauthorisations"]);
            return rs;
        }

        /// <summary>A staff member's assignments not yet signed off by a manager (Assignment), a page at a time, for their managers up the line.</summary>
        static JToken StaffOpenAssignments(Call c)
        {
            int muid = int.Parse(c.Route("muid"));
            if (!IsStaffOf(c, muid))
                return null;
            var open = c.Store.Rows("authAssigns").Where(a => (int)a["MultiUserId"] == muid && a["AuthorisedDate"]?.Type != JTokenType.Date).Select(a => AuthAssign(c, a))
                .OrderBy(a => (int?)a["GroupDisplayOrder"]).ThenBy(a => (int?)a["AuthDisplayOrder"]).ToList();
            var page = open.Skip((c.QInt("Page", 1) - 1) * AssignmentsPageSize).Take(AssignmentsPageSize).Select(a =>
            {
                var item = c.Store.Row("authorisations", "AuthorisationId", a["AuthorisationId"]);
                var evidence = AuthEvidenceConfig(c, muid, false).Where(g => g["Parent_Id"].ToString() == a["AuthorisationId"].ToString()).Select(g => (string)g["Value"]).ToList();
                return TypedItem(new JObject
                {
                    ["id"] = a["AuthorisationAssignId"],
                    ["employeeid"] = muid,
                    ["authorisationid"] = a["AuthorisationId"],
                    ["authorisationname"] = a["Description"],
                    ["authorisationgroupId"] = a["AuthorisationGroupId"],
                    ["authorisationgroupname"] = a["AuthorisationGroup"],
                    ["employeename"] = c.Store.FullName(muid),
                    ["managerid"] = a["ManagerMultiUserId"],
                    ["selfauthdate"] = a["SelfAuthDate"],
                    ["na"] = a["NA"],
                    ["nadate"] = a["NADate"],
                    ["status"] = a["NA"].Value<int>() == 1 ? "Not Applicable" : a["SelfAuthDate"]?.Type == JTokenType.Date ? "Awaiting Manager"
                        : c.Store.Rows("authComments").Any(m => m["authorisationassignid"].ToString() == a["AuthorisationAssignId"].ToString())
                        || AuthEvidence(c, muid).Any(l => l["Object_Id"].ToString() == a["AuthorisationAssignId"].ToString() && (int?)l["Create_Id"] == muid) ? "Started" : "Not Started",
                    ["allowComments"] = (int?)item["Allowcomments"] switch { 1 => "managercomments", 2 => "usercomments", 3 => "bothcomments", _ => "nocomments" },
                    ["employeeEvidenceRequired"] = evidence.Any(v => v == "1" || v == "3"),
                    ["managerEvidenceRequired"] = evidence.Any(v => v == "2" || v == "3"),
                    ["assignComment"] = new JArray(c.Store.Rows("authComments").Where(m => m["authorisationassignid"].ToString() == a["AuthorisationAssignId"].ToString()).Select(m => new JObject
                    {
                        ["id"] = m["id"], ["assignId"] = m["authorisationassignid"], ["createId"] = m["create_id"], ["createDate"] = m["create_date"], ["comment"] = m["comment"], ["archived"] = m["archived"],
                        ["firstname"] = c.Store.User((int)m["create_id"])?["Firstname"], ["surname"] = c.Store.User((int)m["create_id"])?["Surname"],
                    })),
                    ["uploaded"] = new JArray(AuthEvidence(c, muid).Children<JObject>().Where(l => l["Object_Id"].ToString() == a["AuthorisationAssignId"].ToString()).Select(l => new JObject
                    {
                        ["id"] = l["Link_Id"], ["description"] = l["Link_Description"], ["filename"] = l["Link_Id"] + "_" + l["Link_Description"], ["createid"] = l["Create_Id"],
                    })),
                    ["chain"] = new JArray(new JObject { ["id"] = a["AuthorisationGroupId"], ["name"] = a["AuthorisationGroup"], ["level"] = 1 }),
                    ["active"] = true,
                }, "Bravatec.Core.Models.Api.Authorisation.Assignment, Bravatec.Core");
            });
            var rs = ResultsetOf(page);
            rs["Summary"]["Total_Count"] = open.Count;
            return rs;
        }

        /// <summary>
        /// Evidence settings (configuration 10; Value 1 the employee, 2 the manager, 3 both must upload) of the items
        /// the user is assigned, or (all) of every item of the company.
        /// </summary>
        static IEnumerable<JObject> AuthEvidenceConfig(Call c, int multiUserId, bool all) => c.Store.Rows("authEvidenceConfig").Where(g =>
            c.Store.Row("authorisations", "AuthorisationId", g["Parent_Id"]) is JObject item
            && c.Store.Row("authGroups", "AuthorisationGroupId", item["AuthorisationGroupId"])?["MultiId"]?.ToString() == c.MultiId
            && (all || c.Store.Rows("authAssigns").Any(a => (int)a["MultiUserId"] == multiUserId && a["AuthorisationId"].ToString() == g["Parent_Id"].ToString())));

        /// <summary>Whether the user reports to the caller, directly or further down.</summary>
        static bool IsStaffOf(Call c, int multiUserId)
        {
            for (var u = c.Store.User(multiUserId); u?["ManagerMultiUserId"]?.Type == JTokenType.Integer; u = c.Store.User((int)u["ManagerMultiUserId"]))
                if ((int)u["ManagerMultiUserId"] == c.MultiUserId)
                    return true;
            return false;
        }

        /// <summary>
        /// A user's items and assignments (GroupsAuthsAndAssigns), joined as AuthorisationAssignV2, with all the groups of the
        /// company (the app hides folders that hold none of the user's items; a manager's staff lists read them too).
        /// </summary>
        static JObject AuthGroupsAndAssigns(Call c, int multiUserId)
        {
            var assigns = c.Store.Rows("authAssigns").Where(a => (int)a["MultiUserId"] == multiUserId).Select(a => AuthAssign(c, a)).ToList();
            return new JObject
            {
                ["l_Auths"] = new JArray(assigns.Select(a => new JObject { ["AuthorisationId"] = a["AuthorisationId"] })),
                ["l_AuthGroups"] = CompanyRows(c, "authGroups"),
                ["l_AuthAssigns"] = new JArray(assigns),
            };
        }

        static JObject AuthAssign(Call c, JObject a)
        {
            var item = c.Store.Row("authorisations", "AuthorisationId", a["AuthorisationId"]);
            var group = c.Store.Row("authGroups", "AuthorisationGroupId", item["AuthorisationGroupId"]);
            var user = c.Store.User((int)a["MultiUserId"]);
            var authoriser = a["AuthorisedById"]?.Type == JTokenType.Integer ? c.Store.User((int)a["AuthorisedById"]) : null;
            var o = (JObject)a.DeepClone();
            o["Id"] = a["AuthorisationAssignId"];
            o["AuthorisationGroupId"] = o["AuthorisationGroupID"] = item["AuthorisationGroupId"];
            o["AuthorisationGroup"] = group["Description"];
            o["GroupDisplayOrder"] = group["DisplayOrder"];
            o["AuthorisationDescription"] = o["Description"] = item["Description"];
            o["AuthDisplayOrder"] = o["AuthorisationDisplayOrder"] = item["DisplayOrder"];
            o["Allowcomments"] = o["AllowComments"] = item["Allowcomments"];
            o["Manager_Only"] = item["Manager_Only"];
            o["NA"] = a["NADate"]?.Type == JTokenType.Date ? 1 : 0;
            o["ShowNAOption"] = item["ShowNAOption"] ?? 0;
            o["MultiId"] = user["MultiId"];
            o["SiteId"] = user["SiteId"];
            o["Title"] = user["Title"];
            o["Firstname"] = user["Firstname"];
            o["Surname"] = user["Surname"];
            o["ManagerMultiUserId"] = user["ManagerMultiUserId"];
            o["AuthoriserFirstname"] = authoriser?["Firstname"];
            o["AuthoriserSurname"] = authoriser?["Surname"];
            o["Authoriser_Full_Name"] = authoriser == null ? null : c.Store.FullName(a["AuthorisedById"]);
            o["Assignee"] = new JObject { ["MultiUserId"] = user["MultiUserId"], ["MultiId"] = user["MultiId"], ["Firstname"] = user["Firstname"], ["Surname"] = user["Surname"],
                ["PositionId"] = user["PositionId"], ["Position"] = c.Store.Row("positions", "PositionId", user["PositionId"])?["Description"], ["SiteId"] = user["SiteId"],
                ["SiteName"] = c.Store.Row("sites", "SiteId", user["SiteId"])?["Description"] };
            return o;
        }

        /// <summary>Evidence uploaded for a user's assignments: generic links whose object is an assignment (table 76), but for a document (table 74) no longer live.</summary>
        static JArray AuthEvidence(Call c, int multiUserId) => new JArray(c.Store.Rows("genericLinks").Where(l => (int?)l["Object_Generic_Configuration_Table_Id"] == 76
            && (int?)c.Store.Row("authAssigns", "AuthorisationAssignId", l["Object_Id"])?["MultiUserId"] == multiUserId
            && ((int?)l["Link_Generic_Configuration_Table_Id"] != 74 || (int?)c.Store.Row("documents", "DocumentId", l["Link_Id"])?["Active"] == 1)).Select(l => new JObject(l) { ["Authorisation_Assign_Id"] = l["Object_Id"] }));

        /// <summary>Changes the assignment named by AuthorisationAssignId: its own user (self) or the user's manager (not self) only.</summary>
        static JToken SetAuthAssign(Call c, bool self, Action<JObject> change)
        {
            var a = c.Store.Row("authAssigns", "AuthorisationAssignId", c.Q("AuthorisationAssignId"));
            if (a == null || (self ? (int)a["MultiUserId"] != c.MultiUserId : !IsStaffOf(c, (int)a["MultiUserId"])))
                return false;
            change(a);
            return true;
        }

        static Func<JObject, JObject> AuthComment(Call c) => m =>
        {
            var o = (JObject)m.DeepClone();
            o["firstname"] = c.Store.User((int)m["create_id"])?["Firstname"];
            o["surname"] = c.Store.User((int)m["create_id"])?["Surname"];
            return o;
        };

        static JToken AddAuthComment(Call c)
        {
            var a = c.Store.Row("authAssigns", "AuthorisationAssignId", c.Q("AssignId"));
            if (a == null || ((int)a["MultiUserId"] != c.MultiUserId && !IsStaffOf(c, (int)a["MultiUserId"])))
                return null;
            var id = c.Store.NextId("authComments", "id");
            c.Store.Table("authComments").Add(new JObject { ["id"] = id, ["authorisationassignid"] = a["AuthorisationAssignId"], ["create_id"] = c.MultiUserId,
                ["comment"] = c.Q("Comment"), ["create_date"] = DateTime.Now, ["archived"] = c.Q("Archived") == "1" });
            return new JObject { ["Id"] = id };
        }

        /// <summary>Amends (Archived=0) or deletes (Archived=1) one's own comment; answers its id.</summary>
        static JToken EditAuthComment(Call c)
        {
            var m = c.Store.Row("authComments", "id", c.Q("Id"));
            if (m == null || (int)m["create_id"] != c.MultiUserId)
                return null;
            m["comment"] = c.Q("Comment");
            m["archived"] = c.Q("Archived") == "1";
            return new JObject { ["Id"] = m["id"] };
        }
    }
}
