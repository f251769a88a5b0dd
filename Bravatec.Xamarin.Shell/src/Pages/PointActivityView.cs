/*
 * Builds one list row as a three-column grid: a fixed 40-unit picture column, a star column
 * stacking three labels, and an auto-sized points column. The image and every label get their
 * values only by binding to the row's item.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Pages
{
    /// <summary>
    /// Row of the site activity list: the colleague's picture and name, what earned the miles and
    /// when, and the miles, bound to the row item's ProfilePic, UserName, PointAction, PointDate
    /// and PointValue.
    /// </summary>
    public class PointActivityView : ViewCell
    {
        public PointActivityView()
        {
            // Thickness(10, 5) pads 10 units left and right and 5 units top and bottom.
            var grid = new Grid { Padding = new Thickness(10, 5), ColumnSpacing = 10 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The auto column widens to fit the points text, and the star column takes whatever
            // width is left.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The 36-unit picture fits inside the 40-unit column; AspectFill crops the image
            // instead of stretching it.
            var img_Profile = new Image { HeightRequest = 36, WidthRequest = 36, Aspect = Aspect.AspectFill };
            img_Profile.SetBinding(Image.SourceProperty, "ProfilePic");
            var lbl_Name = new Label { FontAttributes = FontAttributes.Bold };
            lbl_Name.SetBinding(Label.TextProperty, "UserName");
            var lbl_Action = new Label { FontSize = 12 };
            lbl_Action.SetBinding(Label.TextProperty, "PointAction");
            var lbl_Date = new Label { FontSize = 11 };
            lbl_Date.SetBinding(Label.TextProperty, "PointDate");
            // Centred vertically so the points sit level with the middle of the three-line stack.
            var lbl_Points = new Label { FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center };
            lbl_Points.SetBinding(Label.TextProperty, "PointValue");

            grid.Children.Add(img_Profile, 0, 0);
            grid.Children.Add(new StackLayout { Spacing = 0, Children = { lbl_Name, lbl_Action, lbl_Date } }, 1, 0);
            grid.Children.Add(lbl_Points, 2, 0);
            View = grid;
        }
    }
}
