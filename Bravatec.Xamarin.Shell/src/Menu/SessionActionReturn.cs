/*
 * Plain data holder pairing an access flag with a URL string.
 */
namespace Bravatec.Xamarin.Shell.Menu
{
    public class SessionActionReturn
    {
        public bool hasAccess { get; set; }
        public string UrlString { get; set; }
    }
}
