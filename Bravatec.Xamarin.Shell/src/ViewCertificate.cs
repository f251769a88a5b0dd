/*
 * Shows a session's certificate in a web view, with a Share button below it and a spinner over it
 * until the first page load ends. The session id goes into the certificate address. iOS loads that
 * address directly, Android loads it through a hosted document viewer, and other platforms load
 * the sharing variant. A one-second timer and the Navigated handler share a local flag. On
 * Android, a load that completes within that first second prompts the user to open the certificate
 * in the external browser, and doing so turns sharing off by changing the button text.
 */
using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ViewCertificate : ContentPage
    {
        private ActivityIndicator ai_Sub;
        bool androidFailed = false;

        /// <summary>
        /// TempCert disables sharing from the start. s_SsoGuid becomes the SessionId query value of
        /// every certificate address used here.
        /// </summary>
        public ViewCertificate(DataManager DataManager, string s_SsoGuid, bool TempCert)
        {
            // Back button and navigation bar visibility follow DataManager.Options, as do the
            // colours and fonts below.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            Title = "View Certificate";

            BackgroundColor = DataManager.Options.PageBackground;

            // Starts visible and running. The Navigated handler stops it, and its IsRunning state
            // also gates the Android browser prompt.
            ai_Sub = new ActivityIndicator() { IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = DataManager.Options.ActivityIndicatorColor };

            Button shareBtn = new Button
            {
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize,
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                Text = "Share",
                CornerRadius = DataManager.Options.MainButtonBorders,
                IsEnabled = !TempCert,
                AutomationId = "sts_certs_ShareBtn"
            };

            // A transparent frame with no shadow and 5 units of padding insets the button inside
            // its 50-unit row.
            Frame b = new Frame 
            { 
                HasShadow = false, 
                Padding = 5,
                BackgroundColor = Color.Transparent,
                Content = shareBtn
            };

            WebView webView = new WebView { BackgroundColor = DataManager.Options.PageBackground };

            // Row 0 fills the page above a fixed 50-unit row that holds the Share button.
            Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }, new RowDefinition { Height = 50 } }
            };

            grid.Children.Add(b, 0, 1);
            grid.Children.Add(webView, 0, 0);
            // Added after the web view in the same cell, so the spinner is drawn over it.
            grid.Children.Add(ai_Sub, 0, 0);

            bool b_AndroidOpenedCorrectly = false;

            // Returning false makes the callback run only once, one second after construction, and
            // it sets the flag that later Navigated events read.
            Device.StartTimer(TimeSpan.FromSeconds(1), (() =>
            {
                b_AndroidOpenedCorrectly = true;

                return false;
            }));

            // Acts only while the text is still Share. The Android browser path changes that text,
            // after which clicks do nothing even though the button stays enabled.
            shareBtn.Clicked += delegate
            {
                if (shareBtn.Text == "Share")
                {
                    // Asks the platform's IShareable implementation to open a share intent for the
                    // sharing variant of the address (Share=true).
                    DependencyService.Get<Bravatec.Xamarin.Forms.IShareable>().OpenShareIntent("https://www.certs.example/xconsole/Certificate.ashx?SessionId=" + s_SsoGuid + "&Share=true");
                }
            };

            Content = grid;

            // A string assigned to Source becomes a URL source. Android wraps the certificate
            // address as the url parameter of a hosted viewer instead of loading it directly.
            if (Device.RuntimePlatform == Device.iOS)
            {
                webView.Source = "https://www.certs.example/xconsole/Certificate.ashx?SessionId=" + s_SsoGuid;
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                webView.Source = "https://docs.google.com/viewer?embedded=true&url=https://www.certs.example/xconsole/Certificate.ashx?SessionId=" + s_SsoGuid;
            }
            else
            {
                webView.Source = "https://www.certs.example/xconsole/Certificate.ashx?SessionId=" + s_SsoGuid + "&Share=true";
            }

            webView.Navigated += new EventHandler<WebNavigatedEventArgs>(async (sender, e) =>
            {
                // The && conditions short-circuit, so the alert is shown and awaited only on
                // Android, before the one-second flag is set and while the spinner still runs,
                // which limits it to the first navigation. For example, a load finishing at 0.4 s
                // prompts, but one at 1.5 s does not.
                if (!b_AndroidOpenedCorrectly && (Device.RuntimePlatform == Device.Android) && ai_Sub.IsRunning && await DisplayAlert("View Certificate", "Unable to view certificate in app", "Open in browser", "Cancel"))
                {
                    // Open in browser sends the same certificate, through the viewer, to the
                    // external browser.
                    Device.OpenUri(new Uri("https://docs.google.com/gview?embedded=true&url=https://www.certs.example/xconsole/Certificate.ashx?SessionId=" + s_SsoGuid));
                    shareBtn.Text = "Share not available";
                }

                // Runs after the alert is dismissed either way and after every navigation, so the
                // spinner hides once the first load ends.
                ai_Sub.IsRunning = false;
                ai_Sub.IsVisible = false;
            });
        }
    }
}
