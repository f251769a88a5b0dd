/*
 * Shows the given account URL in a web view page, pops the page when the view starts navigating to
 * either of two log-off URLs, and clears cookies through a platform service each time the page
 * disappears.
 */
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;

namespace Bravatec.Xamarin.Shell
{
    public class AccountsSecurity : ContentPage
    {
        WebView accountsWV;
        public AccountsSecurity(string accountURL)
        {
            NavigationPage.SetHasBackButton(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasNavigationBar(this, true);
            accountsWV = new WebView()
            {
                Source = accountURL
            };
            Content = accountsWV;

            accountsWV.Navigating += (sender, e) =>
            {
                // Matches the whole URL exactly, so a different scheme, casing or query string
                // does not close the page.
                if (e.Url == "https://account.example/Account/Login?LogOff=true" || e.Url == "https://accountdev.example/Account/Login?LogOff=true")
                {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    Navigation.PopAsync();
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                }
            };

        }

        protected override bool OnBackButtonPressed()
        {
            // False leaves the press unhandled, so the default back navigation goes ahead.
            return false;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DependencyService.Get<IClearCookies>().Clear();
        }

    }
}
