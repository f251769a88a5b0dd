/*
 * Builds one timeline row as a stack of a year header label and a record grid, both always
 * present. The bound item's ShowDate and ShowDefault flags decide which part is visible, so one
 * cell serves both header and record items. Every text, colour, font, icon and the right-hand view
 * is bound by name, so the item must expose these exact property names.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Row template for a timeline: either a year header (ShowDate) or a record (ShowDefault) with
    /// its icon, title, description, dates and an optional view on the right.
    /// </summary>
    public class ListViewRowWithIconMoreText : ViewCell
    {
        public ListViewRowWithIconMoreText()
        {
            var year = new Label { FontSize = 18, Margin = new Thickness(10, 10, 10, 0) };
            // FullDate fills the header, which shares TitleTextColour and FontFamily with the
            // record title.
            year.SetBinding(Label.TextProperty, "FullDate");
            year.SetBinding(Label.TextColorProperty, "TitleTextColour");
            year.SetBinding(Label.FontFamilyProperty, "FontFamily");
            year.SetBinding(VisualElement.IsVisibleProperty, "ShowDate");

            // Added to the grid without a position, the icon lands in column 0, row 0. Start
            // alignment keeps it level with the first title line when the text wraps.
            var icon = new CachedImage { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Start };
            icon.SetBinding(Image.SourceProperty, "IconUrl");
            icon.SetBinding(View.MarginProperty, "IconPadding");

            var title = new Label { LineBreakMode = LineBreakMode.WordWrap };
            title.SetBinding(Label.TextProperty, "TitleText");
            title.SetBinding(Label.TextColorProperty, "TitleTextColour");
            title.SetBinding(Label.FontSizeProperty, "TitleTextFontSize");
            title.SetBinding(Label.FontFamilyProperty, "FontFamily");

            var description = new Label();
            description.SetBinding(Label.TextProperty, "DescriptionText");
            description.SetBinding(Label.TextColorProperty, "SubtitleTextColour");
            description.SetBinding(Label.FontSizeProperty, "SmallTextFontSize");
            description.SetBinding(Label.FontFamilyProperty, "FontFamilyLight");

            var dates = new Label();
            dates.SetBinding(Label.TextProperty, "HeaderText");
            dates.SetBinding(Label.TextColorProperty, "SubtitleTextColour");
            dates.SetBinding(Label.FontSizeProperty, "DateTextFontSize");
            dates.SetBinding(Label.FontFamilyProperty, "FontFamilyLight");

            var right = new ContentView { VerticalOptions = LayoutOptions.Center };
            // RightIcon must be a View, as it becomes the Content. When it is null, the Auto
            // column shrinks to nothing and the text column takes the width.
            right.SetBinding(ContentView.ContentProperty, "RightIcon");

            var divider = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            divider.SetBinding(BoxView.ColorProperty, "DividerColour");

            // Columns hold 50 units for the icon, the rest for the text stack, and what the right
            // view needs. The divider spans all three columns in the content's row, pinned to its
            // bottom by VerticalOptions End.
            var record = new Grid
            {
                Padding = new Thickness(10, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children =
                {
                    icon,
                    { new StackLayout { Spacing = 2, Children = { title, description, dates } }, 1, 0 },
                    { right, 2, 0 },
                    { divider, 0, 3, 0, 1 }
                }
            };
            record.SetBinding(VisualElement.IsVisibleProperty, "ShowDefault");

            var row = new StackLayout { Spacing = 0, Children = { year, record } };
            row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = row;
        }
    }
}
