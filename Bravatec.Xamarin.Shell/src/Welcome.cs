/*
 * Terms-acceptance page showing the current term text with Continue and Cancel buttons; the back
 * button is swallowed, so the user must choose. When the terms have a linked resource (ResourceId
 * above 0), a 'Read Me' label is added and Continue starts disabled; tapping the label fetches the
 * resource, opens its URL and only then enables Continue. Continue reports agreement for the user
 * and term, and Cancel shows an alert before logging out.
 */
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class Welcome : ContentPage
    {
        private DataManager _dataManager;

        Login _loginPage;

        /// <summary>
        /// Returning true marks the back press as handled, so the page cannot be left this way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public Welcome(DataManager dataManager, TermEventArgs terms, MenuData md)
        {
            _dataManager = dataManager;
            Title = "Welcome";
            BackgroundColor = _dataManager.Options.PageBackground;

            if (_dataManager.Options.BackgroundImage != null)
            {
                BackgroundImageSource = _dataManager.Options.BackgroundImage;
            }

            // Two equal columns hold the buttons; the first row takes the remaining height for the
            // scrolling terms text and the second sizes to the buttons.
            var mainGrid = new Grid
            {
                ColumnDefinitions = {
            new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},
            new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star)},

        },
                RowDefinitions = {
            new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) },
            new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) },
        },
                Margin = 20
            };

            var welcomeStack = new StackLayout();
            var termsText = new Label()
            {
                Text = terms.CurrentTerm.Value.DecodeEncodedNonAsciiCharacters(),
                TextColor = _dataManager.Options.DarkText,
                FontSize = 15,
                FontFamily = _dataManager.Options.TextFamily
            };
            welcomeStack.Children.Add(termsText);

            // With ResourceId 0 or below there is no Read Me step, so Continue is enabled from the
            // start.
            var continueButton = new Button()
            {
                Text = "Continue",
                TextColor = _dataManager.Options.ButtonText,
                BackgroundColor = _dataManager.Options.ButtonBackground,
                CornerRadius = 0,
                HeightRequest = 46,
                IsEnabled = terms.ResourceId <= 0
            };

            if (terms.ResourceId > 0)
            {
                var ClickAssignment = new TapGestureRecognizer();

                var termsUrl = new Label()
                {
                    Text = "Read Me",
                    TextColor = _dataManager.Options.DarkText,
                    FontSize = 20,
                    FontFamily = _dataManager.Options.TextFamily,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, 10, 0, 0)
                };

                welcomeStack.Children.Add(termsUrl);
                termsUrl.GestureRecognizers.Add(ClickAssignment);
                ClickAssignment.Tapped += async (s, e) =>
                {
                    // Any failure during the lookup is swallowed, leaving Continue disabled.
                    try
                    {
                        // The lookup is run on a pool thread and then awaited, so the tapped
                        // handler does not block the main thread while the call runs.
                        var result = Task.Run(async () =>
                        {
                            // Asks for the resource record with its URL filled in; an empty or
                            // whitespace URL leaves Continue disabled.
                            return await dataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={terms.ResourceId}&GetAzureUrl=true");
                        });

                        var (success, resource) = await result;
                        if (success && !string.IsNullOrWhiteSpace(resource.AzureUrl))
                        {
                            // Both steps run together on the main thread, so Continue is enabled
                            // only after the link has been opened.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HelperMethods.OpenLinkInNewPage(resource.AzureUrl);
                                continueButton.IsEnabled = true;
                            });
                        }
                    }
                    catch
                    {
                    }
                };
            }


            continueButton.Clicked += (sender, e) =>
            {
                // Continue does no navigation here; it only passes the user and the current term
                // to AgreeTerms.
                terms.Instance.AgreeTerms(terms.User, terms.CurrentTerm);
            };

            var cancelButton = new Button()
            {
                Text = "Cancel",
                TextColor = _dataManager.Options.ButtonText,
                BackgroundColor = _dataManager.Options.ButtonBackground,
                CornerRadius = 0,
                HeightRequest = 46,
            };
            cancelButton.Clicked += async(sender, e) =>
            {
                // The alert is awaited, so logout starts only after the user dismisses it, using
                // the menu data passed to the constructor.
                await Application.Current.MainPage.DisplayAlert("Not accepted", "Please accept our terms and conditions to continue!", "OK");
                dataManager.Logout(md , false);
            };

            // Column 0 to 2 and row 0 to 1 are exclusive ends, so the scroll view spans both
            // columns of the first row.
            mainGrid.Children.Add(new ScrollView() { Content = welcomeStack }, 0, 2, 0, 1);
            // The buttons share the Auto row, Continue on the left and Cancel on the right.
            mainGrid.Children.Add(continueButton, 0, 1);
            mainGrid.Children.Add(cancelButton, 1, 1);

            Content = mainGrid;
        }
    }
}
