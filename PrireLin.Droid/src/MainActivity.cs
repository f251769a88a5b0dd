using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Bravatec.Xamarin.Forms.Helpers;

namespace PrireLin.Droid
{
    /// <summary>
    /// The app's landing activity, started by SplashActivity: sets up Xamarin.Forms and shows the PrireLin app.
    /// An opened push notification brings it back (single top) with the message's data as extras.
    /// </summary>
    [Activity(Label = "PrireLin", Theme = "@style/MainTheme", LaunchMode = LaunchMode.SingleTop)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>The notification channel the push notifications are posted to.</summary>
        internal static readonly string CHANNEL_ID = "prirelin_notifications";

        /// <summary>The picker waiting for a chosen photo, or video (see SettingsManager.InitMediaPicker).</summary>
        public MediaPicker MediaPickerNonVideo;
        public MediaPicker MediaPickerVideo;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Bravatec.Xamarin.Shell.Droid.ShellActivity.SavePushData(Intent);
            LoadApplication(new App());
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Bravatec.Xamarin.Shell.Droid.ShellActivity.SavePushData(intent);
        }
    }
}
