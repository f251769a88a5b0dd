// Stand-in for the Bravatec API, incidents: the sites a user may report incidents at (Site_View), the
// incidents recorded at a site (Incidents), reported and edited, and their documents, from the seed's sites and incidents.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] IncidentsRest =
        {
            ("GET", "/v1/misc/IncidentSites", false, c => new JArray(c.Store.Rows("sites").Where(s => s["MultiId"].ToString() == c.MultiId).Select(s => new JObject
            {
                ["MultiId"] = s["MultiId"],
                ["SiteId"] = s["SiteId"],
                ["SiteName"] = s["Description"],
                ["Name"] = s["Description"],
                ["Description"] = s["Description"],
            }))),
            ("GET", "/v1/misc/Incidents", false, c => new JArray(c.Store.Rows("incidents").Where(i => i["SiteId"].ToString() == c.Q("SiteId")
                && c.Store.Row("sites", "SiteId", i["SiteId"])?["MultiId"].ToString() == c.MultiId))),
            ("POST", "/v1/misc/Incidents", false, SaveIncident),
        };

        /// <summary>The incident's own columns, which a save leaves as they are: who reported it, when, and where.</summary>
        static readonly string[] IncidentKeys = { "IncidentId", "SiteId", "MultiUserId", "CreateId", "CreateDate", "EnteredBy", "EnteredByPosition" };

        /// <summary>Payload Incidents: a new incident (IncidentId 0) reported by the caller at a site (SiteId) of their company, or the
        /// posted fields of one of that site's incidents. Answers the incident's id, 0 when refused.</summary>
        static JToken SaveIncident(Call c)
        {
            var site = c.Store.Row("sites", "SiteId", c.Q("SiteId"));
            if (!(c.Body is JObject b) || site == null || site["MultiId"].ToString() != c.MultiId)
                return 0;
            var incident = (int?)b["IncidentId"] > 0 ? c.Store.Rows("incidents").FirstOrDefault(i => i["IncidentId"].ToString() == b["IncidentId"].ToString() && i["SiteId"].ToString() == site["SiteId"].ToString()) : null;
            if (incident == null)
            {
                if ((int?)b["IncidentId"] > 0)
                    return 0;
                c.Store.Table("incidents").Add(incident = new JObject
                {
                    ["IncidentId"] = c.Store.NextId("incidents", "IncidentId"), ["SiteId"] = site["SiteId"], ["MultiUserId"] = c.MultiUserId, ["CreateId"] = c.MultiUserId,
                    ["CreateDate"] = DateTime.Now, ["EnteredBy"] = c.Store.FullName(c.MultiUserId),
                    ["EnteredByPosition"] = c.Store.Row("positions", "PositionId", c.User["PositionId"])?["Description"],
                });
            }
            foreach (var field in b.Properties().Where(p => !IncidentKeys.Contains(p.Name)))
                incident[field.Name] = field.Value;
            return incident["IncidentId"];
        }

        /// <summary>Web method GetAzureIncidentDocuments (IncidentId): the active documents of an incident of the user's company, with their addresses.</summary>
        static JToken IncidentDocuments(Call c)
        {
            var incident = c.Store.Row("incidents", "IncidentId", c.Body?["IncidentId"]);
            if (c.User == null || incident == null || c.Store.Row("sites", "SiteId", incident["SiteId"])?["MultiId"].ToString() != c.MultiId)
                return new JArray();
            return new JArray(c.Store.Rows("documents").Where(d => (string)d["DocumentType"] == "Incident" && d["ItemId"]?.ToString() == incident["IncidentId"].ToString() && (int?)d["Active"] != 0)
                .Select(d => { var o = (JObject)d.DeepClone(); o["AzureUrl"] = StorageUrl(c, "documents", d["DocumentId"] + "_" + d["FileName"]); return o; }));
        }
    }
}
