/*
 * Builds a certificate row as a three-column grid: a 50-unit icon column, a star-sized text column
 * with the course name (at most two lines, tail-truncated) above the date, and a 40-unit column
 * for a share image. A divider spans all three columns at the bottom. All content, colours and
 * fonts come from bindings by property name.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>Row template for a certificate: its icon, course name, date and a share button.</summary>
    public class ListViewCerts : ViewCell
    {
        public ListViewCerts()
        {
            var icon = new CachedImage { WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, "iconUrl");

            var course = new Label { LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 2 };
            course.SetBinding(Label.TextProperty, "CourseNameText");
            course.SetBinding(Label.TextColorProperty, "TextColour");
            course.SetBinding(Label.FontSizeProperty, "CourseNameFontSize");
            course.SetBinding(Label.FontFamilyProperty, "CourseNameFontFamily");

            var date = new Label();
            date.SetBinding(Label.TextProperty, "DateText");
            date.SetBinding(Label.TextColorProperty, "DateTextColour");
            date.SetBinding(Label.FontSizeProperty, "DateTextSize");
            date.SetBinding(Label.FontFamilyProperty, "DateFontFamily");

            // AutomationId gives UI tests a fixed handle on the share image, and it is the same on
            // every row.
            var share = new Image { WidthRequest = 30, HeightRequest = 30, VerticalOptions = LayoutOptions.Center, AutomationId = "CertShare" };
            share.SetBinding(Image.SourceProperty, "ShareIcon");
            // Image has no Command of its own, so a tap gesture carries the command; no
            // CommandParameter is bound, so ShareItem receives null and has to act on its own
            // item.
            var shareTap = new TapGestureRecognizer();
            shareTap.SetBinding(TapGestureRecognizer.CommandProperty, "ShareItem");
            share.GestureRecognizers.Add(shareTap);

            var divider = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            divider.SetBinding(BoxView.ColorProperty, "DividerColour");

            // The padding is 10 units left and right and 5 units top and bottom.
            var row = new Grid
            {
                Padding = new Thickness(10, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40) }
                },
                Children =
                {
                    icon,
                    { new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { course, date } }, 1, 0 },
                    { share, 2, 0 },
                    { divider, 0, 3, 0, 1 }
                }
            };
            row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = row;
        }
    }
}
