/*
 * Gives Xamarin.Forms access to the phone's file storage, downloads, gallery and launcher badge
 * count, and registers itself through the assembly's Dependency attribute. Every download goes
 * through one shared HttpClient. IntentDocument names the file from the URL path, writes it to the
 * download folder, and passes the outcome to the caller's handler. It opens the file only when the
 * download succeeded. SaveImageSourceToDevice reads the bytes of a URI, file or stream image and
 * writes them to the gallery under a name built from a timestamp. The badge count is kept as a
 * string in a private "badge" preferences file.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Android.OS;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.AppLanding.Models.Experience;
using PCLStorage;
using Xamarin.Forms;
using Path = System.IO.Path;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.AndroidDevice))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// The phone's files, gallery, document viewer and launcher badge. Documents are downloaded to the
    /// Download folder and opened with the viewer (an ACTION_VIEW of the file, as Device.OpenUri does).
    /// </summary>
    public class AndroidDevice : IDevice, DownloadPDFFile
    {
        /// <summary>
        /// One client shared by every download in this class.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        public byte[] GetAssetsLibrary(string path) => File.ReadAllBytes(path);

        public string GetLocalGalleryPath() => Bravatec.Stubs.Device.GalleryFolder;

        /// <summary>Storage downloads opened by intent need the storage permission below Android 10.</summary>
        public bool OldAPILevel() => Build.VERSION.SdkInt < BuildVersionCodes.Q;

        /// <summary>
        /// An async void method cannot be awaited, so callers learn the outcome only through
        /// handler.
        /// </summary>
        public async void IntentDocument(int resourceId, string url, Action<DownloadEventArgs> handler, string resourceType = null)
        {
            string name = Path.GetFileName(new Uri(url).LocalPath);
            if (Path.GetExtension(name).Length == 0 && !string.IsNullOrEmpty(resourceType))
                name += "." + resourceType;
            string path = Path.Combine(Bravatec.Stubs.Device.DownloadFolder, name);
            // Progress is never reported between "0" and "100". The value jumps straight to "100"
            // on success.
            var args = new DownloadEventArgs { File = new FileEntry(path), CurrentPercentage = "0" };
            try
            {
                // The file is written only after the whole body has arrived, and it replaces any
                // earlier file with the same name.
                File.WriteAllBytes(path, await Http.GetByteArrayAsync(Bravatec.Stubs.Device.ToSite(url)));
                args.Complete = true;
                args.CurrentPercentage = "100";
            }
            catch (Exception e)
            {
                // On failure Complete stays false, so the handler receives the exception and
                // nothing is opened.
                args.Exception = e;
            }
            // The handler may be null, as it is when RunThis calls this method.
            handler?.Invoke(args);
            if (args.Complete)
                Device.OpenUri(new Uri(path));
        }

        /// <summary>
        /// Uses resourceId 0 and no handler, so the only visible result is the file opening.
        /// </summary>
        public void RunThis(string url, string resourceType) => IntentDocument(0, url, null, resourceType);

        /// <summary>Adds a downloaded video to the gallery (as the media scanner does).</summary>
        public void LinkVideoToPhotos(string path)
        {
            string target = Path.Combine(Bravatec.Stubs.Device.GalleryFolder, Path.GetFileName(path));
            // Comparing the resolved paths stops a file that is already in the gallery from being
            // copied onto itself. Otherwise a file with the same name is overwritten.
            if (Path.GetFullPath(path) != Path.GetFullPath(target))
                File.Copy(path, target, true);
        }

        /// <summary>Saves the image into the gallery; throws when it cannot be had.</summary>
        public void SaveImageSourceToDevice(ImageSource source)
        {
            byte[] bytes;
            string from;
            switch (source)
            {
                case UriImageSource uri:
                    // The path is used only to take its extension.
                    from = uri.Uri.LocalPath;
                    bytes = Http.GetByteArrayAsync(Bravatec.Stubs.Device.ToSite(uri.Uri.ToString())).Result;
                    break;
                case FileImageSource file:
                    from = file.File;
                    bytes = File.ReadAllBytes(file.File);
                    break;
                case StreamImageSource stream:
                    // A stream has no name, so its extension is empty and the image is saved as
                    // ".jpg".
                    from = "";
                    using (var input = stream.Stream(CancellationToken.None).Result)
                    using (var copy = new MemoryStream())
                    {
                        input.CopyTo(copy);
                        bytes = copy.ToArray();
                    }
                    break;
                default:
                    throw new NotSupportedException("No image to save: " + source);
            }
            string extension = Path.GetExtension(from);
            // A file source "/x/photo.png" is saved as IMG_ followed by the local time to the
            // millisecond, then ".png".
            File.WriteAllBytes(Path.Combine(Bravatec.Stubs.Device.GalleryFolder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + (extension.Length > 0 ? extension : ".jpg")), bytes);
        }

        /// <summary>The count on the app's launcher icon, kept by the launcher (its preferences).</summary>
        public int GetNotificationBadgeCount()
        {
            // A missing or unparsable value counts as 0.
            return int.TryParse(Badge.GetString("count", null), out int count) ? count : 0;
        }

        public void SetNotificationBadgeCount(int count)
        {
            // Stored as a string to match the read above. Commit writes the value before
            // returning.
            Badge.Edit().PutString("count", count.ToString()).Commit();
        }

        static Android.Content.ISharedPreferences Badge => Android.App.Application.Context.GetSharedPreferences("badge", Android.Content.FileCreationMode.Private);
    }
}
