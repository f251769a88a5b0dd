/*
 * Shows the current user's career pathways and, when one is picked, loads that pathway's groups,
 * folders, icons, items and categories into the shared DataManager before pushing the next page.
 * The constructor builds a layered grid and starts GetPathwayResult without awaiting it. That
 * method fetches the pathways and welcome-video configuration, then either opens the only pathway
 * directly or draws one tile per pathway through DrawPathways. A tap on a tile goes to
 * Tap_Pathway_Tapped, which marks the page busy and calls GetPathwayData. GetPathwayData chains
 * API calls, each run only if the previous one succeeded, and then chooses between a category
 * menu, a carousel and a generic folder view. The activity indicator's visibility serves as the
 * busy flag that blocks repeat taps, and the branches of GetPathwayData hide it again and
 * re-enable the body.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PathwayCollection = Bravatec.Core.Models.Api.Pathway.PathwayCollection;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
using PathwayGroupCollection = Bravatec.Core.Models.Api.Pathway.PathwayGroupCollection;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    public partial class PathwayMenu : MenuContainerPage
    {
        /// <summary>
        /// Shared store for API access, options and user data; GetPathwayData writes the pathway
        /// folders, icons, items, categories and preloaded lookups into it so that the pages pushed
        /// from here can read them.
        /// </summary>
        DataManager dataManager;
        /// <summary>
        /// Filled by GetPathwayResult; DrawPathways draws one tile per entry, and
        /// Tap_Pathway_Tapped looks the tapped pathway up here by Id.
        /// </summary>
        List<Bravatec.Core.Models.Api.Pathway.Pathway> l_pathways = new List<Bravatec.Core.Models.Api.Pathway.Pathway>();
        /// <summary>
        /// Configuration rows from the generic-config call; when a folder view is opened, the last
        /// row whose Parent_Id equals the pathway Id is passed on as its welcome entry.
        /// </summary>
        List<Xamarin.Forms.Generic_Configuration> l_WelcomeVideos = new List<Generic_Configuration>();
        List<GetPathwayResult> l_PathwaysToDraw = new List<GetPathwayResult>();
        StackLayout sl_Body;
        /// <summary>
        /// Besides showing progress, its IsVisible value is the busy flag that Tap_Pathway_Tapped
        /// checks before it starts a load.
        /// </summary>
        ActivityIndicator ai_Loader;

        public PathwayMenu(DataManager dm) : base(false)
        {
            this.dataManager = dm;
            BackgroundColor = dm.Options.PageBackground;

            NavigationPage.SetHasBackButton(this, true);
            NavigationPage.SetHasNavigationBar(this, true);

            // Outer layout with one full-width column and three rows: a zero-height row, an
            // 80-unit header and a star-sized body that takes the rest.
            var l_Grid = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            l_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, GridUnitType.Star) });

            ai_Loader = new ActivityIndicator()
            {
                HeightRequest = 25,
                WidthRequest = 25,
                IsRunning = true,
                IsVisible = false,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                Color = dm.Options.ActivityIndicatorColor
            };

            // The rows must be defined before the background image below is added, because that
            // image's span is taken from RowDefinitions.Count, which is 3 at that point.
            l_Grid.RowDefinitions.Add(new RowDefinition { Height = new global::Xamarin.Forms.GridLength(0, global::Xamarin.Forms.GridUnitType.Absolute) });
            l_Grid.RowDefinitions.Add(new RowDefinition { Height = new global::Xamarin.Forms.GridLength(80, global::Xamarin.Forms.GridUnitType.Absolute) });
            l_Grid.RowDefinitions.Add(new RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });


            if (dataManager.Options.PathwayBackgroundImage != null)
            {

                // Spans from column 0 to ColumnDefinitions.Count (1) and from row 0 to
                // RowDefinitions.Count (3), so the image sits behind every row; it is added first
                // so that later children draw over it.
                l_Grid.Children.Add(new CachedImageExtended
                {
                    Source = dataManager.Options.PathwayBackgroundImage,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.Fill,
                    DownsampleToViewSize = true,
                }, 0, l_Grid.ColumnDefinitions.Count, 0, l_Grid.RowDefinitions.Count);
            }


            // Two equal-height rows: the welcome text goes in row 0 and the italic sub-header in
            // row 1.
            var l_Head = new Grid { RowSpacing = 0 };
            l_Head.RowDefinitions.Add(new RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });
            l_Head.RowDefinitions.Add(new RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });

            l_Head.Children.Add(new Label { Text = dataManager.Options.CareerPathwayWelcome, FontSize = 20, TextColor = dataManager.Options.PathwayBackNavColour, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontFamily = dataManager.Options.TextFamily });

            l_Head.Children.Add(new Label { Text = dataManager.Options.CareerPathwaySubHeader, FontSize = 16, TextColor = dataManager.Options.PathwayBackNavColour, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Italic }, 0, 1);


            l_Grid.Children.Add(l_Head, 0, 1);


            var l_ScrollView = new ScrollView
            {
                BackgroundColor = Color.Transparent

            };

            // Container that DrawPathways clears and refills with pathway tiles; GetPathwayData
            // disables it while a pathway loads.
            this.sl_Body = new StackLayout
            {
                Padding = 10,
                Spacing = 10,

            };

            l_ScrollView.Content = sl_Body;

            l_Grid.Children.Add(l_ScrollView, 0, 2);

            // Not awaited: the async void method runs until its first await and then returns, so
            // the constructor goes on to finish the layout while the API calls are still running.
            GetPathwayResult();



            // Added after the scroll view in the same row, so the indicator draws on top of the
            // tiles when it is shown.
            l_Grid.Children.Add(ai_Loader, 0, 2);

            this.Content = l_Grid;
        }

        /// <summary>
        /// The pathways result is stored without checking its success flag, while the later calls
        /// are checked through Item1. Any exception thrown along the way is passed to
        /// GenericFaultHandling. If the configuration call or the link call reports failure, no
        /// tiles are drawn.
        /// </summary>
        async void GetPathwayResult()
        {
            try
            {

                var v_pathways = await dataManager.api.CallApiAsync<PathwayCollection>($"/v1/pathway/pathways?MultiId={dataManager.MultiUser.MultiId}", RequestMethod.GET);
                this.l_pathways = v_pathways.Item2.pathways;

                var v_GenericConfig = await dataManager.api.CallApiAsync<List<Generic_Configuration>>($"/v1/misc/GenericConfig?TableId=108&keys=660", RequestMethod.GET);

                if (v_GenericConfig.Item1)
                {
                    l_WelcomeVideos = v_GenericConfig.Item2;

                    // Shortcut: with exactly one pathway, and a multi-level configuration entry
                    // with key 509 set to "1", the list is skipped and that pathway opens at once.
                    // For example, one pathway plus that entry opens it directly, while two
                    // pathways always draw the list.
                    if (l_pathways.Count == 1)
                    {
                        if (dataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 509 && c.Value == "1") > 0)
                        {
                            // Set before GetPathwayData runs, so the pages it pushes see the
                            // chosen pathway as current.
                            dataManager.p_CurrentPathway = l_pathways[0];
                            GetPathwayData(l_pathways[0]);
                            return;
                        }
                    }

                    var v_generics = await dataManager.api.CallApiAsync<List<GenericLink>>($"/v1/misc/GenericLink?keyId=458&linkTableId=2&objectTableId=32&linkIds={dataManager.MultiUser.MultiUserId}", RequestMethod.GET);

                    if (v_generics.Item1)
                    {
                        // Stored on the DataManager for later pages; nothing in this class reads
                        // it.
                        dataManager.l_CompletePathwayGroups = v_generics.Item2;

                        // The tiles are built inside the main-thread callback because DrawPathways
                        // changes live views.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DrawPathways();
                        });

                    }

                }

            }
            catch (Exception ex)
            {

                dataManager.GenericFaultHandling(ex);


            }
        }

        /// <summary>
        /// Draws a tile per pathway; the transparent box over each tile carries the pathway's id
        /// and opens it when tapped.
        /// </summary>
        private void DrawPathways()
        {
            ai_Loader.IsVisible = false;
            // Clearing first means a repeated call replaces the tiles instead of adding a second
            // set.
            sl_Body.Children.Clear();
            // A single recognizer is shared by every tile; the handler tells the tiles apart by
            // the sender, which is the BoxView that was tapped.
            var tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Pathway_Tapped;
            foreach (var pathway in l_pathways)
            {
                var g_Tile = new Grid { HeightRequest = 70, BackgroundColor = Color.White };
                g_Tile.Children.Add(new Label { Text = pathway.Description, Margin = new Thickness(15, 0), VerticalTextAlignment = TextAlignment.Center, TextColor = dataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily });
                // The transparent box is added after the label in the same grid cell, so it lies
                // on top and receives the tap. Its ClassId holds the pathway Id as text, which
                // Tap_Pathway_Tapped parses back.
                var bv_Tap = new BoxView { Color = Color.Transparent, ClassId = pathway.Id.ToString() };
                bv_Tap.GestureRecognizers.Add(tap);
                g_Tile.Children.Add(bv_Tap);
                sl_Body.Children.Add(g_Tile);
            }
        }

        private void Tap_Pathway_Tapped(object sender, EventArgs e)
        {
            // Ignores taps while a load is already running, because ai_Loader is made visible
            // below and only GetPathwayData hides it again.
            if (!ai_Loader.IsVisible)
            {
                var bv_Sender = (BoxView)sender;

                var g_Parent = (Grid)bv_Sender.Parent;

                ai_Loader.IsVisible = true;
                sl_Body.IsEnabled = false;

                // ClassId was written from pathway.Id.ToString() in DrawPathways, so int.Parse
                // turns it back into the same Id. If no pathway matches, the loader stays visible
                // and the body stays disabled.
                var l_pathway = l_pathways.FirstOrDefault(f => f.Id == int.Parse(bv_Sender.ClassId));

                if (l_pathway != null)
                {
                    dataManager.p_CurrentPathway = l_pathway;

                    // GetPathwayData is async void and is not awaited, so the fade below starts
                    // while its API calls are still running.
                    GetPathwayData(l_pathway);
                    // Brief visual feedback: the tile starts fading out over 250 ms, and after 50
                    // ms a fade back to full opacity is started; returning false runs that timer
                    // only once.
                    g_Parent.FadeTo(0, 250);

                    global::Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(50), () =>
                    {
                        g_Parent.FadeTo(1, 250);
                        return false;
                    });
                }
            }
        }


        /// <summary>
        /// Runs the calls for groups, folders and icons in order, each one only after the previous
        /// one succeeded; a failure at any of these steps just hides the loader and re-enables the
        /// body. With exactly one group it also loads the items and categories, then picks the next
        /// page. With any other group count it opens the generic folder view.
        /// </summary>
        async void GetPathwayData(Bravatec.Core.Models.Api.Pathway.Pathway Pathway)
        {
            var v_pathwaygroup = await dataManager.api.CallApiAsync<PathwayGroupCollection>($"/v1/pathway/groups?pathwayId={Pathway.Id}&multiUserId={dataManager.MultiUser.MultiUserId}", RequestMethod.GET);

            if (v_pathwaygroup.Item1)
            {
                var l_PathwayGroups = v_pathwaygroup.Item2.PathwayGroups;

                var v_PathwayFolders = await dataManager.api.CallApiAsync<List<PathwayFolder>>($"/v1/pathway/AllFolders?pathwayId={Pathway.Id}", RequestMethod.GET);

                if (v_PathwayFolders.Item1)
                {
                    dataManager.l_PathwayFolders = v_PathwayFolders.Item2;

                    var v_PathwayIcons = await dataManager.api.CallApiAsync<List<Xamarin.Forms.PathwayIcon>>($"/v1/pathway/Icons?pathwayId={Pathway.Id}", RequestMethod.GET);

                    if (v_PathwayIcons.Item1)

                    {
                        dataManager.l_PathwayIcons = v_PathwayIcons.Item2;

                        var l_ActionTypes = new List<string>();

                        // Items, categories and the per-action preloads are fetched only for a
                        // pathway with a single group; with several groups l_ActionTypes stays
                        // empty.
                        if (l_PathwayGroups.Count == 1)
                        {
                            var v_pathwayItems = await dataManager.api.CallApiAsync<List<PathwayItem>>($"/v1/pathway/Items?pathwayId={Pathway.Id}", RequestMethod.GET);

                            if (v_pathwayItems.Item1)
                            {
                                // Clear empties the list object held before this, and only then is
                                // the field pointed at the newly fetched list.
                                dataManager.l_PathwayItems.Clear();
                                dataManager.l_PathwayItems = v_pathwayItems.Item2;

                                foreach (var pi in dataManager.l_PathwayItems)
                                {
                                    // AlternativeAction starts as a copy of Action, and only the
                                    // five names below are renamed. For example, "Label" becomes
                                    // "Read Only", while "Event" stays "Event".
                                    pi.AlternativeAction = pi.Action;
                                    switch (pi.Action)
                                    {
                                        case "Custom Elearning":

                                            pi.AlternativeAction = "Elearning";

                                            break;

                                        case "AuthorisationGroups":

                                            pi.AlternativeAction = "Authorisations";

                                            break;

                                        case "Resource Non Mandatory":

                                            pi.AlternativeAction = "Resource";

                                            break;

                                        case "Label":

                                            pi.AlternativeAction = "Read Only";

                                            break;

                                        case "NavigateNewWindowWithSSO":

                                            pi.AlternativeAction = "External Links";

                                            break;
                                    }


                                }

                                // Distinct raw Action values in the order they first appear; the
                                // renamed AlternativeAction is not used here. For example, items
                                // with actions Event, Resource, Event give ["Event","Resource"].
                                l_ActionTypes = dataManager.l_PathwayItems.GroupBy(g => g.Action).Select(s => s.First().Action).ToList();


                                var v_PathwayCats = await dataManager.api.CallApiAsync<List<PathwayCategory>>($"/v1/pathway/Categories?pathwayId={Pathway.Id}", RequestMethod.GET);

                                if (v_PathwayCats.Item1)
                                {
                                    dataManager.l_PathwayCategories = v_PathwayCats.Item2;

                                    // The page choice runs as a callback on the main thread; the
                                    // method itself goes straight on to the lines after this block
                                    // without waiting for it.
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        ai_Loader.IsVisible = false;
                                        sl_Body.IsEnabled = true;

                                        // Exactly one folder in the single group leads to a
                                        // category menu or a carousel; zero or several folders
                                        // lead to the generic folder view in the else branch.
                                        if (dataManager.l_PathwayFolders.Count(c => c.Pathway_Group_Id == l_PathwayGroups[0].Id) == 1)
                                        {
                                            var pf = dataManager.l_PathwayFolders.First(c => c.Pathway_Group_Id == l_PathwayGroups[0].Id);

                                            // Only items placed directly under the group
                                            // (Parent_Id equal to the group Id) that have a
                                            // category count here; if there are any, a category
                                            // menu is shown instead of the carousel.
                                            var l_PathwayItems = dataManager.l_PathwayItems.Where(w => w.Pathway_Group_Id == l_PathwayGroups[0].Id && w.Parent_Id == l_PathwayGroups[0].Id && w.Category_Id != null).ToList();

                                            if (l_PathwayItems.Count > 0)
                                            {
                                                // The distinct category ids of those items; Value is
                                                // safe to read because items with a null Category_Id
                                                // were filtered out above.
                                                var l_PCIds = l_PathwayItems.GroupBy(g => g.Category_Id).Select(s => s.First().Category_Id.Value).ToList();


                                                var l_PathwayCats = dataManager.l_PathwayCategories.Where(w => l_PCIds.Contains(w.Id)).ToList();

                                                Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayCategoryMenu(dataManager, l_PathwayCats, pf, l_PathwayGroups[0]), dataManager));
                                            }
                                            else
                                            {
                                                // Set before the course fetch starts and cleared
                                                // only after a successful response. So when both
                                                // Elearning types are in the list and the first
                                                // fetch fails, the second entry finds the flag set
                                                // with an empty list and does not fetch again.
                                                var b_CompleteFlag = false;

                                                int i_TypesCalled = 0;

                                                // Loads the lookup data that each action type needs
                                                // before the carousel opens; every case adds one to
                                                // i_TypesCalled, which the timer below compares with
                                                // the number of types.
                                                foreach (var s in l_ActionTypes)
                                                {
                                                    switch (s)
                                                    {
                                                        case "Resource":
                                                        case "Resource Category":

                                                            // The await waits for the call to finish, so the
                                                            // viewed-resources list is stored before the counter
                                                            // goes up and before the timer can see the count
                                                            // match.
                                                            var l_ResourcesViewed = (await Task.Run(async () =>
                                                            {
                                                                return await dataManager.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>($"/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.GET);
                                                            })).Item2;

                                                            dataManager.l_ResourceIdsViewed = l_ResourcesViewed ?? new List<GetMultiUserResourcesViewedResult>();
                                                            i_TypesCalled++;

                                                            break;

                                                        case "Elearning":
                                                        case "Custom Elearning":

                                                            // Fetches courses only when no product list exists
                                                            // yet, or when it is empty and no fetch has begun in
                                                            // this loop. A list that is already filled is reused
                                                            // as it is.
                                                            if (dataManager.l_PathwayValidProducts == null || (dataManager.l_PathwayValidProducts.Count == 0 && !b_CompleteFlag))
                                                            {
                                                                b_CompleteFlag = true;

                                                                if (dataManager.l_PathwayValidProducts == null)
                                                                {
                                                                    dataManager.l_PathwayValidProducts = new List<ValidProduct>();
                                                                }

                                                                var l_Courses = await Task.Run(async () =>
                                                                {
                                                                    return await dataManager.api.CallApiAsync<ParentMultiUsersCourses>($"/v1/courses/CoursesAndCustomCourseAssigned", RequestMethod.GET);
                                                                });

                                                                if (l_Courses.Item1)
                                                                {

                                                                    // Standard products are added only if no entry with
                                                                    // the same ProductId exists yet, and they get
                                                                    // CustomCourseId 0.
                                                                    foreach (var c in l_Courses.Item2.l_Products)
                                                                    {
                                                                        if (dataManager.l_PathwayValidProducts.Count(cc => cc.ProductId == c.ProductId) == 0)
                                                                        {
                                                                            dataManager.l_PathwayValidProducts.Add(new ValidProduct
                                                                            {
                                                                                ProductId = c.ProductId,
                                                                                CustomCourseId = 0,
                                                                                CurrentStatus = c.CurrentStatus,
                                                                                PercentageComplete = (int)Math.Round(c.PercentageComplete, 0),
                                                                            });
                                                                        }
                                                                    }
                                                                    b_CompleteFlag = false;
                                                                    foreach (var c in l_Courses.Item2.l_CustomCourses)
                                                                    {
                                                                        // Custom courses are checked for duplicates by
                                                                        // CustomCourseId and get ProductId 0. A missing
                                                                        // percentage counts as 0.
                                                                        if (dataManager.l_PathwayValidProducts.Count(cc => cc.CustomCourseId == c.CustomCoursesId) == 0)
                                                                        {
                                                                            dataManager.l_PathwayValidProducts.Add(new ValidProduct
                                                                            {
                                                                                ProductId = 0,
                                                                                CustomCourseId = c.CustomCoursesId,
                                                                                CurrentStatus = c.CurrentStatus,
                                                                                PercentageComplete = (int)Math.Round(c.PercentageComplete ?? 0, 0)
                                                                            });
                                                                        }
                                                                    }


                                                                }

                                                                i_TypesCalled++;
                                                                break;
                                                            }
                                                            i_TypesCalled++;

                                                            break;

                                                        case "Event":


                                                            var l_EventConfig = await Task.Run(async () =>
                                                            {
                                                                return await dataManager.api.CallApiAsync<List<Xamarin.Forms.EventConfig>>($"/v1/events/Config", RequestMethod.GET);
                                                            });

                                                            if (l_EventConfig.Item1)
                                                            {
                                                                dataManager.l_CurrentEventConfig = l_EventConfig.Item2;

                                                                // Passed event names are requested only after the
                                                                // config call succeeds. The counter rises once
                                                                // whether or not the calls succeed.
                                                                var l_EventNamesPassed = await Task.Run(async () =>
                                                                {
                                                                    return await dataManager.api.CallApiAsync<List<CreateEventCoursesNamesResult>>($"/v1/events/EventsPassed", RequestMethod.GET);
                                                                });
                                                                if (l_EventNamesPassed.Item1)
                                                                {
                                                                    dataManager.l_EventCourseNamesPassed = l_EventNamesPassed.Item2;
                                                                }
                                                            }

                                                            i_TypesCalled++;

                                                            break;
                                                        case "Authorisations":

                                                            // Authorisation assignments are fetched only when
                                                            // none are held yet; a list that is already filled
                                                            // is reused.
                                                            if (dataManager.l_UserAssigns == null || dataManager.l_UserAssigns.Count == 0)
                                                            {
                                                                var l_GroupsAndAuths = await Task.Run(async () =>
                                                                {
                                                                    return await dataManager.api.CallApiAsync<GroupsAuthsAndAssigns>($"/v1/authorisations/GroupsAuthsAndAssigns", RequestMethod.GET);
                                                                });

                                                                // Item2 is read before the success check, but it is
                                                                // used only when Item1 is true.
                                                                var l_UserAssigns = l_GroupsAndAuths.Item2;
                                                                if (l_GroupsAndAuths.Item1)
                                                                {
                                                                    dataManager.l_UserAssigns = l_UserAssigns.l_AuthAssigns;
                                                                }
                                                            }

                                                            i_TypesCalled++;

                                                            break;

                                                        // These types need no preload; they only add to the
                                                        // counter so that the timer's count can match.
                                                        case "Appraisals":

                                                            i_TypesCalled++;

                                                            break;
                                                        case "AuthorisationGroups":

                                                            i_TypesCalled++;
                                                            break;
                                                        default:

                                                            i_TypesCalled++;
                                                            break;
                                                    }
                                                }

                                                // Every half second this checks whether each
                                                // distinct action type has been counted, then pushes
                                                // the carousel once. Returning true keeps the timer
                                                // polling and returning false stops it. Each action
                                                // type adds exactly one to i_TypesCalled, so the
                                                // counts match once the loop has run.
                                                // For example, with action types
                                                // ["Event","Resource"], if the Event config call
                                                // reports failure the count still reaches 2 of 2.
                                                Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                                                {
                                                    if (i_TypesCalled == l_ActionTypes.Count)
                                                    {

                                                        Page newPage = null;



                                                        // The carousel opens on the single folder and single
                                                        // group that were found above.
                                                        newPage = new PathwayCarousel(dataManager, pf, l_PathwayGroups[0], -1, false, "");

                                                        Application.Current.MainPage.Navigation.PushAsync(newPage);

                                                        return false;
                                                    }
                                                    return true;
                                                });
                                            }
                                        }
                                        else
                                        {
                                            // Only root folders (those with no Parent_Id) are
                                            // passed on to the folder view.
                                            var l_PathwayFolders = dataManager.l_PathwayFolders.Where(w => w.Parent_Id == null).ToList();

                                            var l_Welcome = l_WelcomeVideos.LastOrDefault(l => l.Parent_Id == Pathway.Id);

                                            // Passes a copy of the pathway with path set to ""
                                            // rather than the selected object itself.
                                            Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayGenericFolder(dataManager
                                                 , new Bravatec.Core.Models.Api.Pathway.Pathway { Id = Pathway.Id, Description = Pathway.Description, path = "" }, l_PathwayFolders, l_PathwayGroups, l_ActionTypes, l_Welcome), dataManager));

                                            dataManager.RecordActivity(Xamarin.Forms.EventHub.ButtonClickId, $"Menu Button - Pathway Folder");
                                        }
                                    });

                                }
                                else
                                {
                                    // The category call failed, so the folder view opens in place
                                    // of a category menu or carousel.
                                    var l_PathwayFolders = dataManager.l_PathwayFolders.Where(w => w.Parent_Id == null).ToList();

                                    var l_Welcome = l_WelcomeVideos.LastOrDefault(l => l.Parent_Id == Pathway.Id);

                                    Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayGenericFolder(dataManager
                                         , new Bravatec.Core.Models.Api.Pathway.Pathway { Id = Pathway.Id, Description = Pathway.Description, path = "" }, l_PathwayFolders, l_PathwayGroups, l_ActionTypes, l_Welcome), dataManager));
                                }

                                // This runs right after the main-thread callback is queued, so the
                                // loader is hidden and the body enabled before that callback has
                                // chosen a page.
                                dataManager.RecordActivity(Xamarin.Forms.EventHub.ButtonClickId, $"Pathway Button - Pathway Group");
                                ai_Loader.IsVisible = false;
                                sl_Body.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // Reached when the pathway has zero or several groups; the pathway
                            // object itself is passed on, together with an empty action-type list.
                            var l_PathwayFolders = dataManager.l_PathwayFolders.Where(w => w.Parent_Id == null).ToList();

                            var l_Welcome = l_WelcomeVideos.LastOrDefault(l => l.Parent_Id == Pathway.Id);

                            Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Forms.Menu.Menu(new PathwayGenericFolder(dataManager
                                                , Pathway, l_PathwayFolders, l_PathwayGroups, l_ActionTypes, l_Welcome), dataManager));

                        }

                        // Also reached on the single-group path, including when the items call
                        // fails and no page is pushed.
                        dataManager.RecordActivity(Xamarin.Forms.EventHub.ButtonClickId, $"Pathway Button - Pathway Group");
                        ai_Loader.IsVisible = false;
                        sl_Body.IsEnabled = true;
                    }
                    else
                    {
                        // The icons call failed, so the loader is hidden and the body enabled
                        // again, and no page is pushed.
                        ai_Loader.IsVisible = false;
                        sl_Body.IsEnabled = true;
                    }
                }
                else
                {
                    // The folders call failed; the loader is hidden and the body enabled again,
                    // and no page is pushed.
                    ai_Loader.IsVisible = false;
                    sl_Body.IsEnabled = true;
                }
            }
            else
            {
                // The groups call failed; the loader is hidden and the body enabled again, and no
                // page is pushed.
                ai_Loader.IsVisible = false;
                sl_Body.IsEnabled = true;
            }
        }
    }
}
