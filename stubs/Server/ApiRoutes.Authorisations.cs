// Stand-in for the Bravatec API, checklists / authorisations v2: a user's groups, items and assignments
// (AuthorisationAssignV2), self sign-off, not applicable, comments, and the manager's sign-off of staff.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] AuthRest =
        {
            ("GET", "/v1/authorisations/GroupsAuthsAndAssigns", false, c => AuthGroupsAndAssigns(c, c.MultiUserId)),
            ("GET", "/v1/authorisations/Evidence", false, c => new JObject { ["l_EvidenceConfig"] = new JArray(), ["l_ResourceConfig"] = new JArray(), ["l_ViewedResourceIds"] = new JArray(),
                ["l_EvidenceUploaded"] = AuthEvidence(c, c.QInt("MultiUserId", c.MultiUserId)) }),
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
        };

        /// <summary>Whether the user reports to the caller, directly or further down.</summary>
        static bool IsStaffOf(Call c, int multiUserId)
        {
            for (var u = c.Store.User(multiUserId); u?["ManagerMultiUserId"]?.Type == JTokenType.Integer; u = c.Store.User((int)u["ManagerMultiUserId"]))
                if ((int)u["ManagerMultiUserId"] == c.MultiUserId)
                    return true;
            return false;
        }

        /// <summary>A user's groups, items and assignments (GroupsAuthsAndAssigns), joined as AuthorisationAssignV2.</summary>
        static JObject AuthGroupsAndAssigns(Call c, int multiUserId)
        {
            var assigns = c.Store.Rows("authAssigns").Where(a => (int)a["MultiUserId"] == multiUserId).Select(a => AuthAssign(c, a)).ToList();
            var groupIds = assigns.Select(a => a["AuthorisationGroupId"].ToString()).ToHashSet();
            return new JObject
            {
                ["l_Auths"] = new JArray(assigns.Select(a => new JObject { ["AuthorisationId"] = a["AuthorisationId"] })),
                ["l_AuthGroups"] = new JArray(c.Store.Rows("authGroups").Where(g => groupIds.Contains(g["AuthorisationGroupId"].ToString()))),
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

        /// <summary>Evidence uploaded for a user's assignments: generic links whose object is an assignment (table 76).</summary>
        static JArray AuthEvidence(Call c, int multiUserId) => new JArray(c.Store.Rows("genericLinks").Where(l => (int?)l["Object_Generic_Configuration_Table_Id"] == 76
            && (int?)c.Store.Row("authAssigns", "AuthorisationAssignId", l["Object_Id"])?["MultiUserId"] == multiUserId));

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
