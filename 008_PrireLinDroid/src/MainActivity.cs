using Android.App;
using Android.OS;
using Bravatec.Xamarin.Forms.Helpers;

namespace PrireLin.Droid
{
    /// <summary>
    /// The app's landing activity, started by SplashActivity: sets up Xamarin.Forms and shows the PrireLin app.
    /// </summary>
    [Activity(Label = "PrireLin", Theme = "@style/MainTheme")]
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
            LoadApplication(new App());
        }
    }
}
