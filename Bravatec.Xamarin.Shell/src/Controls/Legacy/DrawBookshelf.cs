/*
 * Builds a bookshelf browser inside a grid: a search box on top, then a scroll area holding a
 * back-navigation strip, a folder section and an item section. On construction it loads the
 * resource categories, the user's assigned resources and the resources of the starting category
 * from the API into lists kept on the shared DataManager, then draws folders and items from those
 * lists. It records which categories have been loaded, so a later visit to one of them redraws
 * without a request. Tapping a folder moves i_RootCategoryId down one level and extends the
 * breadcrumb, and the back link moves it up again. Typing starts a polling timer that waits for
 * the text to settle before filtering or searching, and tapping an item resolves its URL and opens
 * it, with _isNavigating blocking overlapping taps.
 */
using System;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using PCLStorage;
using ResourceCategories = Bravatec.Core.Models.Sql.Tables.ResourceCategories;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    /// <summary>
	/// The body UI for the bookshelf main body
	/// </summary>
	public class DrawBookshelf : Grid 
    {
        List<GenericNotes> ResourceCategoryDescriptions = new List<GenericNotes>();

        /// <summary>
        /// Navigation guard used as an atomic flag. ItemClicked sets it to 1 with
        /// Interlocked.Exchange and returns early if it was already 1. Each path that finishes or
        /// abandons opening a folder or resource sets it back to 0, so a second tap made while one
        /// is being handled is ignored.
        /// </summary>
        int _isNavigating = 0;

        /// <summary>
        /// Row height in points used when placing rows. DrawBookshelfRows overwrites it before each
        /// row: 120 for folder tiles in grid design and 55 for list rows, so its starting value
        /// only matters before the first draw.
        /// </summary>
        int ListViewRowHeight = 55;

        /// <summary>
        /// Shared state holder. The lists read and written here (l_ResourceCategories, l_Resources,
        /// l_ResourcesAssigned and l_LoadedResourceCategories) live on this object rather than on
        /// the control, so cached data outlives a single DrawBookshelf instance that uses the same
        /// DataManager.
        /// </summary>
        DataManager DataManager;
        TapGestureRecognizer tapped = new TapGestureRecognizer();
        TapGestureRecognizer tap_info = new TapGestureRecognizer();
        TapGestureRecognizer tap_Trend = new TapGestureRecognizer();
        TapGestureRecognizer tap_BackNav = new TapGestureRecognizer();

        /// <summary>
        /// Category currently shown. Folder taps set it to the tapped child category, back
        /// navigation sets it to the parent, and a completed server search resets it to
        /// i_BaseCategoryId.
        /// </summary>
        public int i_RootCategoryId = 0;
        /// <summary>
        /// Category the control was opened on. It is fixed by the constructor. The back strip is
        /// shown only while i_RootCategoryId differs from it, and back navigation falls back to it
        /// when no parent category is found.
        /// </summary>
        int i_BaseCategoryId = 0;

        CustomEntry e_Search;

        bool b_hasTrending = true;

        StackLayout sl_MainBody = new StackLayout() { };
        /// <summary>
        /// Grid that receives the folder rows; DrawBookshelfRows rebuilds its rows and children on
        /// every redraw.
        /// </summary>
        Grid sl_ListFolders;
        Grid sl_ListItems;

        Label lbl_NoOfItems;
        Label lbl_NoOfFolders;

        /// <summary>
        /// Resource whose storage URL is being fetched. The URL completion handlers and
        /// OpenBookshelfItem read it after the lookup returns, so it must be set before that lookup
        /// starts.
        /// </summary>
        Resources r_ClickedResource;
        /// <summary>
        /// True while the search debounce timer is ticking. The TextChanged handler starts a new
        /// timer only when this is false, and SearchTimer clears it when it stops.
        /// </summary>
        bool b_SearchTimerRunning = false;
        /// <summary>
        /// Blocks a second server search from starting while one is still running.
        /// </summary>
        bool b_SearchQueryRunning = false;

        ActivityIndicator ai_Loading;
        ActivityIndicator ai_Items;
        ActivityIndicator ai_Folders;
        ActivityIndicator ai_Search;
        List<Resources> l_Res = new List<Resources>();

        /// <summary>
        /// Search text seen on the previous timer tick and the time it last changed. SearchTimer
        /// compares both to decide whether typing has settled.
        /// </summary>
        string s_SearchTerm = "";
        DateTime dt_SearchTime = DateTime.Now;

        /// <summary>
        /// Number of folder tile columns. It stays 1 unless the grid design option is on, in which
        /// case the constructor derives it from the page width.
        /// </summary>
        int i_FolderColumns = 1;

        BookshelfListViewItem blvi;

        /// <summary>
        /// Files downloaded for viewing that RemoveTempCache deletes later. IntentHandler appends
        /// to this list.
        /// </summary>
        List<IFile> _filesToRemoveOnAppearing = new List<IFile> { };

        Page parentPage;

        bool selectMode = false;

        Grid g_Trending = null;
        Grid g_BackToRoot;
        Label lbl_BackNavText;
        Grid g_Folders;
        Grid g_Items;

        /// <summary>
        /// True when the user's multi-user id equals one fixed value. SearchTimer then filters the
        /// already loaded lists instead of calling the server search.
        /// </summary>
        bool PlaceholderMuId;

        bool b_NoTrendingItems = false;

        ScrollView sv;

        /// <summary>Initializes a new instance of the <see cref="DrawBookshelf"/> class.</summary>
        public DrawBookshelf(DataManager dataManager, int RootCategoryId, Page parentPage = null, bool selectMode = false, Color? searchBackgroundColor = null, Color? searchBarBackgroundColor = null)
        {
            DataManager = dataManager;
            // Both ids start equal, which hides the back strip until the user enters a sub-folder.
            this.i_BaseCategoryId = this.i_RootCategoryId = RootCategoryId;

            PlaceholderMuId = DataManager.MultiUser.MultiUserId == 2090299;

            this.parentPage = parentPage;

            this.selectMode = selectMode;

            this.Padding = 0;
            this.RowSpacing = 0;
            this.BackgroundColor = DataManager.Options.PageBackground;

            // Three rows: 60 points for the search frame, a star row, and an auto-sized row that
            // later receives the scroll view.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            e_Search = new CustomEntry
            {
                BackgroundColor = Color.White,
                TextColor = DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "bks_EntrySearch"
            };

            Frame l = new Frame()
            {
                HasShadow = false,
                BackgroundColor = Color.White,
                Padding = new Thickness(10, 0),
                Content = e_Search,
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 0, 0)
            };

            ai_Search = new ActivityIndicator()
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = false,
                IsRunning = false,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 20,
                WidthRequest = 20,
                Margin = new Thickness(0, 0, 20, 0)
            };

            // Neither child gets a position, so both go to row 0, column 0 and overlap. The
            // indicator's End alignment and right margin place it inside the right edge of the
            // search frame.
            this.Children.Add(l);
            this.Children.Add(ai_Search);

            // Each keystroke starts the 0.1 second polling timer only if one isn't already
            // running. Keystrokes made while it runs are picked up by SearchTimer on its next
            // tick, which is how the debounce works.
            e_Search.TextChanged += (object sender, TextChangedEventArgs e) =>
            {
                if (!b_SearchTimerRunning)
                {
                    b_SearchTimerRunning = true;
                    Device.StartTimer(TimeSpan.FromSeconds(0.1), SearchTimer);
                }

            };

            sv = new ScrollView
            {
                Padding = 0,
                Margin = 0,
                BackgroundColor = Color.Transparent,
            };

            sl_MainBody = new StackLayout
            {
                Margin = 0,
                BackgroundColor = Color.Transparent,
            };

            #region LevelUp

            // Holds the back link in row 0 and the breadcrumb text in row 1. It stays hidden until
            // DrawBookshelfFolders finds the current category differs from the base.
            g_BackToRoot = new Grid
            {
                Padding = 10,
                BackgroundColor = Color.Transparent,
                IsVisible = false
            };

            g_BackToRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g_BackToRoot.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The breadcrumb starts as the parent page title. ItemClickedProgress appends " > "
            // plus a folder name, and Tap_BackNav_Tapped removes that segment again.
            lbl_BackNavText = new FontLabel()
            {
                Text = parentPage.Title,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.SecondaryTextSize,
                Margin = new Thickness(10)
            };

            Label backStack = new Label()
            {
                Text = "< " + HelperMethods.GetTranslationText("Back", dataManager),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                Margin = new Thickness(10),
                AutomationId = "bks_BackToRootButton",
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            };

            g_BackToRoot.Children.Add(backStack);
            g_BackToRoot.Children.Add(lbl_BackNavText, 0, 1);

            sl_MainBody.Children.Add(g_BackToRoot);

            // Only the "< Back" label responds to taps, not the breadcrumb text below it.
            backStack.GestureRecognizers.Add(tap_BackNav);
            tap_BackNav.Tapped += Tap_BackNav_Tapped;
            #endregion

            #region Folders
            g_Folders = new Grid();
            // A star column for the heading and a fixed 200-point column for the folder count
            // label.
            g_Folders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Folders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Absolute) });
            g_Folders.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g_Folders.Children.Add(new FontLabel()
            {
                Text = HelperMethods.GetTranslationText("Folders", DataManager),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(20, 10, 10, 10),
            });

            lbl_NoOfFolders = new Label
            {
                IsVisible = true,
                Text = "0 " + HelperMethods.GetTranslationText("folders", DataManager),
                TextColor = DataManager.Options.pageHeadersColor,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = dataManager.Options.SmallTextSize,
                FontFamily = dataManager.Options.TextFamily
            };

            g_Folders.Children.Add(lbl_NoOfFolders, 1, 0);

            sl_MainBody.Children.Add(g_Folders);

            ai_Folders = new ActivityIndicator()
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 50, 0, 0)
            };


            // Placed with left 0, right i_FolderColumns, top 0 and bottom 1. At this point
            // i_FolderColumns is still 1, because the grid-design column count is worked out
            // further down, so the loader covers column 0 of the heading row.
            g_Folders.Children.Add(ai_Folders, 0, i_FolderColumns, 0, 1);
            #endregion

            #region FolderRows
            sl_ListFolders = new Grid()
            {
                BackgroundColor = Color.Transparent,
                Margin = 0
            };

            if (dataManager.Options.BookshelfGridDesign)
            {
                // Fits as many 120-point tiles as the current main page width allows. For example,
                // a width of 375 gives 375 / 120 = 3.125, which floors to 3 columns. The result
                // depends on the main page already having a width when the control is built.
                i_FolderColumns = (int)Math.Floor((double)global::Xamarin.Forms.Application.Current.MainPage.Width / 120);
                for (int i = 0; i < i_FolderColumns; i++)
                {
                    sl_ListFolders.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                }
            }


            sl_MainBody.Children.Add(sl_ListFolders);
            #endregion

            #region Items
            g_Items = new Grid();
            // Same layout as the folder header: a heading in the star column and the item count
            // label in the 200-point column.
            g_Items.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Items.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Absolute) });
            g_Items.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g_Items.Children.Add(new FontLabel()
            {
                Text = HelperMethods.GetTranslationText("Items", DataManager),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(20, 10, 10, 10),
            });

            lbl_NoOfItems = new Label
            {
                IsVisible = true,
                Text = "0 " + HelperMethods.GetTranslationText("items", DataManager),
                TextColor = DataManager.Options.pageHeadersColor,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = dataManager.Options.SmallTextSize,
                FontFamily = dataManager.Options.TextFamily
            };

            g_Items.Children.Add(lbl_NoOfItems, 1, 0);

            sl_MainBody.Children.Add(g_Items);

            ai_Items = new ActivityIndicator()
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 50, 0, 0)
            };

            // With no position given, this loader sits in row 0, column 0 of the item header.
            // DrawBookshelfItems removes it after drawing.
            g_Items.Children.Add(ai_Items);
            #endregion

            #region RowList
            // Grid that receives the item rows; it is always drawn as a single column of list
            // rows.
            sl_ListItems = new Grid()
            {
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(0,0,0,10)
            };

            sl_MainBody.Children.Add(sl_ListItems);
            #endregion

            sv.Content = sl_MainBody;

            // The scroll view holding every section goes into column 0, row 2, the auto-sized row
            // of the outer grid.
            this.Children.Add(sv, 0, 2);

            ai_Loading = new ActivityIndicator()
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            // The general loader goes under the item heading. The call below starts the loading
            // chain, and ShowHideActivityLoaders toggles this loader as requests start and end.
            g_Items.Children.Add(ai_Loading, 0, 1);

            //Get category icons and bookshelf items
            CallBookshelfFolders();

            // Tap_Info_Tapped expects the sender to be an Image whose AutomationId holds an alert
            // title and whose ClassId holds the alert message.
            tap_info.Tapped += Tap_Info_Tapped;

        }

        /// <summary>
        /// Moves one level up using only cached data, with no API request. For a breadcrumb "Shelf
        /// &gt; Sales &gt; Q1" while in "Q1", the " &gt; Q1" segment is removed and the parent of
        /// "Q1" becomes the current category.
        /// </summary>
        private void Tap_BackNav_Tapped(object sender, EventArgs e)
        {
            // Nothing happens when the current category isn't in the cached list, which includes
            // the starting category when its id is 0.
            ResourceCategories rc_Back = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_RootCategoryId);
            if (rc_Back != null)
            {
                // Replace removes every occurrence of the segment, so a parent folder with the
                // same name would be removed from the text as well.
                lbl_BackNavText.Text = lbl_BackNavText.Text.Replace(" > " + rc_Back?.Description, "");

                ResourceCategories rc_Parent = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rc_Back.ParentCategoryId);

                // When the parent isn't in the cached list, for example because the category sits
                // at the top, navigation falls back to the starting category.
                i_RootCategoryId = rc_Parent?.ResourceCategoryId ?? i_BaseCategoryId;
                DrawBookshelfFolders();
                DrawBookshelfItems();
                ShowHideActivityLoaders(false);

                // Clearing the search fires TextChanged. That starts the timer again, so the lists
                // are redrawn a second time once the text settles.
                e_Search.Text = "";
            }
        }

        /// <summary>
        /// Deletes any downloaded temporary files when the control is finalized.
        /// </summary>
        ~DrawBookshelf()
        {
            RemoveTempCache();
            GC.Collect();
        }

        #region API Calls
        /// <summary>
        /// Entry point of the loading chain. If the categories aren't cached yet, the chain runs
        /// categories, then GetResourceAssigns, then GetResourcesByCategory, then
        /// GetResourcesByCategoryCompleted. Otherwise it goes straight to CallBookshelfItems.
        /// </summary>
        private async void CallBookshelfFolders()
        {
            if (DataManager.l_ResourceCategories.Count == 0)
            {
                // The loaders are shown here and hidden when DrawBookshelfFolders runs at the end
                // of the chain.
                ShowHideActivityLoaders(true);
                try
                {
                    var (success, l_ResCategories) = await DataManager.api.CallApiAsync<List<ResourceCategories>>(
                   "/v1/bookshelf/MultiUserResourcesCategory",
                   RequestMethod.Get);

                    // When success is false, nothing else happens: the category list stays empty
                    // and the loaders keep spinning.
                    if (success)
                    {
                        // The list is stored on the shared DataManager, so later instances skip
                        // this request because the count is no longer zero.
                        DataManager.l_ResourceCategories = l_ResCategories;
                        GetResourceAssigns();
                    }
                }
                catch
                {
                    DataManager.APIFaultMessage("Bookshelf/MultiUserResourcesCategory");
                }
            }
            else
            {
                CallBookshelfItems(i_RootCategoryId);
            }
        }

        /// <summary>
        /// Requests the category's resources only when i_RootCategoryId isn't yet in
        /// l_LoadedResourceCategories. Otherwise it redraws from the cached lists on the main
        /// thread. The check uses i_RootCategoryId while the request uses the parameter, and the
        /// caller passes the same value.
        /// </summary>
        private async void CallBookshelfItems(int i_CategoryId)
        {
            if (DataManager.l_LoadedResourceCategories.Count(c => c == i_RootCategoryId) == 0)
            {
                ShowHideActivityLoaders(true);

                try
                {
                    var (success, l_Resources) = await DataManager.api.CallApiAsync<List<Resources>>(
                        $"/v1/bookshelf/ResourcesByCategory?CategoryId={i_CategoryId}",
                        RequestMethod.Get);

                    if (success)
                    {
                        GetResourcesByCategoryCompleted(l_Resources);
                    }
                }
                catch (Exception)
                {
                    DataManager.APIFaultMessage("Bookshelf/ResourcesByCategory");
                }
            }
            else
            {
                // Drawing touches views, so it is marshalled to the main thread, because this path
                // can be reached after an await.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DrawBookshelfFolders();
                    DrawBookshelfItems();
                });
            }

        }




        /// <summary>
        /// Deletes each queued download in order. An exception from any deletion ends the loop, and
        /// the remaining files are not attempted. The list is still cleared afterwards, so nothing
        /// is retried on a later call.
        /// </summary>
        public async void RemoveTempCache()
        {
            if (_filesToRemoveOnAppearing == null || _filesToRemoveOnAppearing.Count == 0)
                return;

            try
            {
                foreach (IFile file in _filesToRemoveOnAppearing)
                {
                    await file.DeleteAsync();
                }
            }
            catch { }

            _filesToRemoveOnAppearing.Clear();
        }



        /// <summary>
        /// Loads everything assigned to the current user into l_ResourcesAssigned. The folder and
        /// item pruning in the draw methods relies on this list, which is why the category
        /// resources are requested only after it succeeds.
        /// </summary>
        private async void GetResourceAssigns()
        {
            try
            {
                var (success, l_Assigns) = await DataManager.api.CallApiAsync<List<Resources>>(
                            "/v1/bookshelf/MultiUserResources",
                            RequestMethod.Get);

                if (success)
                {
                    DataManager.l_ResourcesAssigned = l_Assigns.ToList();
                    GetResourcesByCategory(i_RootCategoryId);
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Bookshelf/MultiUserResources");
            }
        }

        /// <summary>
        /// Unlike CallBookshelfItems, this always requests the category even if it was loaded
        /// before. Duplicate ids are filtered out later in GetResourcesByCategoryCompleted.
        /// </summary>
        private async void GetResourcesByCategory(int CategoryId)
        {
            try
            {

                var (success, l_Resources) = await DataManager.api.CallApiAsync<List<Resources>>(
                        $"/v1/bookshelf/ResourcesByCategory?CategoryId={CategoryId}",
                        RequestMethod.Get);

                if (success)
                {
                    GetResourcesByCategoryCompleted(l_Resources);
                }
            }
            catch (Exception)
            {
                DataManager.APIFaultMessage("Bookshelf/ResourcesByCategory");
            }
        }

        /// <summary>
        /// Reads the category list from an asynchronous data-access result and continues the same
        /// chain as the API path by fetching assigned resources next.
        /// </summary>
        private void GetResourceCategoriesCompleted(IAsyncResult result)
        {
            try
            {
                DataManager.l_ResourceCategories = DataManager.DataAccess.GetList<ResourceCategories>(result);
                GetResourceAssigns();
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }

        /// <summary>
        /// Merges fetched resources into the shared l_Resources and skips ids that are already
        /// present. It then marks the current category as loaded and schedules a redraw on the main
        /// thread.
        /// </summary>
        private void GetResourcesByCategoryCompleted(List<Bravatec.Core.Models.Sql.Tables.Resources> l)
        {
            try
            {
                foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l)
                {
                    if (DataManager.l_Resources.Count(c => c.ResourceId == r.ResourceId) == 0)
                    {
                        // Folder entries are kept only when a category with the same description
                        // is a direct child of the current category. Folder entries are matched to
                        // categories by name, not by id, throughout this class.
                        if (r.ResourceType == "Category")
                        {
                            if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == this.i_RootCategoryId && c.Description == r.Description) > 0)
                            {
                                DataManager.l_Resources.Add(r);
                            }
                        }
                        else
                        {
                            DataManager.l_Resources.Add(r);
                        }
                    }
                }

                // Marks the category as loaded even when the list was empty, so CallBookshelfItems
                // won't request it again.
                DataManager.l_LoadedResourceCategories.Add(this.i_RootCategoryId);

                if (i_RootCategoryId > 0)
                {
                    // For a non-zero category, a second request without a category id is made to
                    // collect thumbnail records. Task.Run(...).Result blocks the calling thread
                    // until that request returns.
                    var (success, l_Resources) = Task.Run(async () => await DataManager.api.CallApiAsync<List<Resources>>(
                                       "/v1/bookshelf/ResourcesByCategory",
                                       RequestMethod.Get)
                                   ).Result;

                    // When this second request fails, no redraw is scheduled on this path.
                    if (success)
                    {
                        List<Resources> l_Res = l_Resources;
                        // Only entries typed "Thumbnail" are added. The draw methods later find
                        // each resource's icon through its ThumbnailResourceId.
                        DataManager.l_Resources.AddRange(l_Res.Where(w => w.ResourceType == "Thumbnail").ToList());

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DrawBookshelfFolders();
                            DrawBookshelfItems();
                        });

                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawBookshelfFolders();
                        DrawBookshelfItems();
                    });
                }
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }


        #endregion

        #region Draw Bookshelf
        /// <summary>
        /// Builds the folder list for the current category from cached data. It filters by category
        /// or by search text, removes folders that shouldn't appear, orders the rest, prunes
        /// folders with nothing assigned beneath them, and draws the result as rows or tiles.
        /// </summary>
        private void DrawBookshelfFolders()
        {
            // Drawing means loading has finished, so the spinners are hidden and searching is
            // enabled. The search box starts disabled until the first draw.
            ShowHideActivityLoaders(false);
            e_Search.IsEnabled = true;
            List<Resources> l_Categories = new List<Resources>();

            if (g_Trending != null)
            {
                // The trending block shows only at category 0 with an empty search. It is null
                // unless assigned elsewhere, hence the check.
                g_Trending.IsVisible = (i_RootCategoryId == 0 && string.IsNullOrWhiteSpace(e_Search.Text));
            }

            // The back strip shows only below the starting category and never during a search,
            // because a search resets navigation to the base.
            g_BackToRoot.IsVisible = (i_RootCategoryId != i_BaseCategoryId && string.IsNullOrWhiteSpace(e_Search.Text));

            ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_RootCategoryId);

            // Thumbnail records are never listed; they only supply icons.
            l_Categories = DataManager.l_Resources.Where(w => w.ResourceType != "Thumbnail").ToList();

            if (DataManager.l_ResourceCategories.Count > 0)
            {
                // Below the starting category, an empty search lists resources filed under the
                // current category. A search instead matches the description anywhere, ignoring
                // case through ToLower. When the current category is 0 and the base isn't, neither
                // branch runs and the list stays unfiltered.
                if (i_RootCategoryId > 0 && i_RootCategoryId != i_BaseCategoryId)
                {
                    if (string.IsNullOrWhiteSpace(e_Search.Text))
                    {
                        l_Categories = l_Categories.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_RootCategoryId).ToList();
                    }
                    else
                    {
                        string s_SearchTerms = e_Search.Text.ToLower();
                        l_Categories = l_Categories
                           .Where(w => (w.Description != null && w.Description.ToLower().Contains(s_SearchTerms))).ToList();
                    }
                }
                else if (i_RootCategoryId == i_BaseCategoryId)
                {
                    if (string.IsNullOrWhiteSpace(e_Search.Text))
                    {
                        l_Categories = l_Categories.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_BaseCategoryId).ToList();
                    }
                    else
                    {
                        string s_SearchTerms = e_Search.Text.ToLower();
                        // The search term is matched against the description only, not the file
                        // name, unlike the item search.
                        l_Categories = l_Categories.Where(w => w.Description != null && w.Description.ToLower().Contains(s_SearchTerms)).ToList();
                        // this is to avoid duplicates being shown 

                        l_Categories = l_Categories.GroupBy(g => g.ResourceCategoryId).Select(s => s.First()).ToList();
                    }
                }

                // Entries to drop are collected first and removed after the loop, because removing
                // from l_Categories while it is being enumerated would throw
                // InvalidOperationException.
                List<Resources> l_ToRemove = new List<Resources>();

                foreach (var r_CatCheck in l_Categories.Where(w => w.ResourceType == "Category" && !string.IsNullOrEmpty(w.Description)))
                {
                    String s_ParentCategoryDesc = "";
                    int i_ParentCategoryId = 0;

                    // Single is reached only after Count confirms exactly one match, so it can't
                    // throw. When the current category is missing or duplicated, the parent id
                    // stays 0.
                    if (DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_RootCategoryId) == 1)
                    {
                        i_ParentCategoryId = DataManager.l_ResourceCategories.Single(s => s.ResourceCategoryId == i_RootCategoryId).ParentCategoryId;
                    }

                    if (DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_ParentCategoryId) == 1)
                    {
                        s_ParentCategoryDesc = DataManager.l_ResourceCategories.Single(s => s.ResourceCategoryId == i_ParentCategoryId).Description;
                    }

                    // The parent description is read from the same category the second count then
                    // looks up, so that count is at least 1 whenever the parent was found. Folders
                    // are therefore dropped here only when the current category has no resolvable
                    // parent and no child category of it shares the entry's description.
                    if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == i_RootCategoryId && c.Description == r_CatCheck.Description) == 0 && DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_ParentCategoryId && c.Description == s_ParentCategoryDesc) == 0)
                    {
                        l_ToRemove.Add(r_CatCheck);
                    }
                }

                foreach (Resources r in l_ToRemove)
                {
                    l_Categories.Remove(r);
                }

                // Removes any folder entry named like the parent of the current category, so the
                // level above isn't listed as a child of itself.
                if (rc != null)
                {
                    ResourceCategories rc_ParentCat = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rc.ParentCategoryId);

                    if (rc_ParentCat != null)
                    {
                        l_Categories.RemoveAll(r => r.ResourceType == "Category" && r.Description == rc_ParentCat.Description);
                    }
                }

                // Folder entries with blank names are always dropped, because tapping them matches
                // categories by description.
                l_Categories.RemoveAll(r => r.ResourceType == "Category" && string.IsNullOrWhiteSpace(r.Description));


            }

            List<Bravatec.Core.Models.Sql.Tables.Resources> l_Sorted = new List<Bravatec.Core.Models.Sql.Tables.Resources>();

            // Only folder entries are kept. Those with a DisplayOrder come first in ascending
            // order, then those without one sorted by description. For example, A (order 2), B
            // (order 1), C and D (no order) come out as B, A, C, D.
            foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l_Categories.Where(c => c.ResourceType == "Category" && c.DisplayOrder.HasValue).OrderBy(a => a.DisplayOrder.Value))
            {
                l_Sorted.Add(r);
            }

            foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l_Categories.Where(c => c.ResourceType == "Category" && !c.DisplayOrder.HasValue).OrderBy(b => b.Description))
            {
                l_Sorted.Add(r);
            }

            // The category list is copied and looked up by description. The first category with a
            // folder's name is treated as that folder's category.
            List<ResourceCategories> l_ResCatCopy = DataManager.l_ResourceCategories.ToList();

            // Iterates over a snapshot so l_Sorted can be changed inside the loop. For example,
            // "Sales" maps to category 10, whose only assigned entry is the folder "Q1", which
            // maps to category 11. If category 11 holds an assigned document with a description,
            // the walk stops and "Sales" stays. If category 11 has nothing assigned, the next pass
            // finds nothing assigned and "Sales" is removed.
            foreach (Resources fc in l_Sorted.ToList())
            {
                ResourceCategories r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == fc.Description);

                if (r_Designated != null)
                {
                    int? i_Designated = r_Designated.ResourceCategoryId;

                    while (i_Designated != null)
                    {
                        // A category counts as empty when it has no assigned document and no
                        // assigned sub-folder with a non-empty name. An empty category anywhere
                        // along the walk removes the folder being checked.
                        if (DataManager.l_ResourcesAssigned.Count(c => c.ResourceCategoryId == r_Designated.ResourceCategoryId && (c.ResourceType != "Category" || c.Description != "")) == 0)
                        {
                            l_Sorted.Remove(fc);
                            i_Designated = null;
                            break;
                        }
                        else
                        {
                            // Any assigned non-folder resource directly in this category proves
                            // the folder has content, so the walk ends and the folder is kept.
                            if (DataManager.l_ResourcesAssigned.FirstOrDefault(f => f.ResourceCategoryId == r_Designated.ResourceCategoryId && f.ResourceType != "Category") != null)
                            {
                                i_Designated = null;
                                break;
                            }
                            else
                            {
                                // Otherwise the walk follows the assigned sub-folder entries. Each
                                // name is resolved to a category, which becomes the next category
                                // for the while loop, unless that category already has assigned
                                // entries with descriptions.
                                List<Resources> l_ResCatAssigns = DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.ResourceType == "Category" && w.Description != "").ToList();

                                if (l_ResCatAssigns.Count > 0)
                                {
                                    foreach (Resources res_Loop in l_ResCatAssigns)
                                    {
                                        r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == res_Loop.Description);
                                        if (r_Designated != null)
                                        {
                                            i_Designated = r_Designated.ResourceCategoryId;
                                            r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == r_Designated.Description);
                                            if (r_Designated != null)
                                            {
                                                if (DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.Description != "").ToList().Count > 0)
                                                {
                                                    i_Designated = null;
                                                }
                                            }
                                            else
                                            {
                                                i_Designated = null;
                                            }
                                        }
                                        else
                                        {
                                            i_Designated = null;
                                        }
                                    }
                                }
                                else
                                {
                                    i_Designated = null;
                                }
                            }
                        }
                    }
                }
            }

            // Wraps each remaining folder in a list item. ShowIcon is false, but DrawBookshelfRows
            // still shows the folder icon for folder entries.
            List<BookshelfListViewItem> l_ListView = new List<BookshelfListViewItem>();

            foreach (Resources rr in l_Sorted)
            {
                BookshelfListViewItem blvi = new BookshelfListViewItem
                {
                    Active = rr.Active,
                    AllTime = rr.AllTime,
                    AmendDate = rr.AmendDate,
                    BackgroundColour = Color.White,
                    Category = rr.Category,
                    Description = rr.Description,
                    FileName = rr.FileName,
                    ThumbnailUrl = rr.ThumbnailUrl,
                    ResourceCategoryId = rr.ResourceCategoryId,
                    ResourceId = rr.ResourceId,
                    ResourceType = rr.ResourceType,
                    ShowIcon = false
                };

                // The icon comes from the thumbnail record whose id matches ThumbnailResourceId.
                // When none is loaded, IconUrl stays unset.
                Resources r_Thumbnail = DataManager.l_Resources.FirstOrDefault(f => f.ResourceId == rr.ThumbnailResourceId);

                if (r_Thumbnail != null)
                {
                    blvi.IconUrl = r_Thumbnail.ThumbnailUrl;
                }

                l_ListView.Add(blvi);
            }

            // Removes the loader that ItemClickedProgress or the constructor placed in the folder
            // header. While it is present, ItemClicked ignores taps.
            g_Folders.Children.Remove(ai_Folders);

            lbl_NoOfFolders.IsVisible = true;
            // The folder count is labelled with the translated word for "items".
            lbl_NoOfFolders.Text = l_ListView.Count.ToString() + " " + HelperMethods.GetTranslationText("items", DataManager);

            sl_ListFolders.Children.Clear();
            DrawBookshelfRows(l_ListView, sl_ListFolders, true);

        }

        /// <summary>
        /// Builds the item list the same way as the folders: filter by category or search, drop
        /// folder entries, order, prune, then draw. It finishes by scrolling to the top.
        /// </summary>
        private void DrawBookshelfItems()
        {
            ShowHideActivityLoaders(false);
            e_Search.IsEnabled = true;

            List<Resources> l_Items = new List<Resources>();

            l_Items = DataManager.l_Resources.Where(w => w.ResourceType != "Thumbnail").ToList();

            if (DataManager.l_ResourceCategories.Count > 0)
            {
                // Without a search, only items filed directly under the current category are
                // shown. With a search, items from any category match on description or file name,
                // ignoring case.
                if (string.IsNullOrWhiteSpace(e_Search.Text))
                {
                    l_Items = l_Items.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_RootCategoryId).ToList();
                }
                else
                {
                    string s_SearchTerms = e_Search.Text.ToLower();
                    l_Items = l_Items
                       .Where(w => (w.Description != null && w.Description.ToLower().Contains(s_SearchTerms)) || (w.FileName != null && w.FileName.ToLower().Contains(s_SearchTerms))).ToList();
                }

                // Folder entries are removed here because DrawBookshelfFolders lists them. They
                // are gathered first so the list isn't modified during enumeration.
                List<Resources> l_Apiremove = new List<Resources>();

                foreach (Resources r in l_Items.Where(w => w.ResourceType == "Category"))
                {
                    l_Apiremove.Add(r);
                }

                foreach (Resources r in l_Apiremove)
                {
                    l_Items.Remove(r);
                }
            }
            else
            {
                // Without any categories, every item is matched on its description. An empty
                // search term matches all items, and a null Description is treated as empty.
                string s_SearchTerms = string.IsNullOrWhiteSpace(e_Search.Text) ? "" : e_Search.Text.ToLower();
                l_Items = l_Items.Where(w => (w.Description ?? "").ToLower().Contains(s_SearchTerms)).ToList();
            }

            List<Bravatec.Core.Models.Sql.Tables.Resources> l_Sorted = new List<Bravatec.Core.Models.Sql.Tables.Resources>();

            // Same ordering rule as folders: items with DisplayOrder first in ascending order,
            // then unordered items alphabetically by description.
            foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l_Items.Where(c => c.ResourceType != "Thumbnail" && c.ResourceType != "Category" && c.DisplayOrder.HasValue).OrderBy(a => a.DisplayOrder.Value))
            {
                l_Sorted.Add(r);
            }

            foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l_Items.Where(c => c.ResourceType != "Thumbnail" && c.ResourceType != "Category" && !c.DisplayOrder.HasValue).OrderBy(b => b.Description))
            {
                l_Sorted.Add(r);
            }

            List<ResourceCategories> l_ResCatCopy = DataManager.l_ResourceCategories.ToList();

            // Applies the folder pruning walk to items whose description equals a category name.
            // Items whose description matches no category are never removed here.
            foreach (Resources fc in l_Sorted.ToList())
            {
                ResourceCategories r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == fc.Description);

                if (r_Designated != null)
                {
                    int? i_Designated = r_Designated.ResourceCategoryId;

                    while (i_Designated != null)
                    {
                        if (DataManager.l_ResourcesAssigned.Count(c => c.ResourceCategoryId == r_Designated.ResourceCategoryId && (c.ResourceType != "Category" || c.Description != "")) == 0)
                        {
                            l_Sorted.Remove(fc);
                            i_Designated = null;
                            break;
                        }
                        else
                        {
                            if (DataManager.l_ResourcesAssigned.FirstOrDefault(f => f.ResourceCategoryId == r_Designated.ResourceCategoryId && f.ResourceType != "Category") != null)
                            {
                                i_Designated = null;
                                break;
                            }
                            else
                            {
                                List<Resources> l_ResCatAssigns = DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.ResourceType == "Category" && w.Description != "").ToList();

                                if (l_ResCatAssigns.Count > 0)
                                {
                                    foreach (Resources res_Loop in l_ResCatAssigns)
                                    {
                                        r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == res_Loop.Description);
                                        if (r_Designated != null)
                                        {
                                            i_Designated = r_Designated.ResourceCategoryId;
                                            r_Designated = l_ResCatCopy.FirstOrDefault(f => f.Description == r_Designated.Description);
                                            if (r_Designated != null)
                                            {
                                                if (DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.Description != "").ToList().Count > 0)
                                                {
                                                    i_Designated = null;
                                                }
                                            }
                                            else
                                            {
                                                i_Designated = null;
                                            }
                                        }
                                        else
                                        {
                                            i_Designated = null;
                                        }
                                    }
                                }
                                else
                                {
                                    i_Designated = null;
                                }
                            }
                        }
                    }
                }
            }

            List<BookshelfListViewItem> l_ListView = new List<BookshelfListViewItem>();

            foreach (Resources rr in l_Sorted)
            {
                BookshelfListViewItem blvi = new BookshelfListViewItem
                {
                    Active = rr.Active,
                    AllTime = rr.AllTime,
                    AmendDate = rr.AmendDate,
                    BackgroundColour = Color.White,
                    Category = rr.Category,
                    Description = rr.Description,
                    FileName = rr.FileName,
                    ThumbnailUrl = rr.ThumbnailUrl,
                    ResourceCategoryId = rr.ResourceCategoryId,
                    ResourceId = rr.ResourceId,
                    ResourceType = rr.ResourceType,
                    ShowIcon = true,
                };

                // During a search, items sharing a description get the category name appended. For
                // example, two "Handbook" hits become "Handbook (HR)" and "Handbook (Sales)".
                if (!string.IsNullOrWhiteSpace(e_Search.Text))
                {
                    if (l_Sorted.Count(c => c.Description == rr.Description) > 1)
                    {
                        if (rr.Category == null)
                        {
                            // When Category is null, it is filled in from the cached category
                            // list. The value is written onto the resource object taken from the
                            // shared list, so it stays set for later draws.
                            ResourceCategories rc_Cat = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rr.ResourceCategoryId);
                            if (rc_Cat != null)
                            {
                                rr.Category = rc_Cat.Description;
                            }
                        }
                        blvi.Description = rr.Description + " (" + rr.Category + ")";

                    }
                }

                Resources r_Thumbnail = DataManager.l_Resources.FirstOrDefault(f => f.ResourceId == rr.ThumbnailResourceId);

                if (r_Thumbnail != null)
                {
                    blvi.IconUrl = r_Thumbnail.ThumbnailUrl;
                }
                l_ListView.Add(blvi);
            }

            lbl_NoOfItems.IsVisible = true;
            lbl_NoOfItems.Text = l_ListView.Count.ToString() + " " + HelperMethods.GetTranslationText("items", DataManager);

            sl_ListItems.Children.Clear();
            DrawBookshelfRows(l_ListView, sl_ListItems, false);

            // Removing the item loader marks the item section as loaded.
            g_Items.Children.Remove(ai_Items);

            // Scrolls back to the top without animation, so a new folder or search result starts
            // at its first row.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await sv.ScrollToAsync(0, 0, false);
            }
            );

        }

        /// <summary>
        /// Places the given list items into the parent grid. Folders in grid design become tiles,
        /// filled left to right with a new row every folderColumns items. For example, with 3
        /// columns, items 0 to 2 go in row 0 and item 3 starts row 1 at column 0. Every other case
        /// is one row per item.
        /// </summary>
        private void DrawBookshelfRows(List<BookshelfListViewItem> l_ToDraw, Grid sl_Parent, bool DrawFolders)
        {

            sl_Parent.Children.Clear();
            // Row definitions are replaced, not appended to, so a redraw doesn't keep the row
            // heights of the previous draw.
            sl_Parent.RowDefinitions = new RowDefinitionCollection();


            bool b_DisplayOrder = DrawFolders && this.DataManager.Options.BookshelfGridDesign;

            int gridRowNumber = -1;
            int folderColumns = b_DisplayOrder ? i_FolderColumns : 1;

            for (int i = 0; i < l_ToDraw.Count; i++)
            {
                BookshelfListViewItem blvi_Category = l_ToDraw[i];

                // The tap handler reads everything it needs back from the row. StyleId holds the
                // category id (empty when there is none), ClassId holds the resource type, and
                // AutomationId holds the folder name for folders or the resource id for items.
                Grid grid = new Grid()
                {
                    StyleId = blvi_Category.ResourceCategoryId.HasValue ? blvi_Category.ResourceCategoryId.Value.ToString() : "",
                    ClassId = blvi_Category.ResourceType,
                    AutomationId = DrawFolders ? blvi_Category.Description : blvi_Category.ResourceId.ToString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(b_DisplayOrder ? 5 : 0)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


                StackLayout stackLayout = new StackLayout()
                {
                    Spacing = 5,
                    VerticalOptions = LayoutOptions.Center,
                };

                // Tile mode stacks the icon over the title in a 120-point cell. List mode puts
                // them side by side in a 55-point row.
                if (b_DisplayOrder)
                {
                    ListViewRowHeight = 120;
                    stackLayout.Orientation = StackOrientation.Vertical;
                    stackLayout.HorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    ListViewRowHeight = 55;
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ListViewRowHeight, GridUnitType.Absolute) });
                    stackLayout.Orientation = StackOrientation.Horizontal;
                }





                // Folder entries always show the embedded folder icon. Other entries show their
                // thumbnail URL, and only when ShowIcon is set, which is true for items.
                CachedImageExtended imageExtended = new CachedImageExtended()
                {
                    Source = blvi_Category.ResourceType == "Category" ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_resource.png") : blvi_Category.IconUrl,
                    HorizontalOptions = b_DisplayOrder ? LayoutOptions.Center : LayoutOptions.Start,
                    Margin = new Thickness(5, 0),
                    IsVisible = blvi_Category.ResourceType == "Category" || blvi_Category.ShowIcon,
                    DownsampleToViewSize = true
                };

                Label label_Title = new Label()
                {
                    TextColor = DataManager.Options.DarkerGrey,
                    HorizontalOptions = b_DisplayOrder ? LayoutOptions.Center : LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(b_DisplayOrder ? 5 : 20, 5, 5, 5),
                    FontSize = DataManager.Options.PrimaryTextSize,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = DataManager.Options.TextFamily
                };

                label_Title.Text = blvi_Category.TitleText;

                stackLayout.Children.Add(imageExtended);
                stackLayout.Children.Add(label_Title);

                // The white rounded box is added first so it sits behind the icon and title.
                grid.Children.Add(new BoxView
                {
                    AutomationId = "bks_BookshelfItem",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 5,
                    BackgroundColor = Color.White
                });

                grid.Children.Add(stackLayout);

                // Each row gets its own recognizer. ItemClicked receives the tapped row Grid as
                // its sender.
                TapGestureRecognizer tappedGesture = new TapGestureRecognizer();
                tappedGesture.Tapped += ItemClicked;
                grid.GestureRecognizers.Add(tappedGesture);

                // A new fixed-height row is added each time the index wraps back to column 0.
                if (i % folderColumns == 0)
                {
                    sl_Parent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ListViewRowHeight, GridUnitType.Absolute) });
                    gridRowNumber++;
                }

                sl_Parent.Children.Add(grid, i % folderColumns, gridRowNumber);
            }
        }

        #endregion Draw Bookshelf

        #region Translations
        /// <summary>
        /// Maps a file type or extension, in any letter case, to a display name. Unrecognised
        /// values are returned unchanged, keeping their original case.
        /// </summary>
        internal static string GetResourceTypeDescription(string ResourceType)
        {
            switch (ResourceType.ToLower())
            {
                case "category":
                    return "Folder";
                case "doc":
                case "docx":
                    return "Microsoft Word";
                case "bmp":
                case "jpg":
                case "png":
                case "gif":
                case "jpeg":
                case "image":
                    return "Image";
                case "pdf":
                    return "Adobe PDF";
                case "ppt":
                case "pptx":
                    return "Microsoft Powerpoint";
                case "rtf":
                case "txt":
                    return "Text File";
                case "wmv":
                case "mp4":
                    return "Video";
                case "xls":
                case "xlsx":
                    return "Microsoft Excel";
                case "wma":
                case "mp3":
                case "wav":
                case "audio":
                    return "Audio";
                default:
                    return ResourceType;
            }
        }
        #endregion Translations

        #region Interactions

        /// <summary>
        /// Enters a child folder. It extends the breadcrumb, puts the loaders back into both
        /// headers, logs the action, makes the child the current category and starts fetching its
        /// resources.
        /// </summary>
        private void ItemClickedProgress(ResourceCategories rc)
        {
            lbl_BackNavText.Text = lbl_BackNavText.Text + " > " + rc?.Description;

            g_Items.Children.Add(ai_Items, 0, 1);
            // While this loader sits in the folder header, ItemClicked ignores taps.
            // DrawBookshelfFolders removes it once the child's resources are drawn.
            g_Folders.Children.Add(ai_Folders, 0, 1);

            DataManager.RecordActivity(34, "Bookshelf - Folder Selected - ResourceCategoryId:" + rc.ResourceCategoryId.ToString());

            i_RootCategoryId = rc.ResourceCategoryId;
            // The fetch is started but not awaited, so the guard below is released straight away.
            // The loader added above is what blocks taps until the redraw.
            GetResourcesByCategory(i_RootCategoryId);

            Interlocked.Exchange(ref _isNavigating, 0);
        }

        /// <summary>
        /// A tap is ignored while a loader is in the folder header. Otherwise it claims the
        /// navigation guard and opens the tapped row using the metadata stored on it.
        /// </summary>
        private async void ItemClicked(object sender, EventArgs e)
        {
            var tappedItem = (Grid)sender;

            if (g_Folders.Children.Where(t => t is ActivityIndicator).Count() == 0)
            {
                if (Interlocked.Exchange(ref _isNavigating, 1) != 0)
                {
                    return;
                }

                if (tappedItem != null)
                {
                    int CatId = 0;
                    // An empty StyleId, which means the item has no category, fails to parse and
                    // leaves CatId at 0, skipping the disclaimer lookup.
                    int.TryParse(tappedItem.StyleId, out CatId);
                    OpenResourceItemOrCat(tappedItem.ClassId, tappedItem.AutomationId, CatId);
                }
            }
        }

        /// <summary>
        /// For folders, id is the folder name, matched against the children of the current
        /// category. For other resources, id is the resource id as text. A category disclaimer must
        /// be accepted before the resource opens.
        /// </summary>
        private async void OpenResourceItemOrCat(string resourcetype, string id, int? CatId)
        {
            if (resourcetype == "Category")
            {
                ResourceCategories rc_Sel = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ParentCategoryId == i_RootCategoryId && f.Description == id);
                if (rc_Sel != null)
                {
                    ItemClickedProgress(rc_Sel);
                }
                else
                {
                    // The guard has to be released here, because no navigation follows when the
                    // folder name matches no child category.
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
            }
            else
            {
                Resources r = DataManager.l_Resources.Where(t => t.ResourceId.ToString() == id).FirstOrDefault();
                if (CatId != null && CatId != 0)
                {
                    ResourceCategories rc_Sel = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == CatId);
                    if (rc_Sel != null && rc_Sel.Disclaimer != null)
                    {
                        // Declining releases the guard and returns, so the search text is kept.
                        // Accepting opens the resource and also returns before the search box is
                        // cleared.
                        var answer = await parentPage.DisplayAlert("Disclaimer", rc_Sel.Disclaimer, "Accept", "Decline");
                        if (answer)
                        {
                            DecipherResourceType(r);
                            return;
                        }
                        else
                        {
                            Interlocked.Exchange(ref _isNavigating, 0);
                            return;
                        }
                    }
                    else
                    {
                        DecipherResourceType(r);
                    }
                }
                else
                {
                    DecipherResourceType(r);
                }
            }

            // Clearing the search fires TextChanged and starts the debounce timer again, which
            // later redraws the lists.
            e_Search.Text = "";
        }

        /// <summary>
        /// Chooses how to open a resource. Video types go through a storage URL lookup and the
        /// video player. YouTube links play directly. Zip files are refused on iOS. Absolute http
        /// or https file names open directly, and everything else gets a storage URL first.
        /// </summary>
        public void DecipherResourceType(Resources r)
        {
            if (r.ResourceType == "Category")
            {
                OpenResourceItemOrCat(r.ResourceType, r.Description, r.ResourceCategoryId);
            }
            else
            {
                // Video is recognised by the type starting with "mp4", "video" or "mov", in any
                // case.
                if (r.ResourceType.ToLower().StartsWith("mp4", StringComparison.OrdinalIgnoreCase) || r.ResourceType.ToLower().StartsWith("video", StringComparison.OrdinalIgnoreCase) || r.ResourceType.ToLower().StartsWith("mov", StringComparison.OrdinalIgnoreCase))
                {
                    r_ClickedResource = r;

                    DataManager.RecordActivity(34, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());

                    try
                    {

                        // "&" is escaped so the file name stays inside the Filename query value.
                        // The storage name is "{ResourceId}_{FileName}", so id 42 with "a&b.mp4"
                        // is requested as "42_a%26b.mp4".
                        string s_File = r.FileName.Replace("&", "%26");

                        // The request blocks until it returns. Item2 of the result tuple is the
                        // name-to-URL map, and its values are passed on in the order the
                        // dictionary gives them.
                        var urlMap = Task.Run(async () => await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(r.ResourceId).ToString() + "_" + s_File, RequestMethod.Get)).Result.Item2;
                        GetAzureStorageUrlVideoCompleted(urlMap.Values.ToList());
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("News/AzureUrl");
                        Interlocked.Exchange(ref _isNavigating, 0);
                    }
                }
                else
                {
                    if (r.ResourceType.ToLower() == "url")
                    {
                        // YouTube links are played straight from the file name and release the
                        // guard immediately.
                        if (r.FileName.ToLower().Contains("youtube.com/") || r.FileName.ToLower().Contains("youtu.be/"))
                        {
                            DataManager.RecordActivity(34, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());

                            DataManager.PlayVideo(r.Description, r.FileName, Convert.ToInt32(r.ResourceId));

                            Interlocked.Exchange(ref _isNavigating, 0);

                            return; // dont notify API
                        }
                    }

                    // The check uses Device.RuntimePlatform, so only iOS is affected, and the
                    // guard is released because nothing will be opened.
                    if (r.ResourceType.ToLower() == "zip" && Device.RuntimePlatform == "iOS")
                    {
                        parentPage.DisplayAlert("Notice", "The resource type '" + r.ResourceType.ToLower() + "' is not supported on iOS devices. Please go to our web console to view this resource.", "Close");
                        Interlocked.Exchange(ref _isNavigating, 0);
                        return;
                    }

                    DataManager.RecordActivity(34, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());

                    // File names that are already absolute web addresses skip the storage lookup,
                    // so r_ClickedResource isn't updated on this path.
                    if (r.FileName.ToLower().StartsWith("http://", StringComparison.OrdinalIgnoreCase) || r.FileName.ToLower().StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        OpenBookshelfItem(Convert.ToInt32(r.ResourceId), r.FileName, r.Description, r.ResourceType);
                    }
                    else
                    {
                        r_ClickedResource = r;

                        try
                        {
                            string s_File = r.FileName.Replace("&", "%26");

                            var urlMap = Task.Run(async () => await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(r.ResourceId).ToString() + "_" + s_File, RequestMethod.Get)).Result.Item2;
                            GetAzureStorageUrlCompleted(urlMap.Values.ToList());
                        }
                        catch
                        {
                            DataManager.APIFaultMessage("News/AzureUrl");
                            Interlocked.Exchange(ref _isNavigating, 0);
                        }

                    }
                }
            }


        }

        /// <summary>
        /// Plays the first returned URL. If it is blank, nothing is played and the guard is
        /// released.
        /// </summary>
        private void GetAzureStorageUrlVideoCompleted(List<string> result)
        {
            string Url;

            try
            {
                Url = result.FirstOrDefault();

                if (!string.IsNullOrWhiteSpace(Url))
                {

                    // Playback must start on the main thread, and the guard is released only once
                    // playback has been started there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DataManager.PlayVideo(r_ClickedResource.Description, Url, Convert.ToInt32(r_ClickedResource.ResourceId));
                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                }
                else
                {
                    Interlocked.Exchange(ref _isNavigating, 0);
                }

            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }

        /// <summary>
        /// Takes the first URL returned by the storage lookup and opens it with the clicked
        /// resource's id, description and type.
        /// </summary>
        private void GetAzureStorageUrlCompleted(List<string> result)
        {
            try
            {
                string Url = result.FirstOrDefault();

                // An empty result shows an alert and releases the guard.
                if (string.IsNullOrWhiteSpace(Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        parentPage.DisplayAlert("Oops!", "No Url found", "OK");
                    });
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
                else
                {
                    OpenBookshelfItem(Convert.ToInt32(r_ClickedResource.ResourceId), Url, r_ClickedResource.Description, r_ClickedResource.ResourceType);
                }
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }


        /// <summary>
        /// Marks the resource as opened on the server, then shows it. The shown code uses three
        /// routes: the system launcher, a pushed page with a web view, or a platform document
        /// intent for PDFs on Android.
        /// </summary>
        private void OpenBookshelfItem(int ResourceId, string Url, string Description, string resourceType = null)
        {
            try
            {
                // The request blocks until it returns. A failure only shows a fault message, and
                // the item still opens.
                var result = Task.Run(async () => await DataManager.api.CallApiAsync<bool>
                   ($"/v1/bookshelf/MarkResource?Id={ResourceId}&MultiuserId={DataManager.MultiUser.MultiUserId}",
                   RequestMethod.Put)).Result;
            }
            catch
            {
                DataManager.APIFaultMessage("Bookshelf/MarkResource");
            }

            // Page body with a centred loader. It is used by the HTML route, where the loader is
            // removed once the web view has navigated.
            Grid openPage = new Grid
            {
                BackgroundColor = Color.White
            };

            var pageLoader = new ActivityIndicator
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsEnabled = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            openPage.Children.Add(pageLoader, 0, 0);

            // For link-type addresses, the launcher is used when the top page of the main
            // navigation stack is an ActivityCenter. Otherwise a page is pushed that shows the
            // address as a full-width image inside a web view.
            if (FileTypeExtentions.GetFileType(Url) == FileType.Url)
            {
                if (global::Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is ActivityCenter)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new Uri(Url, UriKind.Absolute));
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        string htmlString = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:100%;text-align:center;\"><img style=\"width:100%;\" src=\"" + Bravatec.Xamarin.Forms.HelperMethods.GetUrl(Url) + "\" /></div></body></html>";
                        ContentPage openWebpage = new ContentPage() { Title = Description, BackgroundColor = DataManager.Options.PageBackground };

                        CustomWKWebView wv = new CustomWKWebView
                        {
                            BackgroundColor = DataManager.Options.PageBackground,
                            IsVisible = true
                        };
                        openPage.Children.Add(wv, 0, 0);
                        // The loader is removed once, on the first navigation. Later navigations
                        // find it gone and return early.
                        wv.Navigated += (object sender, WebNavigatedEventArgs e) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (pageLoader == null || !openPage.Children.Contains(pageLoader))
                                    return;
                                wv.IsVisible = true;
                                openPage.Children.Remove(pageLoader);
                            });
                        };

                        wv.Source = new HtmlWebViewSource() { Html = htmlString };

                        Navigation.PushAsync(openWebpage);

                        NavigationPage.SetHasNavigationBar(openWebpage, DataManager.Options.ShowNavBarMenu);
                        NavigationPage.SetHasBackButton(openWebpage, Device.RuntimePlatform == Device.iOS);
                        openWebpage.Content = wv;

                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                }
            }
            else
            {

                // On Android, anything that isn't video or a link is handed off rather than shown
                // in a web view. PDFs use the device service, and other files use the system
                // launcher.
                if (Device.RuntimePlatform == Device.Android && FileTypeExtentions.GetFileType(Url) != FileType.Video && FileTypeExtentions.GetFileType(Url) != FileType.Url)
                {
                    if (FileTypeExtentions.GetFileType(Url) == FileType.Pdf)
                    {
                        var dev = DependencyService.Get<IDevice>();

                        if (dev != null)
                        {
                            // On the older API level, storage permission is checked first. When it
                            // is missing, an alert explains this and nothing opens. When it is
                            // granted, the device service downloads and opens the file and reports
                            // back through IntentHandler.
                            if (dev.OldAPILevel())
                            {
                                try
                                {
                                    Device.BeginInvokeOnMainThread(async () => {

                                        if (await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                        {

                                            await parentPage.DisplayAlert(
                                                HelperMethods.GetTranslationText("Need Access", this.DataManager),
                                                HelperMethods.GetTranslationText("This app requires access to storage in order to download files", this.DataManager).ToString(), "OK");

                                        }
                                        else
                                        {
                                            DependencyService.Get<IDevice>().IntentDocument(ResourceId, Url, IntentHandler, resourceType);
                                        }
                                    });
                                }
                                catch { }
                            }
                            else
                            {
                                // On newer API levels, the PDF opens in a new page instead.
                                // Non-ASCII characters are encoded and spaces become "%20".
                                HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ", "%20"));
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Launcher.TryOpenAsync(new Uri(Url, UriKind.Absolute));
                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Launcher.TryOpenAsync(new Uri(Url, UriKind.Absolute));
                        });
                    }

                    // The guard is released as soon as the open is requested, before the launcher
                    // or download finishes.
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
                else
                {
                    // Video on Android and every file on other platforms. Android hands the URL to
                    // the launcher. Elsewhere, PDFs go to the launcher and other files open in a
                    // pushed web view.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ContentPage openWebpage = new ContentPage() { Title = Description, BackgroundColor = DataManager.Options.PageBackground };
                        NavigationPage.SetHasNavigationBar(openWebpage, DataManager.Options.ShowNavBarMenu);

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Launcher.TryOpenAsync(new Uri(HelperMethods.GetUrl(Url)));
                            });
                        }
                        else
                        {
                            // The PDF check reads the type of r_ClickedResource, which is set only
                            // when the URL came from a storage lookup. Direct web links keep the
                            // type of an earlier resource.
                            if (r_ClickedResource != null && r_ClickedResource.ResourceType.ToLower().Contains("pdf"))
                            {
                                // For example, "my file é.pdf" has its non-ASCII character encoded
                                // and its space turned into "%20" before it is parsed as an
                                // absolute Uri.
                                string newUrl = Url.EncodeNonAsciiCharacters();
                                newUrl = newUrl.Replace(" ", "%20");
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Launcher.TryOpenAsync(new Uri(newUrl, UriKind.Absolute));
                                });

                            }
                            else
                            {
                                string sUrl = Url.EncodeNonAsciiCharacters();
                                WebView wvWebsite = new WebView() { BackgroundColor = DataManager.Options.PageBackground };

                                openWebpage.Content = wvWebsite;
                                Navigation.PushAsync(openWebpage);
                                wvWebsite.Source = HelperMethods.GetUrl(sUrl);
                            }

                        }

                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                }
            }
        }


        /// <summary>
        /// Called by the device service as a download progresses. It ignores null arguments and
        /// updates that are neither complete nor failed, since || binds looser than &amp;&amp;.
        /// </summary>
        private void IntentHandler(DownloadEventArgs downloadArgs)
        {
            if (downloadArgs == null || !downloadArgs.Complete && downloadArgs.Exception == null)
                return;

            // A failed download's file is deleted without awaiting. It is still queued below, so
            // RemoveTempCache may try to delete it again, and any error there is swallowed.
            if (downloadArgs.Exception != null)
                downloadArgs.File.DeleteAsync();

            _filesToRemoveOnAppearing.Add(downloadArgs.File);
        }
        #endregion Interactions

        #region Search
        /// <summary>
        /// Polled every 0.1 seconds. Returning true keeps the timer running and false stops it. A
        /// change since the last tick restarts the wait, and the search runs once the text has
        /// stayed the same for more than 0.5 seconds. For example, text last changed at t = 0 is
        /// acted on at the first tick after t = 0.5, about 0.6 seconds in.
        /// </summary>
        private bool SearchTimer()
        {
            if (e_Search.Text != s_SearchTerm)
            {
                s_SearchTerm = e_Search.Text;
                dt_SearchTime = DateTime.Now;
                return true;
            }
            else if ((DateTime.Now - dt_SearchTime).TotalSeconds > 0.5)
            {
                // An empty search, or the fixed user id checked in the constructor, only redraws
                // from the cached lists. The draw methods then filter by the search box text.
                if (s_SearchTerm == "" || PlaceholderMuId)
                {
                    DataManager.RecordActivity(37, "Bookshelf - Search Text Changed - ");

                    DrawBookshelfFolders();
                    DrawBookshelfItems();
                }
                else
                {
                    // Only one server search runs at a time. While one is running, a settled term
                    // is dropped and the timer still stops.
                    if (!b_SearchQueryRunning)
                    {
                        b_SearchQueryRunning = true;

                        ShowHideActivityLoaders(true);
                        // Both counters show "Searching" until SearchBookshelfCompleted redraws
                        // and replaces them with counts.
                        lbl_NoOfFolders.Text = HelperMethods.GetTranslationText("Searching", DataManager);
                        lbl_NoOfItems.Text = HelperMethods.GetTranslationText("Searching", DataManager);

                        DataManager.RecordActivity(37, "Bookshelf - Search Text Changed - " + e_Search.Text);

                        try
                        {
                            // The request blocks until it returns. The term is appended to the
                            // query string as typed, with no encoding.
                            var (success, l_Res) = Task.Run(async () => await DataManager.api.CallApiAsync<List<Resources>>(
                                                    "/v1/bookshelf/SearchBookshelf?SearchTerm=" + e_Search.Text,
                                                    RequestMethod.Get)
                                                ).Result;

                            if (success)
                            {
                                SearchBookshelfCompleted(l_Res);
                            }
                            else
                            {
                                parentPage.DisplayAlert("Oops", "Search found no results", "OK");
                            }
                        }
                        catch
                        {
                            DataManager.APIFaultMessage("Bookshelf/SearchBookshelf");
                        }

                        b_SearchQueryRunning = false;
                    }
                }

                // Clearing this lets the next keystroke start a fresh timer.
                b_SearchTimerRunning = false;
                return false;
            }
            return true;

        }


        /// <summary>
        /// Adds search results that aren't cached yet to l_Resources. Folder entries are kept only
        /// when they match a child of the current category by name. Other results are kept when
        /// they have no category, or when their category is listed once and its parent chain can be
        /// followed up to a category whose parent is 0.
        /// </summary>
        private void SearchBookshelfCompleted(List<Bravatec.Core.Models.Sql.Tables.Resources> l)
        {
            try
            {
                foreach (Bravatec.Core.Models.Sql.Tables.Resources r in l)
                {
                    if (DataManager.l_Resources.Count(c => c.ResourceId == r.ResourceId) == 0)
                    {
                        if (r.ResourceType == "Category")
                        {
                            if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == this.i_RootCategoryId && c.Description == r.Description) > 0)
                            {
                                DataManager.l_Resources.Add(r);
                            }
                        }
                        else
                        {
                            if (r.ResourceCategoryId == null || r.ResourceCategoryId == 0 || (r.ResourceCategoryId != null && DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == r.ResourceCategoryId.Value) == 1))
                            {
                                // A result with a null ResourceCategoryId matches no category
                                // here and is added below.
                                ResourceCategories res_Assigned = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == r.ResourceCategoryId);

                                if (res_Assigned != null && res_Assigned.ParentCategoryId != 0)
                                {
                                    // Walks upward through ParentCategoryId. For example, a result
                                    // in category 7 whose parent is 3, with 3 having parent 0,
                                    // ends at 3 and is added. If category 3 isn't cached, the walk
                                    // ends with null and the result is skipped.
                                    while (res_Assigned.ParentCategoryId != 0)
                                    {
                                        res_Assigned = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == res_Assigned.ParentCategoryId);

                                        if (res_Assigned == null)
                                        {
                                            break;
                                        }
                                    }

                                    if (res_Assigned != null)
                                    {
                                        DataManager.l_Resources.Add(r);
                                    }
                                }
                                else
                                {
                                    DataManager.l_Resources.Add(r);
                                }

                            }
                        }
                    }
                }

                // After a search, the view resets to the starting category and clears the
                // breadcrumb. The draw methods then list every cached match of the search text
                // across categories.
                Device.BeginInvokeOnMainThread(() =>
                {
                    g_BackToRoot.IsVisible = false;

                    i_RootCategoryId = i_BaseCategoryId;
                    lbl_BackNavText.Text = "";

                    DrawBookshelfFolders();
                    DrawBookshelfItems();

                    ShowHideActivityLoaders(false);
                });

                // Reset here and again by SearchTimer after this method returns, so the flag is
                // cleared on both paths.
                b_SearchQueryRunning = false;
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }


        }
        #endregion Search

        private void Tap_Info_Tapped(object sender, EventArgs e)
        {
            Image image = (Image)sender;
            parentPage.DisplayAlert(image.AutomationId, image.ClassId, "OK");
        }

        /// <summary>
        /// Shows or hides the general and search spinners on the main thread, so it can be called
        /// after an await or from a timer. The folder and item loaders are handled separately, by
        /// adding them to and removing them from their header grids.
        /// </summary>
        private void ShowHideActivityLoaders(bool Show)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ai_Loading.IsVisible = Show;
                ai_Loading.IsRunning = Show;
                ai_Search.IsVisible = Show;
                ai_Search.IsRunning = Show;
            });

        }
    }
}
