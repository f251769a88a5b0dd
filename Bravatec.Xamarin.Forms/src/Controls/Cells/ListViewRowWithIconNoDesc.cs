/*
 * Builds a one-row grid with a 50-unit icon column, a title filling the rest, and a one-unit
 * divider along the bottom. Its bindings use TextColour, TextSize and TextFont, not the Title*
 * names of the timeline row, so items must expose these names.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>Row template with an icon and a title only.</summary>
    public class ListViewRowWithIconNoDesc : ViewCell
    {
        public ListViewRowWithIconNoDesc()
        {
            var icon = new CachedImage { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, "IconUrl");

            // The title is centred beside the icon and cut with an ellipsis after two lines, which
            // keeps the row height bounded.
            var title = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 2 };
            title.SetBinding(Label.TextProperty, "TitleText");
            title.SetBinding(Label.TextColorProperty, "TextColour");
            title.SetBinding(Label.FontSizeProperty, "TextSize");
            title.SetBinding(Label.FontFamilyProperty, "TextFont");

            var divider = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            divider.SetBinding(BoxView.ColorProperty, "DividerColour");

            // The divider spans both columns in the content's row and is drawn at its bottom edge.
            var row = new Grid
            {
                Padding = new Thickness(10, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children = { icon, { title, 1, 0 }, { divider, 0, 2, 0, 1 } }
            };
            row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = row;
        }
    }
}
