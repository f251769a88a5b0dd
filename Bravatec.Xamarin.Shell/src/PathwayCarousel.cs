/*
 * Builds a swipeable set of pages, one for each pathway item held in the data manager that belongs
 * to the given group and passes the optional folder, category and completion filters. Each page
 * shows the item's description, its alternative action and whether it is complete. When no item
 * passes the filters, a single message page is shown instead.
 */
using System.Linq;
using Xamarin.Forms;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Pages through the items of a pathway folder (optionally one category of them), one item
    /// per page with what it asks of the user and whether it is done.
    /// </summary>
    public class PathwayCarousel : CarouselPage
    {
        public PathwayCarousel(DataManager dataManager, PathwayFolder folder, Bravatec.Core.Models.Api.Pathway.Base group, int categoryId = -1, bool completedOnly = false, string title = "")
        {
            // An explicit title wins. Otherwise the folder's description is used, or the group's
            // when there is no folder. For example, with title "" and folder null, the group
            // description becomes the title.
            Title = string.IsNullOrEmpty(title) ? folder?.Description ?? group.Description : title;
            BackgroundColor = dataManager.Options.PathwayBackgroundColor;

            // Each filter is skipped when its argument is left at its default. A null folder takes
            // every folder of the group, a negative categoryId takes every category, and
            // completedOnly false takes both done and undone items. For example, categoryId -1
            // with completedOnly true yields the group's completed items in any category.
            var items = dataManager.l_PathwayItems.Where(i => i.Pathway_Group_Id == group.Id
                && (folder == null || i.Parent_Id == folder.Id)
                && (categoryId < 0 || i.Category_Id == categoryId)
                && (!completedOnly || i.ItemComplete));

            // The pages follow the order of l_PathwayItems, because Where keeps the source order.
            foreach (var item in items)
            {
                Children.Add(new ContentPage
                {
                    Title = item.Description,
                    Content = new StackLayout
                    {
                        Padding = 20,
                        Spacing = 15,
                        VerticalOptions = LayoutOptions.Center,
                        Children =
                        {
                            new Label { Text = item.Description, FontSize = dataManager.Options.LargeTextSize, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center },
                            new Label { Text = item.AlternativeAction, TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center },
                            new Label { Text = item.ItemComplete ? "Complete" : "Not complete", TextColor = dataManager.Options.DarkText, HorizontalTextAlignment = TextAlignment.Center }
                        }
                    }
                });
            }

            // An empty result still gets one page, which carries a message instead of an item.
            if (Children.Count == 0)
            {
                Children.Add(new ContentPage { Content = new Label { Text = "There is nothing in this folder yet", Margin = 20, HorizontalTextAlignment = TextAlignment.Center } });
            }
        }
    }
}
