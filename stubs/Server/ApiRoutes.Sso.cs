// Stand-in for the Bravatec API, single sign-on: a key issued for the signed-in user to a site the API knows
// (ssoSites in seed.sso.json): the content hub console by brand, the pathway, prepped and reports sites by the
// address the app asks for, the toolkit by its client guid for the user's pathway account (genericLinks key 827).
// The site opened with the key shows whom it signed in (SsoSite.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>A pathway account (Object_Id, table 109) is linked to its multi-user (Link_Id, table 2) under key 827.</summary>
        const int PathwayAccountKey = 827;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] SsoRest =
        {
            ("GET", "/v1/admin/sso/generate", false, c => c.QInt("MultiUserId", 0) == c.MultiUserId ? SiteSsoKey(c, c.Store.Row("ssoSites", "BrandId", c.Q("BrandId"))) : null),
            ("GET", "/v1/account/user/sso", false, c => SiteSsoKey(c, c.Store.Row("ssoSites", "Url", c.Q("url"))) is JValue key ? new JObject { ["Description"] = key } : null),
        };

        static readonly Dictionary<string, Func<Call, JToken>> SsoLegacy = new(StringComparer.OrdinalIgnoreCase)
        {
            // The links that hold every column the call names (the app names the object table, key, link table and link id).
            ["procedure/Get_Generic_Link"] = c => new JArray(c.Store.Rows("genericLinks").Where(l =>
                new[] { "Object_Generic_Configuration_Table_Id", "Generic_Configuration_Key_Id", "Link_Generic_Configuration_Table_Id", "Link_Id" }
                    .All(column => c.Body?[column] == null || c.Body[column].ToString() == l[column]?.ToString()))),
            // Key: the caller's own pathway account; Guid: the site's client guid.
            ["webmethod/SsoSet"] = c => c.User != null && c.Store.Rows("genericLinks").Any(l => (int)l["Generic_Configuration_Key_Id"] == PathwayAccountKey
                    && l["Object_Id"].ToString() == c.Body?["Key"]?.ToString() && (int)l["Link_Id"] == c.MultiUserId)
                && SiteSsoKey(c, c.Store.Row("ssoSites", "Guid", c.Body?["Guid"])) is JValue key ? new JObject { ["Value"] = key } : null,
        };

        /// <summary>A new sign-in key to the site for the caller (null when the API knows no such site).</summary>
        static JValue SiteSsoKey(Call c, JObject site)
        {
            if (site == null)
                return null;
            var key = Store.NewId();
            c.Store.Table("ssoSiteKeys").Add(new JObject { ["Key"] = key, ["SiteId"] = site["SiteId"], ["MultiUserId"] = c.User["MultiUserId"], ["SingleId"] = c.User["SingleId"], ["Created"] = DateTime.UtcNow });
            return new JValue(key);
        }
    }
}
