// Stands in for the phone the plugins run on: its folders, gallery, refused permissions, screen and
// OS. The one place where the device settings (environment variables) are read.
using System;
using System.IO;
using System.Linq;

namespace Bravatec.Stubs
{
    public static class Device
    {
        /// <summary>The app's private storage (BRAVATEC_DEVICE_DIR).</summary>
        public static string DataFolder => Folder(Env("BRAVATEC_DEVICE_DIR") ?? Path.Combine(Path.GetTempPath(), "bravatec-device"));

        /// <summary>Where downloads land unless the caller names a path.</summary>
        public static string DownloadFolder => Folder(Path.Combine(DataFolder, "Download"));

        /// <summary>The photos, videos and files the user can pick (BRAVATEC_GALLERY_DIR).</summary>
        public static string GalleryFolder => Folder(Env("BRAVATEC_GALLERY_DIR") ?? Path.Combine(DataFolder, "Gallery"));

        /// <summary>Permission names the user refuses (BRAVATEC_DENY_PERMISSIONS, comma list, e.g. "Camera,Storage").</summary>
        public static string[] DeniedPermissions => (Env("BRAVATEC_DENY_PERMISSIONS") ?? "").Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();

        /// <summary>Where the account/sign-in hosts (ending in ".example") are sent (BRAVATEC_SITE_URL).</summary>
        public static string SiteUrl => Env("BRAVATEC_SITE_URL") ?? Env("BRAVATEC_API_URL") ?? "http://127.0.0.1:5080";

        /// <summary>The url on this machine for a url whose host ends in ".example" (path and query kept); others unchanged.</summary>
        public static string ToSite(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                return url;
            return SiteUrl.TrimEnd('/') + uri.PathAndQuery + uri.Fragment;
        }

        // The phone: an Android 12 handset with a 411 x 891 dp screen at 2.625 pixels per dp.
        public const string Platform = "Android";
        public static readonly Version OsVersion = new Version(12, 0);
        public const double ScreenWidth = 411, ScreenHeight = 891, Density = 2.625;

        /// <summary>The newest file in the gallery with one of the extensions (any file when none given); null when there is none.</summary>
        internal static string NewestInGallery(params string[] extensions) =>
            new DirectoryInfo(GalleryFolder).EnumerateFiles()
                .Where(f => extensions.Length == 0 || extensions.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault()?.FullName;

        internal static readonly string[] PhotoExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" };
        internal static readonly string[] VideoExtensions = { ".mp4", ".mov", ".m4v", ".3gp", ".webm", ".mkv", ".avi" };

        static string Env(string name) => string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? null : Environment.GetEnvironmentVariable(name);

        static string Folder(string path) { Directory.CreateDirectory(path); return path; }
    }
}
