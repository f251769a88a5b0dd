using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

// The platform services the Shell asks DependencyService for; each platform project registers
// its implementation with [assembly: Dependency].
namespace Bravatec.Xamarin.Forms
{
    public interface ISettingsManager
    {
        /// <summary>Stores a value under a key in the app's private settings.</summary>
        bool Save(string filename, string text);
        /// <summary>The value stored under the key, or an empty string.</summary>
        string Load(string filename);
        bool SavePassword(string Username, string Password);
        string LoadPassword(string Username);
        string EncryptToken(string textToEncrypt, string encryptionPassword);
        string DecryptToken(string textToDecrypt, string decryptionPassword);
        string InternetConnectionStatus();
        void SetSleepMode(bool On);
        /// <summary>The files in the device's downloads folder.</summary>
        List<string> GetExternalStorage();
        /// <summary>The bytes of a file in the downloads folder.</summary>
        byte[] SaveFiles(string filename);
    }

    public interface IDevice
    {
        byte[] GetAssetsLibrary(string path);
        string GetLocalGalleryPath();
        /// <summary>Downloads the document and opens it with the device's viewer, reporting progress to the handler.</summary>
        void IntentDocument(int resourceId, string url, Action<DownloadEventArgs> handler, string resourceType = null);
        void LinkVideoToPhotos(string path);
        bool OldAPILevel();
        void SaveImageSourceToDevice(ImageSource source);
        int GetNotificationBadgeCount();
        void SetNotificationBadgeCount(int count);
    }

    public interface IShareable
    {
        void OpenShareIntent(string url);
    }
}

namespace Bravatec.Xamarin.Forms.Classes.Interfaces
{
    public interface IClearCookies
    {
        void Clear();
    }

    public interface IDataMethods
    {
        /// <summary>The values of one column of a report data set.</summary>
        object GetColumnFromDataSet(JObject data, string column);
    }

    public interface IDeviceInfo
    {
        string GetBundleIdentifier();
        string GetCurrentVersion();
    }
}

namespace Bravatec.Xamarin.Forms.Enums
{
    public interface IReadWritePermission
    {
        Task<global::Xamarin.Essentials.PermissionStatus> CheckStatusAsync();
        Task<global::Xamarin.Essentials.PermissionStatus> RequestAsync();
    }

    public interface IReadWriteVideoPermission
    {
        Task<global::Xamarin.Essentials.PermissionStatus> CheckVideoStatusAsync();
        Task<global::Xamarin.Essentials.PermissionStatus> RequestVideoAsync();
    }
}

namespace Bravatec.Xamarin.Forms.AppLanding.Models.Experience
{
    /// <summary>Downloads a PDF and shows it with the platform's viewer.</summary>
    public interface DownloadPDFFile
    {
        void RunThis(string url, string resourceType);
    }
}
