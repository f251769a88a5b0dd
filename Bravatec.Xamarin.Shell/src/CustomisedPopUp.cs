/*
 * Builds a scrolling page of an icon, a large centred title and the information text rendered as
 * HTML. An empty or whitespace iconUrl gives no image; any other value must be an absolute URI,
 * since the System.Uri string constructor throws otherwise.
 */
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A page showing a pathway item's icon, title and information text.
    /// </summary>
    public class CustomisedPopUp : MenuContainerPage
    {
        public CustomisedPopUp(DataManager dataManager, string title, string information, string iconUrl) : base(false)
        {
            Title = title;
            BackgroundColor = dataManager.Options.PageBackground;
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = 20,
                    Spacing = 15,
                    Children =
                    {
                        new Image { Source = string.IsNullOrWhiteSpace(iconUrl) ? null : ImageSource.FromUri(new System.Uri(iconUrl)), HeightRequest = 100 },
                        new Label { Text = title, FontSize = dataManager.Options.LargeTextSize, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center },
                        new Label { Text = information, TextType = TextType.Html, TextColor = dataManager.Options.DarkText }
                    }
                }
            };
        }
    }
}
