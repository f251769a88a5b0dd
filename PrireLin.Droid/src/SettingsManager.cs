/*
 * Gives shared Xamarin.Forms code Android versions of the ISettingsManager operations, resolved
 * through DependencyService by the assembly attribute below. Settings, passwords, connection
 * status and token encryption are passed to static Bravatec.Xamarin.Droid helpers. Image and video
 * picking launch a system chooser from MainActivity and hand the new MediaPicker to that activity.
 * The static ImageSelected flag records which kind of pick was started last. Other methods read
 * the last known location and list or read files in the public Downloads folder.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Helpers;
using ModernHttpClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static Android.Gms.Common.Apis.GoogleApiClient;
using Environment = Android.OS.Environment;


[assembly: Dependency(typeof(PrireLin.Droid.SettingsManager))]
namespace PrireLin.Droid
{
    /// <summary>
    /// Instances hold no settings of their own, so callers such as the Firebase service can create
    /// one with new.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        MediaPicker mp;
        MediaPicker mp_video;
        public bool Save(string filename, string text)
        {
            return Bravatec.Xamarin.Droid.SettingsManager.Save(filename, text);
        }
        public string Load(string filename)
        {
            return Bravatec.Xamarin.Droid.SettingsManager.Load(filename);
        }
        public MediaPicker InitMediaPicker()
        {
            // A new picker is made on every call, so earlier pickers are no longer referenced
            // here.
            mp = new MediaPicker();

            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            ((MainActivity)Forms.Context).MediaPickerNonVideo = null;
            ((MainActivity)Forms.Context).MediaPickerVideo = null;
            // A static flag, so it records the latest pick across every instance: true for images,
            // false for videos.
            ImageSelected = true;

            ((MainActivity)Forms.Context).MediaPickerNonVideo = mp;
            (Forms.Context as MainActivity).StartActivityForResult(Intent.CreateChooser(intent, "Select photo"), 1);
            // StartActivityForResult returns without waiting, so this flag is set before any image
            // has been chosen.
            mp.GotImage = true;
            return mp;
        }
        public MediaPicker InitMediaPicker_video()
        {
            // Follows the same steps as the image picker, but uses the video MIME type and the
            // MediaPickerVideo slot.
            mp_video = new MediaPicker();

            Intent intent = new Intent();
            intent.SetType("video/*");
            intent.SetAction(Intent.ActionGetContent);
            ((MainActivity)Forms.Context).MediaPickerNonVideo = null;
            ((MainActivity)Forms.Context).MediaPickerVideo = null;
            // Clearing both slots first means MainActivity holds only this video picker, with the
            // same request code 1 used for images.
            ImageSelected = false;

            ((MainActivity)Forms.Context).MediaPickerVideo = mp_video;
            (Forms.Context as MainActivity).StartActivityForResult(Intent.CreateChooser(intent, "Select video"), 1);
            mp_video.GotImage = false;
            return mp_video;
        }
        public string LoadPassword(string Username)
        {
            return Bravatec.Xamarin.Droid.SettingsManager.LoadPassword(Username);
        }
        public bool SavePassword(string Username, string Password)
        {
            return Bravatec.Xamarin.Droid.SettingsManager.SavePassword(Username, Password);
        }
        public string InternetConnectionStatus()
        {
            return Bravatec.Xamarin.Droid.SettingsManager.InternetConnectionStatus();
        }
        public void SetSleepMode(bool On)
        {
        }
        /// <summary>
        /// Starts at (0, 0) and keeps the last position found, so a failed lookup returns the
        /// previous result or (0, 0).
        /// </summary>
        Position p_CurrentLocation = new Position(0, 0);
        LocationManager locMgr;
        Android.Locations.Location _currentLocation;
        String _locationProvider;
        public Position GetCurrentLocation()
        {
            locMgr = Android.App.Application.Context.GetSystemService("location") as LocationManager;

            var locationCriteria = new Criteria();
            locationCriteria.Accuracy = Accuracy.Fine;

            // Passing true returns only enabled providers, and the first one in the list is used.
            IList<string> acceptableLocationProviders = locMgr.GetProviders(true);

            if (acceptableLocationProviders.Any())
            {
                _locationProvider = acceptableLocationProviders.First();
            }
            else
            {
                _locationProvider = String.Empty;
            }

            var _currentLocation = locMgr.GetLastKnownLocation(_locationProvider);
            if (_currentLocation != null)
            {
                // Only a non-null last-known fix updates the stored position, and no new location
                // request is made.
                p_CurrentLocation = new Position(_currentLocation.Latitude, _currentLocation.Longitude);
            }
            return p_CurrentLocation;

        }

        public static bool ImageSelected = true;

        public List<string> GetExternalStorage()
        {

            // Lists files directly inside the shared Downloads folder and leaves out subfolders.
            return Directory.GetFiles(Environment.ExternalStorageDirectory.Path + "/" + Environment.DirectoryDownloads + "").ToList<string>();
        }
        public Byte[] SaveFiles(String filename)
        {

            // The name is taken relative to the Downloads folder, the same folder
            // GetExternalStorage lists.
            using (FileStream fs = File.OpenRead(System.IO.Path.Combine(Environment.ExternalStorageDirectory.Path + "/" + Environment.DirectoryDownloads, filename)))
            {
                // The buffer is sized to the file length, and the loop fills it because one Read
                // may return fewer bytes.
                Byte[] mybyte = new byte[fs.Length];
                int numBytesToRead = (int)fs.Length;
                int numBytesRead = 0;
                while (numBytesToRead > 0)
                {
                    // Read may return anything from 0 to numBytesToRead.
                    int n = fs.Read(mybyte, numBytesRead, numBytesToRead);

                    // Break when the end of the file is reached.
                    if (n == 0)
                        break;

                    // Moving the offset forward and cutting the remaining count by n makes the
                    // next Read continue where the last one stopped.
                    numBytesRead += n;
                    numBytesToRead -= n;
                }
                numBytesToRead = mybyte.Length;
                return mybyte;

            }

        }
        public String EncryptToken(String textToEncrypt, String encryptionPassword)
        {
            return Bravatec.Xamarin.Droid.SecurePassword.Encrypt(textToEncrypt, encryptionPassword);
             
        }
        public String DecryptToken(String textToDecrypt, String decryptionPassword)
        {
            return Bravatec.Xamarin.Droid.SecurePassword.Decrypt(textToDecrypt, decryptionPassword);
        }
    }
}
