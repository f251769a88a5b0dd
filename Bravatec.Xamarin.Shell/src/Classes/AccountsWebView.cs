using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Classes
{
    /// <summary>
    /// The page that shows the account site's sign-in web view; the login page supplies the web
    /// view as Content and follows its navigation.
    /// </summary>
    public class AccountsWebView : ContentPage
    {
        public AccountsWebView()
        {
            Title = "Sign In";
        }
    }
}
