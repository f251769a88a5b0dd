/*
 * Builds a centred placeholder page for a menu tile. The title is the options' PageTitles entry
 * for the tile name when the map has one, otherwise the tile name itself, and the second line is
 * the description of the first multi-level config whose key id matches configKeyId.
 */
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Shown for a menu tile whose configuration marks it "coming soon": the tile's title and the
    /// description configured for its key, if any.
    /// </summary>
    public class ComingSoon : MenuContainerPage
    {
        public ComingSoon(DataManager dataManager, string tileName, int? configKeyId) : base(false)
        {
            Title = dataManager.Options.PageTitles != null && dataManager.Options.PageTitles.ContainsKey(tileName) ? dataManager.Options.PageTitles[tileName] : tileName;
            BackgroundColor = dataManager.Options.PageBackground;

            // With no multi user or no matching config this is null and the second label shows an
            // empty string.
            var config = dataManager.MultiUser?.GenericConfigMultiLevel.FirstOrDefault(c => c.Generic_Configuration_Key_Id == configKeyId);
            Content = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Label { Text = Title + " is coming soon", FontSize = dataManager.Options.LargeTextSize, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = config?.Description ?? "", TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center }
                }
            };
        }
    }
}
