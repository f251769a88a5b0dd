// Stand-in for the sites the app opens with a single-sign-on key (the content hub console, the pathway, toolkit,
// prepped and reports sites, the course host, the sign-in portal): *.example hosts, which the platform stand-in sends
// here keeping path and query. A page asked with ?SSO= (or ?sso=) holding a key the API issued to one of these sites
// (ApiRoutes.Sso.cs) or for a course launch (ApiRoutes.Courses.cs), or with a site's ?providerid= and a sign-in
// ?Token=, on whatever path the app opens, shows the site (or the course opened) and whom it signed in. Other
// requests pass on to the routes.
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
                string site = null;
                JObject user = null;
                if (HttpMethods.IsGet(http.Request.Method) && http.Request.Query["SSO"].ToString() is { Length: > 0 } key)
                    lock (store)
                        if (store.Row("ssoSiteKeys", "Key", key) is JObject issued)
                            (site, user) = ((string)store.Row("ssoSites", "SiteId", issued["SiteId"])["Name"], store.UserOf(issued));
                        else if (store.Row("ssoKeys", "Key", key) is JObject launch)
                            (site, user) = ("Course: " + ((int)launch["CustomCourseId"] > 0 ? store.Row("products", "CustomCourseId", launch["CustomCourseId"])
                                : store.Row("products", "ProductId", launch["ProductId"]))?["Title"], store.UserOf(launch));
                if (HttpMethods.IsGet(http.Request.Method) && http.Request.Query["providerid"].ToString() is { Length: > 0 } providerId)
                    lock (store)
                        if (store.Row("ssoSites", "ProviderId", providerId) is JObject provider && store.Tokens.TryGetValue(http.Request.Query["Token"].ToString(), out var signedIn))
                            (site, user) = ((string)provider["Name"], signedIn.User);
                if (user == null)
                {
                    await next(http);
                    return;
                }
                string title = WebUtility.HtmlEncode(site);
                await Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>" +
                    $"<p>Signed in as {WebUtility.HtmlEncode(user["Firstname"] + " " + user["Surname"])} ({WebUtility.HtmlEncode((string)user["UserName"])}).</p></body></html>", "text/html").ExecuteAsync(http);
            });
        }
    }
}
