/*
 * Renders one row of a site points leaderboard as a list cell, and also declares AchievementItems,
 * a plain data record. The cell builds its grid and labels once, in the constructor, and binds
 * each label by property name. Any object the list assigns as BindingContext therefore needs
 * RankOrder, Site_Name and Total_Points properties. The row shows rank, site name and total points
 * in three columns, with a thin divider along the bottom.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Plain property bag with no behaviour; Achieved is held as an int, not a bool.
    /// </summary>
    public class AchievementItems
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Value { get; set; }
        public string CDN_Icon_Address { get; set; }
        public int Achieved { get; set; }
    }

    public class PointLeadersSiteView : ViewCell
    {
        public PointLeadersSiteView()
        {
            Grid grid = new Grid
            {
                Padding = new Thickness(10, 0, 10, 0),
                ColumnSpacing = 0
            };

            // The rank gets a fixed 35 units, the points column sizes to its text, and the name
            // takes whatever width is left between them.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Absolute) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

            Label label_Number = new Label
            {
                FontSize = 17,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            Label label_Name = new Label
            {
                FontSize = 12,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Label label_Points = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = 17,
            };

            grid.Children.Add(label_Number, 0, 0);
            grid.Children.Add(label_Name, 1, 0);
            grid.Children.Add(label_Points, 2, 0);
            // The divider spans from column 0 to 3 and from row 0 to 1, so it runs under all three
            // labels. VerticalOptions End pins it to the bottom edge instead of stretching it over
            // the text.
            grid.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("CECECE"),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Fill
            }, 0, 3, 0, 1);

            // These paths resolve against the BindingContext when the list assigns one. An absent
            // or misspelled property leaves its label blank rather than throwing.
            label_Number.SetBinding(Label.TextProperty, "RankOrder");
            label_Name.SetBinding(Label.TextProperty, "Site_Name");
            label_Points.SetBinding(Label.TextProperty, "Total_Points");

            View = grid;
        }
    }
}
