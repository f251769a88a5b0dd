/*
 * Builds one events-list row as a vertical stack of a date header and an event grid, shown by the
 * item's ShowDate and ShowDefault flags so that one template serves both header rows and event
 * rows. The event grid puts a coloured state dot, the time taken from EventDate, and a stack of
 * course, venue and CurrentFilter text in three columns, and the middle column's width is bound to
 * firstWidthColumn.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Row template for the events list: either a date header (ShowDate) or an event (ShowDefault)
    /// with its status dot, time, course, venue and status.
    /// </summary>
    public class ListViewEvents : ViewCell
    {
        public ListViewEvents()
        {
            var header = new Label { FontSize = 16, Margin = new Thickness(10, 10, 10, 2) };
            // The header and the time label read the same EventDate: the header shows the full
            // date, and the time label shows only the 24-hour hours and minutes.
            header.SetBinding(Label.TextProperty, new Binding("EventDate", stringFormat: "{0:dddd d MMMM yyyy}"));
            header.SetBinding(Label.TextColorProperty, "TextColor");
            header.SetBinding(Label.FontFamilyProperty, "TextFontFamilyBold");
            header.SetBinding(VisualElement.IsVisibleProperty, "ShowDate");
            // The list's closing blank row has no date (default): nothing is written on it.
            header.Triggers.Add(new DataTrigger(typeof(Label))
            {
                Binding = new Binding("EventDate"),
                Value = default(System.DateTime),
                Setters = { new Setter { Property = VisualElement.IsVisibleProperty, Value = false } }
            });

            // A 10-unit box with CornerRadius 5, half its side, draws as a filled circle.
            var dot = new BoxView { WidthRequest = 10, HeightRequest = 10, CornerRadius = 5, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            dot.SetBinding(BoxView.ColorProperty, "StateColor");

            var time = new Label { FontSize = 12, VerticalOptions = LayoutOptions.Center };
            time.SetBinding(Label.TextProperty, new Binding("EventDate", stringFormat: "{0:HH:mm}"));

            var course = new Label { FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation };
            course.SetBinding(Label.TextProperty, "CourseName");
            course.SetBinding(Label.FontFamilyProperty, "TextFontFamilyBold");

            var venue = new Label { FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation };
            venue.SetBinding(Label.TextProperty, "VenueName");

            var status = new Label { FontSize = 12 };
            status.SetBinding(Label.TextProperty, "CurrentFilter");

            // All four labels share TextColor; the course label keeps its bold font from above,
            // and the other three get TextFontFamily.
            foreach (var label in new[] { time, course, venue, status })
            {
                label.SetBinding(Label.TextColorProperty, "TextColor");
                if (label != course)
                {
                    label.SetBinding(Label.FontFamilyProperty, "TextFontFamily");
                }
            }

            // 50 units is the width set before binding; the binding then takes it from
            // firstWidthColumn, which must be a GridLength.
            var dateColumn = new ColumnDefinition { Width = new GridLength(50) };
            dateColumn.SetBinding(ColumnDefinition.WidthProperty, "firstWidthColumn");

            // Unlike the other row templates, this divider has a fixed light-grey colour rather
            // than a bound one.
            var divider = new BoxView { HeightRequest = 1, Color = Color.FromHex("F0F0F0"), VerticalOptions = LayoutOptions.End };

            var eventRow = new Grid
            {
                Padding = new Thickness(0, 5),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    dateColumn,
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Children =
                {
                    dot,
                    { time, 1, 0 },
                    { new StackLayout { Spacing = 2, Children = { course, venue, status } }, 2, 0 },
                    { divider, 0, 3, 0, 1 }
                }
            };
            // Hidden on header rows, so that only the date header shows.
            eventRow.SetBinding(VisualElement.IsVisibleProperty, "ShowDefault");

            var row = new StackLayout { Spacing = 0, Children = { header, eventRow } };
            // The background is set on the outer stack, so it covers the header and the event grid
            // alike.
            row.SetBinding(VisualElement.BackgroundColorProperty, "GridBackgroundColor");
            View = row;
        }
    }
}
