using Android.App;
using Android.OS;
using System.Threading;

namespace PrireLin.Droid
{
    [Activity(Theme = "@style/MyTheme.Splash", MainLauncher = true, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // This sleep blocks the UI thread for 1500 ms before MainActivity starts.
            Thread.Sleep(1500);//Lasts for 1.5 seconds - change to increase or decrease the length of the splash screen
            // NoHistory drops the splash from the back stack, so Back from MainActivity does not
            // return here.
            StartActivity(typeof(MainActivity)); //Start the MainActivity: the applications landing page

        }
    }
}
