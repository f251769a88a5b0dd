/*
 * Builds a read-only detail page for a single achievement. The page is a grid split into two equal
 * halves: the top shows a badge image centred over a gift-backing picture, and the bottom shows
 * the name, the description and the lock state. Everything is built once in the constructor from
 * the AchievementItem passed in, so later changes to that item are not shown. Only Achieved == 1
 * counts as unlocked; any other value keeps the lock stamp and the "Locked" text.
 */
using Bravatec.Core.Models.Api.Misc;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AchievementIndividual : MenuContainerPage
    {
        private DataManager dataManager;
        private Options Options;
        /// <summary>
        /// The achievement being shown; it supplies the page title, the badge source and the lock
        /// text.
        /// </summary>
        private AchievementItem ai_Item;
        /// <summary>
        /// The constructor reads ai_Item.Name straight away, so a null achievement throws before
        /// any layout is built.
        /// </summary>
        public AchievementIndividual(DataManager dm, Options options, AchievementItem ai) : base(false)
        {
            dataManager = dm;
            Options = options;
            ai_Item = ai;

            this.Title = ai_Item.Name;
            Grid grid = new Grid();

            // Two equal star rows give the badge area and the details area half of the page height
            // each.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // A 3x3 grid with star rows and columns around an Auto centre cell; the centre cell
            // takes the badge's 170x170 request, and the star tracks share the remaining space
            // evenly, which keeps the badge centred.
            Grid g_Badge = new Grid();
            g_Badge.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_Badge.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Badge.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_Badge.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g_Badge.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            g_Badge.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });



            Image img_background = new Image()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.giftbacking.png"),
                Aspect = Aspect.AspectFill
            };
            Grid.SetColumnSpan(img_background, 3);

            Image img_Badge = new Image()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.PointsSystem.stamp_lock.png"),
                Aspect = Aspect.AspectFill,
                WidthRequest = 170,
                HeightRequest = 170
            };

            // When the achievement is achieved, the lock stamp is replaced by a remote icon whose
            // URI is the fixed prefix followed by CDN_Icon_Address; the string converts implicitly
            // to an ImageSource.
            if (ai_Item.Achieved == 1) { img_Badge.Source = "https://achievements-cdn.example/genericachievement/" + ai_Item.CDN_Icon_Address; }


            // The backing goes in cell (0,0) and the spans set below stretch it across all nine
            // cells; the badge is added after it, so it draws on top.
            g_Badge.Children.Add(img_background, 0, 0);
            g_Badge.Children.Add(img_Badge, 1, 1);
            Grid.SetColumnSpan(img_background, 3);
            Grid.SetRowSpan(img_background, 3);

            #region grid details
            // Rows: an Auto row for the title, then the description and the lock state share the
            // rest in a 2:1 ratio.
            Grid g_details = new Grid()
            {
                Padding = new Thickness(10, 20, 10, 20)
            };
            g_details.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_details.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
            g_details.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            Label lbl_Title = new FontLabel
            {
                Text = ai.Name,
                TextColor = Color.Black,
                FontSize = 28,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
            };
            Label lbl_Text = new Label
            {
                Text = ai.Description,
                TextColor = Color.Black,
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            // Uses the same Achieved == 1 test as the badge, so the text and the image always
            // agree.
            Label lbl_Achievement = new FontLabel
            {
                Text = ai_Item.Achieved == 1 ? "Unlocked" : "Locked",
                TextColor = Color.Black,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = options.PointsPageFontFamily,
            };

            // With no row or column given, the title goes into cell (0,0).
            g_details.Children.Add(lbl_Title);
            g_details.Children.Add(lbl_Text, 0, 1);
            g_details.Children.Add(lbl_Achievement, 0, 2);
            #endregion


            grid.Children.Add(g_Badge, 0, 0);
            grid.Children.Add(g_details, 0, 1);

            Content = grid;
        }
    }
}
