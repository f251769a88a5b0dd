/*
 * Draws one leaderboard row as a four-column grid: rank, circular profile picture, name above
 * site, and point total. Every value comes from a binding, so the cell shows data only once the
 * list sets its binding context to a row item.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Row of the user leaderboard: rank, picture, name and site, and points, bound to the row
    /// item's (a PointsTotal) RankOrder, ProfilePic, FullName, Site_Name and Total_Points, as the
    /// site leaderboard's row binds them.
    /// </summary>
    public class PointLeadersView : ViewCell
    {
        public PointLeadersView()
        {
            var grid = new Grid { Padding = new Thickness(10, 0), ColumnSpacing = 5 };
            // The fixed 35 and 40 unit columns keep rank and picture aligned across rows. The star
            // column takes the remaining width, and the points column sizes to its text.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var lbl_Rank = new Label { FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center };
            lbl_Rank.SetBinding(Label.TextProperty, "RankOrder");
            // The 36 unit picture fits inside its 40 unit column.
            var img_Profile = new CircleImage { HeightRequest = 36, WidthRequest = 36, Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.Center };
            img_Profile.SetBinding(Image.SourceProperty, "ProfilePic");
            // Long names and site names are cut at the end instead of wrapping, so each stays on
            // one line.
            var lbl_Name = new Label { FontSize = 14, LineBreakMode = LineBreakMode.TailTruncation };
            lbl_Name.SetBinding(Label.TextProperty, "FullName");
            var lbl_Site = new Label { FontSize = 11, LineBreakMode = LineBreakMode.TailTruncation };
            lbl_Site.SetBinding(Label.TextProperty, "Site_Name");
            var lbl_Points = new Label { FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
            lbl_Points.SetBinding(Label.TextProperty, "Total_Points");

            grid.Children.Add(lbl_Rank, 0, 0);
            grid.Children.Add(img_Profile, 1, 0);
            // Name and site share the third column as a stack with no gap between them.
            grid.Children.Add(new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center, Children = { lbl_Name, lbl_Site } }, 2, 0);
            grid.Children.Add(lbl_Points, 3, 0);
            View = grid;
        }
    }
}
