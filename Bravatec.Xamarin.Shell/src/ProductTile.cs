/*
 * Builds a detail page for one product tile: its logo, bold front title and back description,
 * stacked top to bottom in a three-row grid.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using ProductTiles = Bravatec.Core.Models.Sql.Tables.ProductTiles;

namespace Bravatec.Xamarin.Shell
{
    public class ProductTile : ContentPage
    {
        public ProductTile(DataManager dm, ProductTiles currentTile)
        {
            BackgroundColor = dm.Options.PageBackground;
            NavigationPage.SetHasBackButton(this, true);
            // The back button is always requested, while the navigation bar follows
            // ShowNavBarMenu.
            NavigationPage.SetHasNavigationBar(this, dm.Options.ShowNavBarMenu);

            Grid g_Main = new Grid() { Padding = 10 }; ;
            // All three rows size to their content. The logo is added without a position, so it
            // lands in row 0, column 0.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            g_Main.Children.Add(new CachedImageExtended()
            {
                Source = ImageSource.FromUri(new Uri(currentTile.InCourseLogoUrl)),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 150,
                WidthRequest = 150,
                Margin = 0,
                Aspect = Aspect.AspectFit,
            });

            g_Main.Children.Add(new FontLabel()
            {
                Text = currentTile.TitleFront,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = dm.Options.AlternativeTextOnDarkBackground,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = 15,
                Margin = new Thickness(0, 20),
            }, 0, 1);

            g_Main.Children.Add(new FontLabel()
            {
                Text = currentTile.BackDesc,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                TextColor = dm.Options.AlternativeTextOnDarkBackground,
                FontFamily = dm.Options.TextFamily,
                FontSize = 14,
                Margin = new Thickness(0, 20),
            }, 0, 2);

            Content = g_Main;
        }
    }
}
