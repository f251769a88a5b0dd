/*
 * Implements the ISettingsManager dependency on Android, registered through the Dependency
 * attribute so DependencyService can resolve it. Settings, passwords and connection status are
 * forwarded to the static Droid SettingsManager, tokens to SecurePassword, and the file methods
 * read the device's Downloads folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Environment = Android.OS.Environment;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.SettingsManager))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// ISettingsManager for the heads that bring none of their own; it does what PrireLin's does.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        static string Downloads => Path.Combine(Environment.ExternalStorageDirectory.Path, Environment.DirectoryDownloads);

        /// <summary>
        /// Values and passwords go to separate private shared-preference stores, and a missing key
        /// loads as an empty string.
        /// </summary>
        public bool Save(string filename, string text) => Bravatec.Xamarin.Droid.SettingsManager.Save(filename, text);

        public string Load(string filename) => Bravatec.Xamarin.Droid.SettingsManager.Load(filename);

        public bool SavePassword(string Username, string Password) => Bravatec.Xamarin.Droid.SettingsManager.SavePassword(Username, Password);

        public string LoadPassword(string Username) => Bravatec.Xamarin.Droid.SettingsManager.LoadPassword(Username);

        public string EncryptToken(string textToEncrypt, string encryptionPassword) => Bravatec.Xamarin.Droid.SecurePassword.Encrypt(textToEncrypt, encryptionPassword);

        /// <summary>
        /// A null or empty token returns an empty string without decrypting.
        /// </summary>
        public string DecryptToken(string textToDecrypt, string decryptionPassword) => Bravatec.Xamarin.Droid.SecurePassword.Decrypt(textToDecrypt, decryptionPassword);

        public string InternetConnectionStatus() => Bravatec.Xamarin.Droid.SettingsManager.InternetConnectionStatus();

        /// <summary>Keeping the screen awake is the display's business; the stand-in has none.</summary>
        public void SetSleepMode(bool On)
        {
        }

        /// <summary>
        /// Returns full paths rather than bare names, and throws when the folder is missing.
        /// </summary>
        public List<string> GetExternalStorage() => Directory.GetFiles(Downloads).ToList();

        /// <summary>
        /// Reads the named file from Downloads and returns its bytes.
        /// </summary>
        public byte[] SaveFiles(string filename) => File.ReadAllBytes(Path.Combine(Downloads, filename));
    }
}
