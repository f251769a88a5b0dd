// Stand-in for Android.OS.Environment, Android.OS.Build and Java.IO.File (Mono.Android): the device's external storage is
// its data folder (Bravatec.Stubs.Device.DataFolder), so its Download folder is the device's download folder; the device
// runs Android 12 (API level 31), as Bravatec.Stubs.Device.OsVersion says.
namespace Android.OS
{
    public static class Environment
    {
        public static string DirectoryDownloads => System.IO.Path.GetFileName(Bravatec.Stubs.Device.DownloadFolder);

        /// <summary>The folder that holds the Download folder (there from the start, as on a phone).</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.GetDirectoryName(Bravatec.Stubs.Device.DownloadFolder));
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
        Q = 29,
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
