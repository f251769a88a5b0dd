using System.Linq;
using System.Net.NetworkInformation;
using Android.App;
using Android.Content;

namespace Bravatec.Xamarin.Droid
{
    /// <summary>
    /// The app's settings on Android, kept in its private shared preferences: values in "settings",
    /// saved passwords in "passwords".
    /// </summary>
    public static class SettingsManager
    {
        static ISharedPreferences Preferences(string name) => Application.Context.GetSharedPreferences(name, FileCreationMode.Private);

        public static bool Save(string filename, string text)
        {
            return Preferences("settings").Edit().PutString(filename, text).Commit();
        }

        /// <summary>The value stored under the key, or an empty string.</summary>
        public static string Load(string filename)
        {
            return Preferences("settings").GetString(filename, "");
        }

        public static bool SavePassword(string Username, string Password)
        {
            return Preferences("passwords").Edit().PutString(Username, Password).Commit();
        }

        public static string LoadPassword(string Username)
        {
            return Preferences("passwords").GetString(Username, "");
        }

        /// <summary>"wifi" while the device has a network up, else "no connection".</summary>
        public static string InternetConnectionStatus()
        {
            return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus != OperationalStatus.Down) ? "wifi" : "no connection";
        }
    }
}
