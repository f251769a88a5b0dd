// Stand-in for the Bravatec API, the signed-out landing's course finder and registration: the company an
// application's landing offers courses of (a generic link of the application to a multi), the product tiles
// of a company, the search of public products, one public product's tile (GetProductTile), and new users
// made by the registration form (Create_Multiusers), from the seed's products / productTiles / genericLinks
// tables and the calls made since start.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        /// <summary>Generic link of an application (table 79) to the company (table 1) whose courses its landing offers.</summary>
        const int LandingMultiKey = 16001;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] LandingRest =
        {
            ("GET", "/v1/AppLanding/LinkedMultiId", true, c => new JArray(c.Store.Rows("genericLinks").Where(l => (int)l["Generic_Configuration_Key_Id"] == LandingMultiKey
                && (int)l["Object_Generic_Configuration_Table_Id"] == Store.ApplicationsTable && l["Object_Id"].ToString() == c.Q("ApplicationId")))),
            ("GET", "/v1/AppLanding/ProductTiles", true, c => new JArray(c.Store.Rows("productTiles")
                .Where(t => c.Store.Row("products", "ProductId", t["productid"])?["MultiId"]?.ToString() == c.Q("MultiId")))),
            ("GET", "/v1/AppLanding/SearchProducts", true, c => new JArray(PublicProducts(c)
                .Where(p => ((string)p["Title"]).Contains(c.Q("SearchTerm").Trim(), StringComparison.OrdinalIgnoreCase)))),
        };

        static readonly Dictionary<string, Func<Call, JToken>> LandingLegacy = new(StringComparer.OrdinalIgnoreCase)
        {
            ["procedure/GetProductTile"] = c => new JArray(c.Store.Rows("productTiles").Where(t => t["productid"].ToString() == c.Body?["ProductId"]?.ToString()
                && PublicProducts(c).Any(p => p["ProductId"].ToString() == t["productid"].ToString()))),
            ["procedure/Create_Multiusers"] = CreateMultiuser,
        };

        /// <summary>The active products any company offers to the public (Public), which the signed-out landing may show.</summary>
        static IEnumerable<JObject> PublicProducts(Call c) => c.Store.Rows("products").Where(p => (bool?)p["Public"] == true && (bool?)p["Active"] == true);

        /// <summary>A new user of the given company with the sent name, username and password; answers StringResult {Value: the new MultiUserId}. A username already taken fails the call.</summary>
        static JToken CreateMultiuser(Call c)
        {
            var userName = ((string)c.Body?["UserName"])?.Trim();
            if (string.IsNullOrEmpty(userName) || c.Store.Rows("users").Any(u => string.Equals((string)u["UserName"], userName, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("The username is already taken.");
            var user = new JObject
            {
                ["User_Id"] = c.Store.NextId("users", "User_Id"),
                ["MultiUserId"] = c.Store.NextId("users", "MultiUserId"),
                ["MultiId"] = c.Body["MultiId"],
                ["UserName"] = userName,
                ["Password"] = c.Body["Password"],
                ["Firstname"] = c.Body["Firstname"],
                ["Surname"] = c.Body["Surname"],
                ["Active"] = c.Body["Active"],
                ["StartDate"] = c.Body["StartDate"],
                ["CreateId"] = c.Body["CreateId"],
            };
            c.Store.Table("users").Add(user);
            return new JObject { ["Value"] = user["MultiUserId"].ToString() };
        }
    }
}
