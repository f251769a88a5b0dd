using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.NativeBrowserService))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>Opens the url in the device's browser, over the app.</summary>
    public class NativeBrowserService : INativeBrowserService
    {
        public void LaunchNativeEmbeddedBrowser(string url)
        {
            Device.OpenUri(new Uri(url));
        }
    }
}
