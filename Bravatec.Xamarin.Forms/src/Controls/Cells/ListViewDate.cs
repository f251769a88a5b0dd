/*
 * Builds an event date row. A star-sized column stacks the course name in the bold font over the
 * day and the start date in the regular font, and a 30-unit column holds a 24-unit status image.
 * All the labels take the same TextColour, and a bottom divider spans both columns.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>Row template for an event date: its course, day, town and time, and a status icon.</summary>
    public class ListViewDate : ViewCell
    {
        public ListViewDate()
        {
            // A long course name is cut to one line with an ellipsis instead of wrapping.
            var course = new Label { FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation };
            course.SetBinding(Label.TextProperty, "CourseName");
            course.SetBinding(Label.TextColorProperty, "TextColour");
            course.SetBinding(Label.FontFamilyProperty, "TextFontFamilyBold");

            var day = new Label { FontSize = 12 };
            day.SetBinding(Label.TextProperty, "Day");
            day.SetBinding(Label.TextColorProperty, "TextColour");
            day.SetBinding(Label.FontFamilyProperty, "TextFontFamily");

            var start = new Label { FontSize = 12 };
            start.SetBinding(Label.TextProperty, "StartDate");
            start.SetBinding(Label.TextColorProperty, "TextColour");
            start.SetBinding(Label.FontFamilyProperty, "TextFontFamily");

            // CurrentEventStatus feeds Image.Source directly, so it must hold a value that
            // Image.Source accepts, such as an ImageSource.
            var status = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center };
            status.SetBinding(Image.SourceProperty, "CurrentEventStatus");

            var divider = new BoxView { HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            divider.SetBinding(BoxView.ColorProperty, "DividerColour");

            // The text stack has no position given, so it lands in column 0, while the status
            // image goes to column 1.
            var row = new Grid
            {
                Padding = new Thickness(10, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(30) }
                },
                Children =
                {
                    new StackLayout { Spacing = 2, Children = { course, day, start } },
                    { status, 1, 0 },
                    { divider, 0, 2, 0, 1 }
                }
            };
            row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = row;
        }
    }
}
