using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Bravatec.Stubs;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The host's part for the tests, once per run: the server stand-in on a free loopback port, the
    /// settings pointed at it and at a fresh device folder, and the platform stand-in initialised.
    /// </summary>
    public static class AppHost
    {
        public static readonly string Url;
        /// <summary>The server stand-in's data, for a test that sets up what an administrator would.</summary>
        public static readonly Bravatec.Stubs.Server.Store Store;

        static AppHost()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("BRAVATEC_API_URL", Url);
            Environment.SetEnvironmentVariable("BRAVATEC_SITE_URL", Url);
            Environment.SetEnvironmentVariable("BRAVATEC_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "bravatec-tests-" + Guid.NewGuid().ToString("N")));
            Store = (Bravatec.Stubs.Server.Store)Bravatec.Stubs.Server.ServerHost.Start(Url).Services.GetService(typeof(Bravatec.Stubs.Server.Store));
            Screen.Invoke(() => Forms.Init(new FormsAppCompatActivity(), null));
        }

        public static void Init() { }

        /// <summary>Puts a real 2 x 2 PNG in the phone's gallery under the name, as its newest picture; returns its bytes.</summary>
        public static byte[] PutInGallery(string name)
        {
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGM4oaEBRAwQCgAhLgRhHuBtwgAAAABJRU5ErkJggg==");
            File.WriteAllBytes(Path.Combine(Bravatec.Stubs.Device.GalleryFolder, name), png);
            return png;
        }

        /// <summary>Starts an app as the launcher does and returns the first screen.</summary>
        public static string Start(Func<Application> app)
        {
            Init();
            Screen.Invoke(() => ((FormsAppCompatActivity)Android.App.Activity.Start(typeof(Bravatec.Xamarin.Shell.Droid.ShellActivity))).LoadApplication(app()));
            return Screen.Render();
        }
    }
}
