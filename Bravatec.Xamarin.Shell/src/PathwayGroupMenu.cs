/*
 * Builds a grid menu of pathway group tiles for one pathway and handles what happens when a tile
 * is tapped. The constructor lays out a two-column grid and a header showing the pathway icon and
 * description, then registers an appear handler. Only when the menu appears does it capture the
 * hosting Menu, call the dependency endpoint and build the tiles, because CreateTiles needs that
 * Menu. Each tile's click handler locks the current page, loads the pathway's items and categories
 * into the shared DataManager on a background task, preloads data per action type, and then pushes
 * a category menu, a carousel or a folder menu. NavigatePage is a separate helper that unwinds the
 * navigation stack back to the menu before pushing a page.
 */
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Grid = Xamarin.Forms.Grid;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using SlideOverKit;
using System.Linq;
using FFImageLoading.Forms;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Menu data for a pathway's groups. It is both the layout description handed to the hosting
    /// Menu and the owner of the tile click logic, and it reads and writes shared lists on the
    /// DataManager held in dm.
    /// </summary>
    public class PathwayGroupMenu : MenuData
    {
        /// <summary>
        /// Shared DataManager. The click handlers overwrite its pathway item, category, product,
        /// event and assignment lists, so those lists reflect whichever tile was tapped last.
        /// </summary>
        public DataManager dm;
        /// <summary>
        /// Hosting Menu captured from the appear event; CreateTiles does nothing while it is null.
        /// </summary>
        private Bravatec.Xamarin.Forms.Menu.Menu _currentMenu;
        /// <summary>
        /// Pathway whose id goes into the items and categories request URLs and whose description
        /// titles the header.
        /// </summary>
        private GetPathwayResult gpr_Current;
        /// <summary>
        /// One original Action string per distinct AlternativeAction. It is rebuilt on every tile
        /// tap, drives the preload loop and is handed to PathwayFolderMenu.
        /// </summary>
        public List<string> l_ActionTypes = new List<string>();
        /// <summary>
        /// Page the user is looking at. It is null when there is no main page or the page has no
        /// navigation, the main page itself when the navigation stack is empty, and otherwise the
        /// page on top of the stack. The click handlers dim and disable this page while they load,
        /// and read its IsEnabled to ignore taps made during a load.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                var page = Application.Current.MainPage;

                if (page == null)
                    return null;

                var navigation = page.Navigation;

                if (navigation == null)
                    return null;

                if (navigation.NavigationStack == null || navigation.NavigationStack.Count == 0)
                    return page;

                return navigation.NavigationStack.LastOrDefault();
            }
        }
        private ActivityIndicator ai_Loader;
        /// <summary>
        /// Event configuration from the last successful events config request, kept on this
        /// instance rather than on the DataManager.
        /// </summary>
        private List<Bravatec.Xamarin.Forms.EventConfig> l_CurrentEventConfig = new List<Bravatec.Xamarin.Forms.EventConfig>();
        /// <summary>
        /// Header grid with the pathway icon in a fixed 60-unit row and the pathway description
        /// below it. CreateTiles appends a third row with a notice when no tiles are shown.
        /// </summary>
        private Grid g_BackNav;
        /// <summary>
        /// Sets up only the layout and the header here; the tiles are built later by the appear
        /// handler registered at the end.
        /// </summary>
        public PathwayGroupMenu(DataManager dataManager, GetPathwayResult pathway, List<PathwayGroups> l_Groups) : base()
        {
            dm = dataManager;
            gpr_Current = pathway;

            this.Title = "";
            this.HasNavigationBar = true;
            this.HasFooter = false;
            this.BackgroundColor = dm.Options.PathwayBackgroundColor;

            // Rows needed for two tiles per row, with halves rounded up. For example, 5 groups
            // gives 2.5, which rounds away from zero to 3 rows; 4 groups gives 2 rows, and no
            // groups gives 0.
            decimal tempLoop = Math.Round((decimal)l_Groups.Count / 2, 0, MidpointRounding.AwayFromZero);

            ai_Loader = new ActivityIndicator { HeightRequest = 25, WidthRequest = 25, IsRunning = true, IsVisible = false, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = dm.Options.ActivityIndicatorColor };

            this.Columns.Add(new ColumnDefinition {
                Width = new GridLength(1, GridUnitType.Star)
            });
            this.Columns.Add(new ColumnDefinition {
                Width = new GridLength(1, GridUnitType.Star)
            });
            for (decimal i = 0; i < tempLoop; i++)
            {
                this.Rows.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
            }
            // Row template with an absolute height from PathwayGroupTemplateHeight, the same value
            // CreateTileContent uses to size tile images.
            this.RowTemplate = new RowDefinition
            {
                Height = new GridLength(dataManager.Options.PathwayGroupTemplateHeight, GridUnitType.Absolute)
            };
            this.Margin = 0;
            this.Padding = 10;
            this.ColumnSpacing = 10;
            this.RowSpacing = 10;
            this.RenderOnCreation = false;
            // The background image is set only when the options supply one.
            if(dataManager.Options.PathwayBackgroundImage != null)
            {
                this.BackgroundImage = dataManager.Options.PathwayBackgroundImage;
            }

            g_BackNav = new Grid { HeightRequest = 100, };
            g_BackNav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            g_BackNav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The icon sits in row 0 with wide side margins, so it stays narrow and centred; the
            // description label goes in row 1.
            g_BackNav.Children.Add(new Image { Source = dataManager.Options.PathwayIcon, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.CenterAndExpand, Aspect = Aspect.AspectFit, Margin = new Thickness(100, 15, 100, 0), HeightRequest = 60 });
            g_BackNav.Children.Add(new Label { Text = pathway.Description, Margin = new Thickness(25, 0), FontSize = dataManager.Options.LargeTextSize + 4, TextColor = dataManager.Options.PathwayBackNavColour, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily }, 0, 1);

            this.HasHeader = true;
            // Header height matches g_BackNav's requested 100; CreateTiles raises it to 200 when
            // it adds the empty-state notice.
            this.HeaderRow = new RowDefinition { Height = 100 };
            this.FixedHeader = true;
            this.Header = g_BackNav;



            // Runs when the menu appears. It stores the hosting Menu first, because CreateTiles
            // returns early without it.
            this.AppearEventHandlers.Add((sender, e) =>
            {
                this._currentMenu = e.Menu;

                // Pairs each group id with the ViewGet log type to form the dependency request
                // payload. For example, groups 7 and 9 give (7, ViewGet) and (9, ViewGet).
                var l_Objects = new List<KeyValuePair<int, int>>();

                for(int i = 0; i < l_Groups.Count; i++)
                {
                    l_Objects.Add(new KeyValuePair<int, int>(l_Groups[i].Group_Id, ((int)Bravatec.Xamarin.Forms.LogType.ViewGet)));
                }

                // Blocks the appear handler until the dependency call finishes, so the tiles are
                // only built afterwards.
                var task_Dependency = Task.Run(async () => await dm.api.CallApiAsync<List<Generic_Dependency>>("/v1/pathway/Dependency", RequestMethod.Get, l_Objects)).Result;

                CreateTiles(l_Groups);
                
            });
        }

        /// <summary>
        /// Turns the groups into tiles and hands this data to the hosting Menu for layout. It must
        /// run after the appear handler has stored the Menu, otherwise it returns without doing
        /// anything.
        /// </summary>
        private void CreateTiles(List<PathwayGroups> l_Groups)
        {
            if(this._currentMenu == null)
            {
                return;
            }

            List<MenuTile> l_Tiles = new List<MenuTile>();

            foreach(PathwayGroups group in l_Groups)
            {
                // When a multi-level configuration entry for Pathway_Path_Hide_Restricted_Pwy has
                // the value "1", groups the user is not a member of get no tile. Otherwise they
                // still get a tile, which CreateTileContent shows faded.
                if(dm.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == (int)Bravatec.Xamarin.Forms.Generic_Configuration_Key.Pathway_Path_Hide_Restricted_Pwy && c.Value == "1") > 0)
                {
                    if(!group.IsUserMember)
                    {
                        continue;
                    }
                }

                l_Tiles.Add(LayoutTile(this, group, group.IsUserMember));

            }
            // These tiles replace any from an earlier appearance instead of being added to them.
            this.Tiles = l_Tiles;

            // With no visible tiles, the header is made taller and gets a notice in a new third
            // row, since the grid itself would be empty.
            if(l_Tiles.Count == 0)
            {
                this.HeaderRow = new RowDefinition { Height = 200 };
                this.g_BackNav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                this.g_BackNav.Children.Add(new Label { Text = "No groups have been assigned", Margin = new Thickness(25, 0), FontSize = 20, TextColor = dm.Options.PathwayBackNavColour, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dm.Options.TextFamily }, 0, 2);
            }

            // The Menu receives this data before the page is set up and laid out, and the three
            // calls run in this order.
            this._currentMenu.MenuData = this;
            Bravatec.Xamarin.Forms.Menu.MenuContainerPage.SetupPage(this._currentMenu, dm.Options, this, dm);
            this._currentMenu.CreateMenuLayout();
        }

        /// <summary>
        /// Builds one button tile for a group. Its Token is the group description, its click
        /// handler comes from GenerateButtonClicks and its content comes from CreateTileContent,
        /// which fades the tile when IsMember is false.
        /// </summary>
        public MenuTile LayoutTile(PathwayGroupMenu layout, PathwayGroups tileName, bool IsMember)
        {

            var tileColor = Color.White;

            var newTile = new MenuTile
            {
                IsButton = true,
                Token = tileName.Description,
                ButtonClickEvents = GenerateButtonClicks(tileName, layout),
                CanScroll = false,
                IsVisible = true
            };

            newTile.Content = CreateTileContent(newTile, tileName, tileColor, tileName.Description, IsMember, dm.Options);

            return newTile;
        }

        /// <summary>
        /// Returns a single click handler for a group tile. The handler checks and locks the
        /// current page on the main thread, then runs the API calls on a background task. Every
        /// route that finishes or fails sets the page back to enabled and full opacity.
        /// </summary>
        public List<EventHandler> GenerateButtonClicks(PathwayGroups tileName, PathwayGroupMenu layout)
        {
            return new List<EventHandler>
            {

                (sender, e) =>
                {

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Guards against repeated taps. While a load runs the page stays disabled,
                        // so further taps do nothing until a route below enables it again.
                        if (PathwayGroupMenu.CurrentPage.IsEnabled)
                        {
                            dm.RecordActivity(EventHub.ButtonClickId, "Menu Button - " + tileName.Description);
                            PathwayGroupMenu.CurrentPage.IsEnabled = false;
                            PathwayGroupMenu.CurrentPage.Opacity = 0.7;

                            Task.Run(async () =>
                            {
                                try
                                {
                                    // Item2 of the API result holds the data; Item1 is the success
                                    // flag checked further down for courses and events.
                                    var defaultPaths = (await dm.api.CallApiAsync<List<PathwayItem>>("/v1/pathway/Items?pathwayId=" + gpr_Current.Id, RequestMethod.Get)).Item2;

                                    // The shared list is cleared and then replaced by the list for
                                    // this pathway.
                                    dm.l_PathwayItems.Clear();
                                    dm.l_PathwayItems = defaultPaths;

                                    foreach (var item in dm.l_PathwayItems)
                                    {
                                        // AlternativeAction gathers actions that share a display
                                        // category. Actions not listed in the switch keep their
                                        // own name.
                                        item.AlternativeAction = item.Action;

                                        switch (item.Action)
                                        {
                                            case "Custom Elearning":
                                                item.AlternativeAction = "Elearning";
                                                break;
                                            case "AuthorisationGroups":
                                                item.AlternativeAction = "Authorisations";
                                                break;
                                            case "Resource Non Mandatory":
                                                item.AlternativeAction = "Resource";
                                                break;
                                            case "Label":
                                                item.AlternativeAction = "Read Only";
                                                break;
                                            case "NavigateNewWindowWithSSO":
                                                item.AlternativeAction = "External Links";
                                                break;
                                        }

                                    }

                                    // Keeps the first original Action of each AlternativeAction
                                    // group. For example, items with "Custom Elearning" and
                                    // "Elearning" yield only one entry, whichever comes first in
                                    // the list. The preload loop and the timer below both depend
                                    // on the length of this list.
                                    this.l_ActionTypes = dm.l_PathwayItems.GroupBy(g => g.AlternativeAction).Select(s => s.First().Action).ToList();

                                    try
                                    {
                                        var categories = (await dm.api.CallApiAsync<List<PathwayCategory>>("/v1/pathway/Categories?pathwayId=" + gpr_Current.Id, RequestMethod.Get)).Item2;

                                        dm.l_PathwayCategories = categories;

                                        // Exactly one folder for this group leads to the category
                                        // or carousel route. Zero or several folders fall through
                                        // to the folder menu below.
                                        if (dm.l_PathwayFolders.Count(c => c.Pathway_Group_Id == tileName.Id) == 1)
                                        {
                                            var pf = dm.l_PathwayFolders.First(c => c.Pathway_Group_Id == tileName.Id);

                                            // If any items sit directly under the group (Parent_Id
                                            // equal to the group id) and carry a category, the
                                            // user goes to a category menu instead of the
                                            // carousel.
                                            if (dm.l_PathwayItems.Where(w => w.Pathway_Group_Id == tileName.Id && w.Parent_Id == tileName.Id && w.Category_Id.HasValue).ToList().Count > 0)
                                            {
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    // Collects the distinct category ids among those
                                                    // items, then picks the matching categories from the
                                                    // list just loaded. For example, items in categories
                                                    // 3, 3 and 5 give [3, 5].
                                                    var l_PCIds = dm.l_PathwayItems.Where(w => w.Pathway_Group_Id == tileName.Id && w.Parent_Id == tileName.Id && w.Category_Id.HasValue).GroupBy(g => g.Category_Id).Select(s => s.First().Category_Id.Value).ToList();
                                                    var pc = dm.l_PathwayCategories.Where(w => l_PCIds.Contains(w.Id)).ToList();
                                                    PathwayGroupMenu.CurrentPage.IsEnabled = true;
                                                    PathwayGroupMenu.CurrentPage.Opacity = 1;
                                                    Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayCategoryMenu(dm, pc, pf, tileName), dm));

                                                });

                                                // Leaves the background task; the navigation happens
                                                // in the main-thread callback queued above.
                                                return;
                                            }
                                            else
                                            {
                                                // Stops products from being requested twice in one
                                                // pass. It stays true if the request fails and is
                                                // cleared once the products of a successful response
                                                // have been added.
                                                bool b_GettingProds = false;

                                                // Counts the action types the loop has handled.
                                                // Every case adds exactly one, including the Event
                                                // case's early continues, so after the loop the
                                                // count equals l_ActionTypes.Count.
                                                var i_TypesCalled = 0;

                                                foreach (string action in l_ActionTypes)
                                                {
                                                    switch (action)
                                                    {
                                                        case "Resource":

                                                            // Resource and Resource Category make the same
                                                            // request and both overwrite l_ResourceIdsViewed,
                                                            // using an empty list when no data comes back.
                                                            var resourceIds = Task.Run(async () => await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>("/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.Get)).Result.Item2;
                                                            dm.l_ResourceIdsViewed = resourceIds ?? new List<GetMultiUserResourcesViewedResult>();
                                                            i_TypesCalled++;

                                                            break;

                                                        case "Resource Category":

                                                            var resourceCatIds = Task.Run(async () => await dm.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>("/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.Get)).Result.Item2;
                                                            dm.l_ResourceIdsViewed = resourceCatIds ?? new List<GetMultiUserResourcesViewedResult>();
                                                            i_TypesCalled++;

                                                            break;

                                                        case "Elearning":
                                                        case "Custom Elearning":

                                                            // Products are fetched only when the shared list is
                                                            // null or empty. A list already filled by an earlier
                                                            // tap is reused as it is.
                                                            if (dm.l_PathwayValidProducts == null || (dm.l_PathwayValidProducts.Count == 0 && !b_GettingProds))
                                                            {
                                                                // get products and custom courses
                                                                b_GettingProds = true;
                                                                if (dm.l_PathwayValidProducts == null)
                                                                {
                                                                    dm.l_PathwayValidProducts = new List<ValidProduct>();
                                                                }
                                                                var _ret = await dm.api.CallApiAsync<ParentMultiUsersCourses>("/v1/courses/CoursesAndCustomCourseAssigned", RequestMethod.Get);

                                                                var success = _ret.Item1;
                                                                var results = _ret.Item2;

                                                                if (success)
                                                                {
                                                                    foreach (var product in results.l_Products)
                                                                    {
                                                                        // Products already present by ProductId are not
                                                                        // added again; product entries use CustomCourseId 0.
                                                                        if (dm.l_PathwayValidProducts.Count(c => c.ProductId == product.ProductId) == 0)
                                                                        {
                                                                            // PercentageComplete is rounded to a whole number
                                                                            // with Math.Round's default banker's rounding, then
                                                                            // parsed back as an int. For example, 42.6 becomes
                                                                            // 43 and 42.5 becomes 42.
                                                                            dm.l_PathwayValidProducts.Add(new ValidProduct { ProductId = product.ProductId, CustomCourseId = 0, CurrentStatus = product.CurrentStatus, PercentageComplete = int.Parse(Math.Round(product.PercentageComplete, 0).ToString()) });
                                                                        }
                                                                    }

                                                                    b_GettingProds = false;

                                                                    foreach (var custom in results.l_CustomCourses)
                                                                    {
                                                                        // Custom courses are deduplicated by CustomCourseId
                                                                        // and stored with ProductId 0; a missing percentage
                                                                        // counts as 0.
                                                                        if (dm.l_PathwayValidProducts.Count(c => c.CustomCourseId == custom.CustomCoursesId) == 0)
                                                                        {
                                                                            dm.l_PathwayValidProducts.Add(new ValidProduct { ProductId = 0, CustomCourseId = custom.CustomCoursesId, CurrentStatus = custom.CurrentStatus, PercentageComplete = int.Parse(Math.Round(custom.PercentageComplete.HasValue ? custom.PercentageComplete.Value : 0, 0).ToString()) });
                                                                        }
                                                                    }

                                                                }

                                                                // Counted whether or not the request succeeded.
                                                                i_TypesCalled++;
                                                            }
                                                            else
                                                            {
                                                                i_TypesCalled++;
                                                            }

                                                            break;

                                                        case "Event":
                                                            // Events need two requests: the configuration,
                                                            // stored on this instance, and the passed courses,
                                                            // stored on the DataManager. The second request is
                                                            // made only when the first succeeds.
                                                            var eventConfigs = await dm.api.CallApiAsync<List<Bravatec.Xamarin.Forms.EventConfig>>("/v1/events/Config", RequestMethod.Get);

                                                            // On a failed request this action type is counted
                                                            // and the loop moves to the next one.
                                                            if (!eventConfigs.Item1)
                                                            {
                                                                i_TypesCalled++;
                                                                continue;
                                                            }

                                                            l_CurrentEventConfig = eventConfigs.Item2;

                                                            var eventCourses = await dm.api.CallApiAsync<List<CreateEventCoursesNamesResult>>("/v1/events/EventsPassed", RequestMethod.Get);

                                                            if (!eventCourses.Item1)
                                                            {
                                                                i_TypesCalled++;
                                                                continue;
                                                            }

                                                            dm.l_EventCourseNamesPassed = eventCourses.Item2;

                                                            i_TypesCalled++;

                                                            break;

                                                        case "Authorisations":

                                                            // Assignments are requested only when none are
                                                            // loaded; a null response leaves the existing value
                                                            // in place.
                                                            if (dm.l_UserAssigns == null || dm.l_UserAssigns.Count == 0)
                                                            {
                                                                var assigns = Task.Run(async () => await dm.api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns", RequestMethod.Get)).Result.Item2;
                                                                if (assigns != null)
                                                                {
                                                                    dm.l_UserAssigns = assigns.l_AuthAssigns;
                                                                }
                                                            }


                                                            i_TypesCalled++;

                                                            break;

                                                        // Appraisals and the action types below need no
                                                        // preloading and are only counted.
                                                        case "Appraisals":

                                                            i_TypesCalled++;

                                                            break;

                                                        case "AuthorisationGroups":


                                                            i_TypesCalled++;

                                                            break;

                                                        case "Label":
                                                            i_TypesCalled++;

                                                            break;

                                                        case "Navigate":
                                                        case "Generic Survey":
                                                        case "Navigate New Window":
                                                        case "Resource Non Mandatory":


                                                            i_TypesCalled++;

                                                            break;

                                                        default:
                                                            i_TypesCalled++;

                                                            break;
                                                    }
                                                }

                                                // Polls every half second until every action type
                                                // has been counted, then pushes the carousel for the
                                                // single folder and stops the timer by returning
                                                // false. The loop above awaits each request in turn,
                                                // so the count is already complete when the timer
                                                // starts and the first tick navigates.
                                                Device.StartTimer(TimeSpan.FromSeconds(.5), () =>
                                                {
                                                    if (i_TypesCalled < l_ActionTypes.Count)
                                                    {
                                                        return true;
                                                    }

                                                    Page page = null;


                                                    page = new PathwayCarousel(dm, pf, tileName);
                                                    PathwayGroupMenu.CurrentPage.IsEnabled = true;
                                                    PathwayGroupMenu.CurrentPage.Opacity = 1;
                                                    Application.Current.MainPage.Navigation.PushAsync(page);
                                                    return false;
                                                });


                                            }

                                            // The single-folder case ends here; the folder-menu
                                            // navigation below applies only to groups with zero or
                                            // several folders.
                                            return;


                                        }

                                        // Sets the page back to normal before pushing the folder
                                        // menu for this group.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                        PathwayGroupMenu.CurrentPage.IsEnabled = true;
                                        PathwayGroupMenu.CurrentPage.Opacity = 1;

                                        // Root folders of the group. When there is exactly one, it
                                        // is passed as onlyRootFolder; otherwise null is passed.
                                        var pFolders = dm.l_PathwayFolders.Where(w => w.Pathway_Group_Id == tileName.Id && w.Parent_Id == null).ToList();

                                        PathwayFolder onlyRootFolder = null;

                                        if(pFolders.Count == 1)
                                        {
                                            onlyRootFolder = pFolders[0];
                                        }

                                        Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayFolderMenu(dm, l_ActionTypes, tileName, onlyRootFolder), dm));
                                        dm.RecordActivity(Bravatec.Xamarin.Forms.EventHub.ButtonClickId, "Menu Button - Pathway Folder");
                                        });
                                    }
                                    catch
                                    {
                                        // A failure after the items were loaded, whether in the
                                        // category request or the preload loop, only sets the page
                                        // back to normal; no navigation follows.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            PathwayGroupMenu.CurrentPage.IsEnabled = true;
                                            PathwayGroupMenu.CurrentPage.Opacity = 1;
                                            return;
                                        });

                                        return;
                                    }
                                }
                                catch
                                {
                                    // A failure while loading the pathway items also just sets the
                                    // page back to normal.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        PathwayGroupMenu.CurrentPage.IsEnabled = true;
                                        PathwayGroupMenu.CurrentPage.Opacity = 1;
                                    });
                                }


                            });

                        }
                    });
                }

            };
        }

        /// <summary>
        /// Builds the visual content of a tile: a grid split 6:3 between the image area and the
        /// title row, wrapped in a frame. The grid is drawn at half opacity when the user is not a
        /// member.
        /// </summary>
        public Frame CreateTileContent(MenuTile tile, PathwayGroups tileName, Color color, string id, bool IsMember, Options options)
        {
            var g = new Grid
            {
                Margin = 0,
                BackgroundColor = options.MainPathwayBGColor,
                RowSpacing = 0,
                RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(6, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(3, GridUnitType.Star) },
                    },
                        ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };

            // A configured background image spans both rows. Without one, a disabled transparent
            // button fills the same span.
            if(options.PathwayFolderIconBackground != null)
            {
                g.Children.Add(new CachedImage { Source = options.PathwayFolderIconBackground, HeightRequest = options.PathwayGroupTemplateHeight, WidthRequest = options.PathwayGroupTemplateHeight, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Aspect = Aspect.Fill }, 0, 1, 0, 2);
            }
            else
            {
                g.Children.Add(new Button { FontFamily =  options.TextFamily, BackgroundColor = Color.Transparent, ClassId = "colorView", CornerRadius = 0, IsEnabled = false, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand }, 0, 1, 0, 2);
            }

            PathwayIcon pi = null;

            // Without a configured tile icon, the icon comes from the group's first root folder,
            // whose Icon_Id is looked up in dm.l_PathwayIcons. When no match is found, pi stays
            // null and the image gets no source.
            if(options.PathwayGroupTileIcon == null)
            {
                var pf = dm.l_PathwayFolders.FirstOrDefault(f => f.Pathway_Group_Id == tileName.Id && f.Parent_Id == null);

                pi = dm.l_PathwayIcons.FirstOrDefault(f => f.Id == pf?.Icon_Id);
            }

            // Added without a row, so the icon sits in row 0 above the title.
            g.Children.Add(new CachedImage { Source = options.PathwayGroupTileIcon != null ? options.PathwayGroupTileIcon : pi?.CDN_Address, HeightRequest = options.PathwayGroupTemplateHeight, WidthRequest = options.PathwayGroupTemplateHeight, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
            if (!IsMember)
            {
                g.Opacity = 0.5;
            }

            // The title drops every occurrence of the branding name and is upper-cased. For
            // example, "Brand Induction" with BrandingName "Brand" becomes " INDUCTION".
            // String.Replace rejects a null or empty search value, so BrandingName must be set.
            g.Children.Add(new Label { Text = tileName.Description.Replace(options.BrandingName, "").ToUpper(), Margin = new Thickness(2, 5, 2, 0), ClassId = id, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, TextColor = options.DarkText, FontSize = options.PrimaryTextSize, FontFamily = options.TextFamily, LineBreakMode = LineBreakMode.WordWrap }, 0, 1);

            // The frame gives the tile its margin, fixed light background and optional shadow
            // around the grid.
            var frame = new Frame
            {
                HasShadow = dm.Options.PathwayGroupMenuTileShadow,
                Margin = 6,
                BackgroundColor = Color.FromHex("FAFAFA"),
                Padding = 0,
                Content = g
            };

            return frame;
        }

        /// <summary>
        /// Unwinds the navigation stack back to MenuInstance and pushes the given page on top, all
        /// on the main thread; a null page does nothing. For example, with a stack of root,
        /// MenuInstance, A and B, the copy minus the root and reversed is B, A, MenuInstance. B and
        /// A are popped, the loop stops at MenuInstance, and the page is pushed above it. If
        /// MenuInstance is null, every page except the root is popped.
        /// </summary>
        public void NavigatePage(Page page)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if(page == null)
                {
                    return;
                }

                // Works on a copy, because popping changes the live stack while the loop runs.
                var navStack = PathwayGroupMenu.CurrentPage.Navigation.NavigationStack.ToList();

                if (navStack.Count > 1)
                {
                    // The root page is removed from the copy so it is never popped, and reversing
                    // puts the top page first.
                    navStack.RemoveAt(0);
                    navStack.Reverse();
                    foreach (var p in navStack)
                    {
                        if (this.MenuInstance != null)
                        {
                            if (p == this.MenuInstance)
                            {
                                break;
                            }
                        }

                        // Pops without animation so the pages disappear at once; only the final
                        // push is animated.
                        await p.Navigation.PopAsync(false);
                    }
                }

                await PathwayGroupMenu.CurrentPage.Navigation.PushAsync(page, true);
            });
        }
    }
}
