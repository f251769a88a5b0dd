using Android.App;
using Android.Content;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.Shareable))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>Offers the link to the apps that share text, through Android's chooser.</summary>
    public class Shareable : IShareable
    {
        public void OpenShareIntent(string url)
        {
            var intent = new Intent().SetAction(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, url);
            Android.App.Application.Context.StartActivity(Intent.CreateChooser(intent, "Share"));
        }
    }
}
