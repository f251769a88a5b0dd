/*
 * Stacks a header with the site name and course total, a 12-unit bar, and a divider. The item sets
 * the bar's proportions through Col1Width to Col4Width: with star widths 2*, 1*, 1* and 0, the
 * parts take half, a quarter, a quarter and nothing.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Row template for a site's stats: the site name and course total above a bar of four
    /// coloured parts sized by the item's column widths.
    /// </summary>
    public class ListViewSiteStats : ViewCell
    {
        public ListViewSiteStats()
        {
            var name = new Label { FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation };
            name.SetBinding(Label.TextProperty, "NameText");
            name.SetBinding(Label.TextColorProperty, "TextColour");

            var total = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.End };
            // The format adds the unit, so a TotalCourses of 12 shows as "12 courses".
            total.SetBinding(Label.TextProperty, new Binding("TotalCourses", stringFormat: "{0} courses"));
            total.SetBinding(Label.TextColorProperty, "TextColour");

            var bar = new Grid { ColumnSpacing = 0, HeightRequest = 12 };
            // Property names count from 1 but grid columns from 0, hence i - 1. ColumnSpacing 0
            // lets the parts touch as one bar.
            for (int i = 1; i <= 4; i++)
            {
                var column = new ColumnDefinition();
                column.SetBinding(ColumnDefinition.WidthProperty, $"Col{i}Width");
                bar.ColumnDefinitions.Add(column);
                var part = new BoxView();
                part.SetBinding(BoxView.ColorProperty, $"Col{i}Colour");
                bar.Children.Add(part, i - 1, 0);
            }

            var divider = new BoxView { HeightRequest = 1 };
            divider.SetBinding(BoxView.ColorProperty, "DividerColour");

            // Name and total share one grid cell, and the total's End alignment puts it at the
            // right.
            var row = new StackLayout
            {
                Padding = new Thickness(10, 8, 10, 0),
                Children = { new Grid { Children = { name, total } }, bar, divider }
            };
            row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColour");
            View = row;
        }
    }
}
