// Stands in for Xamarin.Essentials (its platform calls throw on net10.0): the members the app calls,
// answered by the device stand-in (Bravatec.Stubs.Device) and Xamarin.Forms.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) { global::Xamarin.Forms.Device.OpenUri(uri); return Task.CompletedTask; }

        /// <summary>
        /// Always true, while Xamarin.Essentials returns false when no app can open the uri.
        /// </summary>
        public static Task<bool> TryOpenAsync(Uri uri) { global::Xamarin.Forms.Device.OpenUri(uri); return Task.FromResult(true); }
    }

    public enum AppTheme { Unspecified, Light, Dark }

    public static class AppInfo
    {
        public static AppTheme RequestedTheme => (AppTheme)(int)(global::Xamarin.Forms.Application.Current?.RequestedTheme ?? global::Xamarin.Forms.OSAppTheme.Unspecified);
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");
        public static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && Equals(p);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? "";
        public static bool operator ==(DevicePlatform a, DevicePlatform b) => a.Equals(b);
        public static bool operator !=(DevicePlatform a, DevicePlatform b) => !a.Equals(b);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Create(Bravatec.Stubs.Device.Platform);
        public static Version Version => Bravatec.Stubs.Device.OsVersion;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        /// <summary>Pixels.</summary>
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// The screen is fixed: 411 × 2.625 = 1078.875 by 891 × 2.625 = 2338.875 pixels, where the
        /// real value comes from the device's display.
        /// </summary>
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(Bravatec.Stubs.Device.ScreenWidth * Bravatec.Stubs.Device.Density, Bravatec.Stubs.Device.ScreenHeight * Bravatec.Stubs.Device.Density, Bravatec.Stubs.Device.Density);
    }

    public enum PermissionStatus { Unknown, Denied, Granted }

    public class PickOptions { }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
        public string FullPath { get; }
        public string FileName { get; }
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>Picks the newest file in the gallery folder; an empty gallery is a cancelled pick (null).</summary>
    public static class FilePicker
    {
        /// <summary>
        /// The options, such as file types, are ignored and no picker is shown, unlike
        /// Xamarin.Essentials, where the user chooses the file.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var path = Bravatec.Stubs.Device.NewestInGallery();
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }
}
