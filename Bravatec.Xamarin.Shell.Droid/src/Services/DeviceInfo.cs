using System.Reflection;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.AndroidDeviceInfo))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// The installed app's package name and version. No manifest is kept here, so the package is
    /// named after the running app's assembly and has that assembly's version.
    /// </summary>
    public class AndroidDeviceInfo : IDeviceInfo
    {
        static AssemblyName App => Application.Current.GetType().Assembly.GetName();

        public string GetBundleIdentifier() => App.Name.ToLowerInvariant();

        public string GetCurrentVersion() => App.Version.ToString(3);
    }
}
