// Stand-in for the sites the app opens with a single-sign-on key (the content hub console, the pathway, toolkit,
// prepped and reports sites): *.example hosts, which the platform stand-in sends here keeping path and query. A page
// asked with ?SSO= (or ?sso=) holding a key the API issued to one of these sites (ApiRoutes.Sso.cs), on whatever path
// the app opens, shows the site and whom the key signed in. Other requests pass on to the routes.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static class SsoSite
    {
        public static void Map(WebApplication app, Store store)
        {
            app.Use(async (http, next) =>
            {
                JObject site = null, user = null;
                if (HttpMethods.IsGet(http.Request.Method) && http.Request.Query["SSO"].ToString() is { Length: > 0 } key)
                    lock (store)
                        if (store.Row("ssoSiteKeys", "Key", key) is JObject issued)
                            (site, user) = (store.Row("ssoSites", "SiteId", issued["SiteId"]), store.User((int)issued["MultiUserId"]));
                if (user == null)
                {
                    await next(http);
                    return;
                }
                string title = WebUtility.HtmlEncode((string)site["Name"]);
                await Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>" +
                    $"<p>Signed in as {WebUtility.HtmlEncode(user["Firstname"] + " " + user["Surname"])} ({WebUtility.HtmlEncode((string)user["UserName"])}).</p></body></html>", "text/html").ExecuteAsync(http);
            });
        }
    }
}
