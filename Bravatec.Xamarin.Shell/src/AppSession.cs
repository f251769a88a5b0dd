
/*
 * Plain data holder for an app session: application id, device type and identifier, version, flag.
 */
namespace Bravatec.Xamarin.Shell
{
    public class AppSession
    {
        public int ApplicationId { get; set; }

        public string DeviceType { get; set; }

        public string DeviceIdentifier { get; set; }

        public string Version { get; set; }

        public bool App { get; set; }
    }
}
