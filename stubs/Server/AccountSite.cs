// Stand-in for the account sign-in site (account[dev].portal.example, account[dev].identity.example):
// the sign-in form, the redirect that hands the app its token, sign-out, and the account's security page
// for a token (account[dev].learnhub.example/Security): who is signed in and a password change. The platform
// stand-in sends those hosts here keeping path and query, so the paths are served at the root.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Bravatec.Stubs.Server
{
    public static class AccountSite
    {
        const string Cookie = "BravatecAccount";

        public static void Map(WebApplication app, Store store)
        {
            // A token already given (a remembered device signing in again) goes straight back to the app.
            app.MapGet("/Account/Login", (HttpContext http) =>
            {
                lock (store)
                    if (store.Tokens.TryGetValue(http.Request.Query["Token"].ToString(), out var t))
                        return Back(http, http.Request.Query["Token"], t.Persistent);
                return Form(http, null);
            });

            app.MapPost("/Account/Login", async (HttpContext http) =>
            {
                var form = await http.Request.ReadFormAsync();
                lock (store)
                {
                    var user = store.Rows("users").Concat(store.Rows("singles")).FirstOrDefault(u =>
                        string.Equals((string)u["UserName"], form["Username"], StringComparison.OrdinalIgnoreCase)
                        && (string)u["Password"] == form["Password"] && (int?)u["Active"] != 0);
                    if (user == null)
                        return Form(http, "Invalid username or password.");
                    var token = Store.NewId();
                    var persistent = form["RememberMe"] == "true";
                    store.Tokens[token] = (user, persistent);
                    http.Response.Cookies.Append(Cookie, token);
                    return Back(http, token, persistent);
                }
            });

            // Ends the token of this browser (its cookie, or ?Token=) and the app sessions opened with it,
            // then goes home, which, signed out, sends to /Account/Login?ReturnUrl=%2F as the app expects.
            app.MapGet("/Account/Logoff", (HttpContext http) =>
            {
                var token = http.Request.Cookies[Cookie] ?? http.Request.Query["Token"].ToString();
                lock (store)
                {
                    store.Tokens.Remove(token);
                    foreach (var s in store.Sessions.Where(s => (string)s.Value["Token"] == token).ToList())
                        store.Sessions.Remove(s.Key);
                }
                http.Response.Cookies.Delete(Cookie);
                return Results.Redirect("/");
            });

            app.MapGet("/Security", (HttpContext http) => { lock (store) return Security(http, store, null); });

            app.MapPost("/Security", async (HttpContext http) =>
            {
                var form = await http.Request.ReadFormAsync();
                lock (store)
                {
                    if (!store.Tokens.TryGetValue(http.Request.Query["Token"].ToString(), out var t))
                        return Security(http, store, null);
                    var user = t.User;
                    if ((string)user["Password"] != form["CurrentPassword"])
                        return Security(http, store, "The current password is not correct.");
                    if (string.IsNullOrEmpty(form["NewPassword"]) || form["NewPassword"] != form["ConfirmPassword"])
                        return Security(http, store, "The new password and its confirmation do not match.");
                    user["Password"] = form["NewPassword"].ToString();
                    return Security(http, store, "Your password has been changed.");
                }
            });

            app.MapGet("/", (HttpContext http) =>
            {
                lock (store)
                    if (store.Tokens.TryGetValue(http.Request.Cookies[Cookie] ?? "", out var t))
                        return Page("Account", $"<p>Signed in as {WebUtility.HtmlEncode((string)t.User["UserName"])}.</p><p><a href=\"/Account/Logoff\">Log off</a></p>");
                return Results.Redirect("/Account/Login?ReturnUrl=%2F");
            });
        }

        /// <summary>
        /// Back to ReturnUrl: an app link (e.g. http://{bundleId}-Account/Access) gets "?Token=..." and,
        /// when remembered, "&amp;persistent=true" last, which is how the app reads it; a local path is opened as is.
        /// </summary>
        static IResult Back(HttpContext http, string token, bool persistent)
        {
            var returnUrl = http.Request.Query["ReturnUrl"].ToString();
            if (!returnUrl.Contains("://"))
                return Results.Redirect(returnUrl.StartsWith("/") ? returnUrl : "/");
            var u = new Uri(returnUrl);
            return Results.Redirect(u.GetLeftPart(UriPartial.Path) + (u.Query.Length > 0 ? u.Query + "&" : "?") + "Token=" + token + (persistent ? "&persistent=true" : ""));
        }

        /// <summary>The security page of the token's user, with a message from the last change; a token that is not signed in is told so.</summary>
        static IResult Security(HttpContext http, Store store, string message)
        {
            if (!store.Tokens.TryGetValue(http.Request.Query["Token"].ToString(), out var t))
                return Page("Security", "<p class=\"error\">Your session has expired. Please sign in again.</p>");
            var user = t.User;
            return Page("Security",
                $"<p>Signed in as {WebUtility.HtmlEncode((string)user["UserName"])} ({WebUtility.HtmlEncode(user["Firstname"] + " " + user["Surname"])}).</p>" +
                (message == null ? "" : $"<p class=\"message\">{WebUtility.HtmlEncode(message)}</p>") +
                $"<h2>Change password</h2><form method=\"post\" action=\"/Security{WebUtility.HtmlEncode(http.Request.QueryString.Value)}\">" +
                "<label>Current password <input type=\"password\" name=\"CurrentPassword\"></label><br>" +
                "<label>New password <input type=\"password\" name=\"NewPassword\"></label><br>" +
                "<label>Confirm new password <input type=\"password\" name=\"ConfirmPassword\"></label><br>" +
                "<button type=\"submit\">Change password</button></form>");
        }

        static IResult Form(HttpContext http, string error) => Page("Sign in",
            (error == null ? "" : $"<p class=\"error\">{WebUtility.HtmlEncode(error)}</p>") +
            $"<form method=\"post\" action=\"/Account/Login{WebUtility.HtmlEncode(http.Request.QueryString.Value)}\">" +
            "<label>Username <input type=\"text\" name=\"Username\"></label><br>" +
            "<label>Password <input type=\"password\" name=\"Password\"></label><br>" +
            "<label><input type=\"checkbox\" name=\"RememberMe\" value=\"true\"> Remember me</label><br>" +
            "<button type=\"submit\">Sign in</button></form>");

        static IResult Page(string title, string body) =>
            Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html");
    }
}
