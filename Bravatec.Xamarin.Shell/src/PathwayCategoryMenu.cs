/*
 * Lays out the categories of a pathway folder as a two-column grid of tappable tiles. Each tile
 * pushes a PathwayCarousel limited to that folder, group and category onto the navigation of the
 * application's MainPage.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A tile per category of a pathway folder's items; a tapped category opens its items in the
    /// pathway carousel.
    /// </summary>
    public class PathwayCategoryMenu : MenuData
    {
        public PathwayCategoryMenu(DataManager dataManager, List<PathwayCategory> categories, PathwayFolder folder, Bravatec.Core.Models.Api.Pathway.Base group)
        {
            // Uses the folder's description, falling back to the group's when there is no folder.
            Title = folder?.Description ?? group.Description;
            BackgroundColor = dataManager.Options.PathwayBackgroundColor;
            Columns.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Columns.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Every row has the fixed height set in the options, so tiles keep the same size
            // whatever their label holds.
            RowTemplate = new RowDefinition { Height = new GridLength(dataManager.Options.PathwayGroupTemplateHeight, GridUnitType.Absolute) };
            Padding = 10;
            ColumnSpacing = 10;
            RowSpacing = 10;

            // Each tile captures its own category, so a tap opens the carousel for that category's
            // Id. Because completedOnly is false and the title is empty, the carousel shows done
            // and undone items under the folder or group description. Pushing through
            // Application.Current.MainPage relies on the signed-in navigation page being the
            // MainPage.
            Tiles = categories.Select(category => new MenuTile
            {
                IsButton = true,
                Token = category.Description,
                CanScroll = false,
                ButtonClickEvents = { (sender, e) => Application.Current.MainPage.Navigation.PushAsync(new PathwayCarousel(dataManager, folder, group, category.Id, false, "")) },
                Content = new Frame
                {
                    BackgroundColor = Color.White,
                    Content = new Label { Text = category.Description, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center }
                }
            }).ToList();
        }
    }
}
