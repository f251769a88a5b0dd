/*
 * Shows a fixed terms-and-conditions page: a padded single-cell grid holds a vertical stack of a
 * title and two terms labels. All labels are black text in options.PointsPageFontFamily on a white
 * background, built once in the constructor. It follows the same layout as the FAQ page, so
 * changes to spacing or fonts may need matching there.
 */
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class PointsTCs : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;
        public PointsTCs(DataManager dm, Options options) : base(false)
        {
            this.dataManager = dm;
            this.Options = options;
            BackgroundColor = Color.White;
            this.Title = "T&Cs";

            // Padding of 20 around a single star cell lets the stack take the full remaining page.
            Grid grid = new Grid
            {
                Padding = 20
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Spacing of 25 separates the title and each term.
            StackLayout sl_stack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 25,
            };

            Label lbl_Title = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "Terms & Conditions",
            };
            Label lbl_T1 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "All prizes can only be claimed once",
            };
            Label lbl_T2 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "Northwind Venues reserves the right to remove/cancel or change the value of the Miles at any point.",
            };

            // The order of adding sets the order on screen: the title first, then the terms.
            sl_stack.Children.Add(lbl_Title);
            sl_stack.Children.Add(lbl_T1);
            sl_stack.Children.Add(lbl_T2);

            grid.Children.Add(sl_stack, 0, 0);

            Content = grid;
        }
    }
}
