/*
 * Contract for opening a URL in a native embedded browser.
 */
namespace Bravatec.Xamarin.Shell
{
    public interface INativeBrowserService
    {
        void LaunchNativeEmbeddedBrowser(string url);
    }
}
