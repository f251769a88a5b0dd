/*
 * Shows a page where the user picks the kind of news item to create, then opens a creation page
 * for that kind. The constructor builds the whole page. It styles the page from the data manager's
 * options, adds a heading, then adds one tappable row per news type. Each row pushes a
 * NewsCreateItem, which receives the data manager, the parent news control, this page and the
 * chosen type key. A shared flag drops repeated taps while a push is in progress. Pop closes this
 * page by popping the navigation stack.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class NewsCreate : MenuContainerPage
    {
        DataManager DataManager;
        Bravatec.Xamarin.Shell.Controls.DrawNews np_ParentNewsPage;
        /// <summary>
        /// Set while a tap is being handled, so taps during the push or within 500 ms after it are
        /// ignored.
        /// </summary>
        bool CreateItem = false;

        public NewsCreate(DataManager dataManager, Bravatec.Xamarin.Shell.Controls.DrawNews ParentNewsPage)
         : base(false)
        {
            this.DataManager = dataManager;
            np_ParentNewsPage = ParentNewsPage;

            this.Title = HelperMethods.GetTranslationText("Start an Article", this.DataManager);

            // The background image is only applied when the options supply one, but the background
            // colour is always set.
            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }
            this.BackgroundColor = this.DataManager.Options.PageBackground;

            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);

            StackLayout mainStack = new StackLayout()
            {
                Padding = 15,
                Spacing = 15,
                Orientation = StackOrientation.Vertical,
            };

            mainStack.Children.Add(new Label()
            {
                Text = HelperMethods.GetTranslationText("Select news type", this.DataManager) + "...",
                FontSize = this.DataManager.Options.LargeTextSize,
                TextColor = this.DataManager.Options.AlternativeColorTextDarkBG,
                FontFamily = dataManager.Options.TextFamilyBold
            });

            // Each key serves as the label's translation key, part of the automation id, part of
            // the activity text and the type passed to NewsCreateItem; each value is the row's
            // icon source.
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Text", "http://assets.example/MobileApp/images/TextIconNew.png"),
                new KeyValuePair<string, string>("Image", "http://assets.example/MobileApp/images/ImageIconNew.png"),
                new KeyValuePair<string, string>("Video", "http://assets.example/MobileApp/images/VideoIconNew.png")
            };

            // GIF is offered only on Android and reuses the image icon, so Android shows four rows
            // and other platforms show three.
            if (Device.RuntimePlatform == "Android")
            {
                list.Add(new KeyValuePair<string, string>("GIF", "http://assets.example/MobileApp/images/ImageIconNew.png"));
            }

            foreach (KeyValuePair<string, string> kvp in list)
            {
                // The automation id follows the key, for example "nws_Create_TextButton" for the
                // key "Text".
                Grid buttonGrid = new Grid()
                {
                    BackgroundColor = Color.White,
                    ColumnSpacing = 15,
                    Padding = 15,
                    AutomationId = "nws_Create_" + kvp.Key + "Button"
                };

                // The star column gets the remaining width for the icon, and the auto column is
                // sized to fit the label.
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });


                // Added without a position, so the icon lands in column 0, row 0.
                buttonGrid.Children.Add(new Image()
                {
                    Source = kvp.Value
                });


                buttonGrid.Children.Add(new Label()
                {
                    Text = HelperMethods.GetTranslationText(kvp.Key, this.DataManager),
                    FontSize = this.DataManager.Options.SecondaryTextSize,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = this.DataManager.Options.DarkText,
                    FontFamily = dataManager.Options.TextFamily
                }, 1, 0);

                // Attached to the grid, so a tap anywhere in the row triggers it.
                buttonGrid.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(async () =>
                    {
                        if (CreateItem)
                        {
                            return;
                        }
                        CreateItem = true;
                        this.DataManager.RecordActivity(Bravatec.Xamarin.Forms.EventHub.ButtonClickId, "Add News - " + kvp.Key + " Button");
                        // The lambda captures this iteration's pair, so each row passes its own
                        // key.
                        await Navigation.PushAsync(new NewsCreateItem(this.DataManager, np_ParentNewsPage, this, kvp.Key));
                        // The flag stays set for a further 500 ms after the push returns, which
                        // absorbs quick repeated taps.
                        await Task.Delay(500);
                        CreateItem = false;
                    })
                });


                mainStack.Children.Add(buttonGrid);

            }
            // The image and the stack share one grid cell, so the image sits behind the stack; the
            // stack is made transparent so the image shows through.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid backgroud = new Grid();
                backgroud.Children.Add(new Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                backgroud.Children.Add(mainStack);

                mainStack.BackgroundColor = Color.Transparent;
                var scrollvertical = new ScrollView { Content = backgroud, Padding = new Thickness(0), };
                Content = scrollvertical;
            }
            else
            {
                var scrollvertical = new ScrollView { Content = mainStack, Padding = new Thickness(0), };
                Content = scrollvertical;
            }
        }

        internal void Pop()
        {
            // The returned task is not awaited, so this returns before the pop finishes.
            Navigation.PopAsync();
        }
    }
}
