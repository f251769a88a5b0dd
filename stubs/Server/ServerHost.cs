// Stand-in for the Bravatec API and the account sign-in site, which cannot be reached here: one
// ASP.NET Core app on a loopback address, its data held in memory and seeded from seed.json.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Bravatec.Stubs.Server
{
    public static class ServerHost
    {
        /// <summary>Starts the server on url (e.g. http://127.0.0.1:5080) and returns it running (its Store among its services); dispose to stop.</summary>
        public static WebApplication Start(string url, string seedPath = null)
        {
            var store = new Store(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            AccountSite.Map(app, store);
            SsoSite.Map(app, store);
            MeetingSite.Map(app, store);
            ApiRoutes.Map(app, store);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static void Main(string[] args)
        {
            var url = Environment.GetEnvironmentVariable("BRAVATEC_API_URL");
            using var app = Start(string.IsNullOrWhiteSpace(url) ? "http://127.0.0.1:5080" : url);
            Console.WriteLine("Bravatec server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }
    }
}
