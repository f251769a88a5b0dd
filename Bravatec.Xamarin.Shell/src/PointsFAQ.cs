/*
 * Shows a fixed FAQ page: a padded single-cell grid holds a vertical stack of a title and two
 * question-and-answer label pairs. All labels are black text in options.PointsPageFontFamily on a
 * white background. The text is constant and is built once in the constructor, and none of it is
 * read from the DataManager.
 */
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class PointsFAQ : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;
        public PointsFAQ(DataManager dm, Options options) : base(false)
        {
            this.dataManager = dm;
            this.Options = options;
            BackgroundColor = Color.White;
            this.Title = "FAQs";

            // Padding of 20 surrounds the content, and the single star row and column let the
            // stack fill the rest of the page.
            Grid grid = new Grid
            {
                Padding = 20
            };
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Spacing of 25 separates each label, including each question from its answer.
            StackLayout sl_stack = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 25,
            };

            Label lbl_title = new FontLabel()
            {
                Text = "Frequently Asked Questions",
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
            };

            Label lbl_Q2 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "What are Miles?",
            };

            Label lbl_A2 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "Miles are 'points' you can collect via unlocking achievements or by being gifted from other employees. ",
            };

            Label lbl_Q3 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "How do I use my Miles?",
            };

            Label lbl_A3 = new FontLabel()
            {
                TextColor = Color.Black,
                FontFamily = options.PointsPageFontFamily,
                Text = "You can click into the prizes section to see what you can get with your Miles. Each prize can only be collected once per staff.",
            };


            // The order in which the labels are added sets the order on screen: title, then each
            // question followed by its answer.
            sl_stack.Children.Add(lbl_title);
            sl_stack.Children.Add(lbl_Q2);
            sl_stack.Children.Add(lbl_A2);
            sl_stack.Children.Add(lbl_Q3);
            sl_stack.Children.Add(lbl_A3);

            grid.Children.Add(sl_stack, 0, 0);

            Content = grid;
        }
    }
}
