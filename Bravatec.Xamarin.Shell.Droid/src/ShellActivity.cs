using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// The activity a brand without its own head activity is started in (the host then sets up Xamarin.Forms and loads
    /// the brand's App in it). An opened push notification brings it back (single top) with the message's data as extras.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTop)]
    public class ShellActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SavePushData(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            SavePushData(intent);
        }

        /// <summary>
        /// Keeps the push keys the intent carries, for the app to open their message, news post or upload when it
        /// resumes (DataManager.HandlePushNotificationSuppliedInfo). Written straight to the settings, so it holds before
        /// Xamarin.Forms is set up.
        /// </summary>
        public static void SavePushData(Intent intent)
        {
            foreach (var key in new[] { "BravatecMobileConsolePushMessageIdToLaunch", "BravatecMobileConsolePushNewsIdToLaunch", "BravatecMobileConsolePushUserUploadIdSubmitted", "BravatecMobileConsolePushUserUploadIdApproved" })
                if (intent?.GetStringExtra(key) is string value)
                    Bravatec.Xamarin.Droid.SettingsManager.Save(key, value);
        }
    }
}
