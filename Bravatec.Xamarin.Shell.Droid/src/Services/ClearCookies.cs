/*
 * Registers an Android IClearCookies with the Xamarin.Forms dependency service; Clear empties the
 * WebKit cookie manager.
 */
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.ClearCookies))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>Forgets the cookies of every web view.</summary>
    public class ClearCookies : IClearCookies
    {
        public void Clear()
        {
            Android.Webkit.CookieManager.Instance.RemoveAllCookie();
        }
    }
}
