// Stand-in for the meeting service whose rooms are the video calls' addresses (External_Url, on a *.example host, which the
// platform stand-in sends here keeping path and query): a page asked on the path of a call's address is that call's room,
// naming the call and the displayName it was given. Other requests pass on to the routes.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static class MeetingSite
    {
        public static void Map(WebApplication app, Store store)
        {
            app.Use(async (http, next) =>
            {
                JObject call = null;
                if (HttpMethods.IsGet(http.Request.Method))
                    lock (store)
                        call = store.Rows("videoCalls").FirstOrDefault(v => new Uri((string)v["External_Url"]).AbsolutePath == http.Request.Path.Value);
                if (call == null)
                {
                    await next(http);
                    return;
                }
                string title = WebUtility.HtmlEncode((string)call["Title"]), name = http.Request.Query["displayName"];
                await Results.Content($"<!DOCTYPE html><html><head><title>{title}</title></head><body><h1>{title}</h1>" +
                    (string.IsNullOrEmpty(name) ? "" : $"<p>Joined as {WebUtility.HtmlEncode(name)}.</p>") + "</body></html>", "text/html").ExecuteAsync(http);
            });
        }
    }
}
