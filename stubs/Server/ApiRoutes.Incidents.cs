// Stand-in for the Bravatec API, incidents: the sites a user may report incidents at (Site_View), the
// incidents recorded at a site (Incidents) and their documents, from the seed's sites and incidents.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] IncidentsRest =
        {
            ("GET", "/v1/misc/IncidentSites", false, c => new JArray(c.Store.Rows("sites").Where(s => s["MultiId"].ToString() == c.User["MultiId"].ToString()).Select(s => new JObject
            {
                ["MultiId"] = s["MultiId"],
                ["SiteId"] = s["SiteId"],
                ["SiteName"] = s["Description"],
                ["Name"] = s["Description"],
                ["Description"] = s["Description"],
            }))),
            ("GET", "/v1/misc/Incidents", false, c => new JArray(c.Store.Rows("incidents").Where(i => i["SiteId"].ToString() == c.Q("SiteId")
                && c.Store.Row("sites", "SiteId", i["SiteId"])?["MultiId"].ToString() == c.User["MultiId"].ToString()))),
        };

        /// <summary>Web method GetAzureIncidentDocuments (IncidentId): the active documents of an incident of the user's company.</summary>
        static JToken IncidentDocuments(Call c)
        {
            var incident = c.Store.Row("incidents", "IncidentId", c.Body?["IncidentId"]);
            if (c.User == null || incident == null || c.Store.Row("sites", "SiteId", incident["SiteId"])?["MultiId"].ToString() != c.User["MultiId"].ToString())
                return new JArray();
            return new JArray(c.Store.Rows("documents").Where(d => (string)d["DocumentType"] == "Incident" && d["ItemId"]?.ToString() == incident["IncidentId"].ToString() && (int?)d["Active"] != 0));
        }
    }
}
