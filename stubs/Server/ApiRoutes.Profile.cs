// Stand-in for the Bravatec API, user profile: a user's profile data (Profile: the user, position, sites,
// bio), the generic configuration values the profile saves (the bio is key 221 of table 2), the user's badges, and the
// company's pathways with the user's progress through a pathway's stages.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        const int ProfileTable = 2, BioKey = 221;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] ProfileRest =
        {
            ("GET", "/v1/profile/ProfileData", false, ProfileData),
            ("PUT", "/v1/misc/GenericConfig", false, SetGenericConfig),
            ("GET", "/v1/profile/AuditTrail", false, c => new JArray(c.Store.Rows("auditTrail").Where(a => (int)a["MultiUserId"] == c.MultiUserId).OrderBy(a => (DateTime)a["ChangeDate"]))),
            ("GET", "/v1/profile/BadgeData", false, c => new JArray(c.Store.Rows("badges").Where(b => b["MultiUserId"].ToString() == c.Q("MultiUserId"))
                .Select(b => { var o = (JObject)b.DeepClone(); o["IconURL"] = b["Icon"] == null ? null : StorageUrl(c, "badges", (string)b["Icon"]); return o; }))),
            ("GET", "/v1/pathway/pathways", false, c => new JObject
            {
                ["pathways"] = new JArray(c.Store.Rows("pathways").Where(p => p["MultiId"].ToString() == c.Q("MultiId") && c.Q("MultiId") == c.MultiId)),
            }),
            ("GET", "/v1/campus/widget/user/status/pathway/{id}", false, PathwayStatus),
        };

        /// <summary>The caller's progress (Status) through a pathway of their company: each stage's percentage, in order, and their average.</summary>
        static JToken PathwayStatus(Call c)
        {
            var pathway = c.Store.Row("pathways", "id", c.Route("id"));
            if (pathway == null || pathway["MultiId"].ToString() != c.MultiId)
                return null;
            var stages = c.Store.Rows("pathwayProgress").Where(p => p["PathwayId"].ToString() == pathway["id"].ToString() && (int)p["MultiUserId"] == c.MultiUserId).ToList();
            return new JObject
            {
                ["ref"] = pathway["description"],
                ["percentage"] = stages.Select(p => (decimal)p["Percentage"]).DefaultIfEmpty(0).Average(),
                ["breakdown"] = new JArray(stages.Select(p => new JObject { ["ref"] = p["Stage"], ["percentage"] = p["Percentage"], ["breakdown"] = new JArray() })),
            };
        }

        /// <summary>A colleague's profile (Profile): the user without password, position, the company's sites and the bio.</summary>
        static JToken ProfileData(Call c)
        {
            var user = c.Store.User(c.QInt("MultiUserId", c.MultiUserId));
            if (user == null || user["MultiId"].ToString() != c.MultiId)
                return null;
            var mu = (JObject)user.DeepClone();
            mu.Remove("Password");
            var position = c.Store.Row("positions", "PositionId", user["PositionId"]);
            return new JObject
            {
                ["mu_Profile"] = mu,
                ["p_Position"] = position == null || c.Q("Position") != "true" ? null : new JObject { ["multiId"] = position["MultiId"], ["positionid"] = position["PositionId"], ["description"] = position["Description"], ["activeCompanyPosition"] = true },
                ["l_Sites"] = new JArray(c.Store.Rows("sites").Where(s => s["MultiId"].ToString() == user["MultiId"].ToString())
                    .Select(s => new JObject { ["MultiId"] = s["MultiId"], ["SiteId"] = s["SiteId"], ["SiteName"] = s["Description"], ["Name"] = s["Description"] })),
                ["Bio"] = c.Store.GenericConfiguration(ProfileTable, user["MultiUserId"], BioKey).FirstOrDefault(),
                ["ProfilePictureId"] = 0,
                ["ProfilePicValue"] = user["ProfileUrl"],
            };
        }

        /// <summary>Sets a generic configuration value (parentId, keyId, tableId, value, createId): a new row, or with updateExisting=true
        /// the existing one; answers the row's id. Only one's own profile may be changed.</summary>
        static JToken SetGenericConfig(Call c)
        {
            if (c.QInt("tableId", 0) == ProfileTable && c.QInt("parentId", 0) != c.MultiUserId)
                return 0;
            var row = c.Q("updateExisting") == "true" ? c.Store.GenericConfiguration(c.QInt("tableId", 0), c.Q("parentId"), c.QInt("keyId", 0)).FirstOrDefault() : null;
            if (row == null)
                c.Store.Table("genericConfiguration").Add(row = new JObject
                {
                    ["Id"] = c.Store.NextId("genericConfiguration", "Id"), ["Generic_Configuration_Table_Id"] = c.QInt("tableId", 0),
                    ["Parent_Id"] = c.QInt("parentId", 0), ["Generic_Configuration_Key_Id"] = c.QInt("keyId", 0),
                });
            row["Value"] = c.Q("value");
            row["Create_Id"] = c.QInt("createId", c.MultiUserId);
            row["Create_Date"] = DateTime.Now;
            return row["Id"];
        }
    }
}
