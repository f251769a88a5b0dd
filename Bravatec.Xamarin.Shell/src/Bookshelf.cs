/*
 * Shows a library page for browsing a tree of resource categories (folders) and resources (items)
 * loaded from the bookshelf API, and opens a tapped resource in a way that depends on its type and
 * the platform. Loaded data is kept in lists on the shared DataManager. The constructor builds the
 * layout, and CallData then starts, after a short delay, a chain of calls: categories, then
 * assigned resources, then the current folder's resources. That chain ends by redrawing through
 * DrawBookshelfFolders, DrawBookshelfItems and DrawBookshelfRows. Taps go through ItemClicked or
 * Tap_Trend_Tapped to OpenResourceItemOrCat and DecipherResourceType, which either open a
 * subfolder or find a file URL and pass it to OpenBookshelfItem. A separate request fills a
 * horizontal trending strip, and searches are merged into the cache before being drawn, while the
 * integer _isNavigating, swapped with Interlocked, marks a tap or search in progress and is reset
 * to 0 by the completion and error branches.
 */
using Bravatec.Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ResourceCategories = Bravatec.Core.Models.Sql.Tables.ResourceCategories;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;
using Bravatec.Xamarin.Shell.Controls.Legacy;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The page is built by code in the constructor rather than by markup, and the false passed to
    /// the MenuContainerPage base is forwarded unchanged.
    /// </summary>
    public class Bookshelf : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// 0 means idle and 1 means a tap or search is being handled. Interlocked.Exchange returns
        /// the previous value, so a handler that swaps in 1 and gets 1 back knows another action is
        /// running and drops its own tap.
        /// </summary>
        private int _isNavigating = 0;
        /// <summary>
        /// Holds the API client, display options and the cached category and resource lists, which
        /// stay alive beyond this page, so later visits reuse data loaded here.
        /// </summary>
        private DataManager DataManager { get; set; }
        /// <summary>
        /// The folder whose contents are shown now. It changes when a folder is opened, when Back
        /// is tapped, and when search results reset the view to the starting folder.
        /// </summary>
        public int i_RootCategoryId;
        /// <summary>
        /// The folder the page was opened on. Back never climbs past it, and the Back row is shown
        /// only while the current folder differs from it.
        /// </summary>
        int i_BaseCategoryId;
        CustomEntry e_Search;
        Grid sl_ListFolders, sl_ListItems;
        Label lbl_NoOfItems, lbl_NoOfFolders;
        /// <summary>
        /// Stays 1 for a plain list. In the grid design it becomes the number of 120-unit tiles
        /// that fit the main page width, and DrawBookshelfRows uses it as the row length for
        /// folders.
        /// </summary>
        int i_FolderColumns = 1;
        /// <summary>
        /// The last term sent to search. The search tap skips a term equal to it, and an empty
        /// value makes SearchTimer redraw from the cache instead of calling the API.
        /// </summary>
        string s_SearchTerm = "";
        DateTime dt_SearchTime = DateTime.Now;
        /// <summary>
        /// Set before a file URL lookup so the completion methods know which resource's
        /// description, id and type to open, since they receive only the URL list.
        /// </summary>
        Resources r_ClickedResource;
        /// <summary>
        /// Keeps a second search request from starting while one is awaited. It is cleared by
        /// SearchBookshelfCompleted or by the cleanup block at the end of SearchTimer.
        /// </summary>
        bool b_SearchQueryRunning;
        TapGestureRecognizer tapped = new TapGestureRecognizer();
        TapGestureRecognizer tap_info = new TapGestureRecognizer();
        TapGestureRecognizer tap_Trend = new TapGestureRecognizer();
        /// <summary>
        /// ai_Folders and ai_Items sit in the section headers while a folder loads. They are
        /// removed when the draws finish and re-added by ItemClickedProgress, and ItemClicked
        /// ignores taps while ai_Folders is present.
        /// </summary>
        ActivityIndicator ai_Loading, ai_Items, ai_Folders;
        StackLayout sl_MainBody = new StackLayout();
        BookshelfListViewItem blvi;
        List<Bravatec.Xamarin.Forms.GenericNotes> ResourceCategoryDescriptions = new List<Bravatec.Xamarin.Forms.GenericNotes>();
        /// <summary>
        /// Height of each drawn row: DrawBookshelfRows sets it to 120 for grid tiles or 55 for list
        /// rows, just before it is read for the row definitions.
        /// </summary>
        int ListViewRowHeight = 55;
        TapGestureRecognizer tap_BackNav = new TapGestureRecognizer();
        /// <summary>
        /// Downloaded files reported by IntentHandler. They are deleted by RemoveTempCache when the
        /// page disappears or is finalized.
        /// </summary>
        List<PCLStorage.IFile> _filesToRemoveOnAppearing = new List<PCLStorage.IFile>();
        Page parentPage;
        bool selectMode;
        /// <summary>
        /// Trending is on by default. A configuration entry can switch it off in the constructor,
        /// and the scroll handler and DrawTrendingResources both check it.
        /// </summary>
        bool b_hasTrending = true;
        protected override void OnDisappearing()
        {
            // Removing the downloads here means files opened in an external app are deleted once
            // the user leaves the page, not while they may still be in use.
            RemoveTempCache();
            base.OnDisappearing();
        }

        ILoadingOverlayControl _overlayController;
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // Resolved from DependencyService on first use and then kept. Callers still test
                // it for null before showing or hiding the overlay.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        Grid g_Trending, g_BackToRoot, g_Folders, g_Items, g_Entry;
        Label lbl_BackNavText;
        /// <summary>
        /// True when the multi-user id equals one fixed value. In that case the trending strip is
        /// not built, no trending request is made, and SearchTimer redraws from the cache instead
        /// of querying the API.
        /// </summary>
        bool PlaceholderMuId;
        /// <summary>
        /// Set once the trending strip ends up empty, after which the scroll handler stops fading
        /// and resizing it.
        /// </summary>
        bool b_NoTrendingItems;
        /// <summary>
        /// Trending results converted to Resources. Tap_Trend_Tapped looks a tapped card up here by
        /// the ResourceId stored in the card's ClassId.
        /// </summary>
        List<Resources> l_Res = new List<Resources>();
        ScrollView sv;
        /// <summary>
        /// Builds three rows in g_Main: a 60-unit search bar, a star-sized row for the trending
        /// strip, and an auto-sized row holding the scroll view with the Back row, folders and
        /// items. It then starts loading the data.
        /// </summary>
        public Bookshelf(DataManager dataManager, int RootCategoryId,
           Page parentPage = null,
           bool selectMode = false,
           Color? searchBackgroundColor = null,
           Color? searchBarBackgroundColor = null) : base(false)
        {
            DataManager = dataManager;
            // Both ids start equal, so the Back row stays hidden and the first load shows the
            // starting folder.
            i_BaseCategoryId = i_RootCategoryId = RootCategoryId;
            PlaceholderMuId = DataManager.MultiUser.MultiUserId == 2090299 ? true : false;
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            this.parentPage = parentPage;
            this.selectMode = selectMode;
            ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == RootCategoryId);
            if (rc != null)
            {
                Title = rc.Description;
            }
            // The final title comes from the configured "Library" page title when one exists,
            // otherwise from the translation of "Library", so it replaces any category description
            // assigned just above.
            Title = (DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Library")) ? DataManager.Options.PageTitles["Library"] : HelperMethods.GetTranslationText("Library", DataManager);
            Grid g_Main = new Grid() { Padding = 0, RowSpacing = 0, BackgroundColor = dataManager.Options.PageBackground };
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            // Column 0 (40 units) holds the search button, icon and tap target; column 1 holds the
            // entry.
            g_Entry = new Grid() { BackgroundColor = Color.White, Padding = 10 };
            g_Entry.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            g_Entry.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            // The entry starts disabled. DrawBookshelfFolders and DrawBookshelfItems enable it, so
            // a search cannot start before the first data has been drawn.
            e_Search = new CustomEntry()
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
            g_Main.Children.Add(g_Entry);

            // This transparent box is added to column 0 after the button and the icon, so it lies
            // on top of them and receives the tap that runs a search.
            BoxView topLine = new BoxView()
            {
                AutomationId = "Campus Run Search",
                Color = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
            g_Entry.Children.Add(new Button()
            {
                Text = "",
                BackgroundColor = Color.LightGray,
                BorderColor = Color.LightGray,
                CornerRadius = 5,
                BorderWidth = 1
            });

            g_Entry.Children.Add(new SvgCachedImage()
            {
                Source = SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_search.svg"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 10),
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30
            });
            g_Entry.Children.Add(topLine);
            g_Entry.Children.Add(e_Search, 1, 0);
            // Typing alone never searches. Only a blank box reacts here, by marking the page busy,
            // forgetting the term and letting SearchTimer redraw the current folder from the
            // cache.
            e_Search.TextChanged += (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(e_Search.Text))
                {
                    Interlocked.Exchange(ref _isNavigating, 1);
                    s_SearchTerm = "";
                    SearchTimer();
                }
            };
            topLine.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (s_SearchTerm == e_Search.Text)
                    {
                        //  No need to search for the same thing...
                        return;
                    }
                    // The flag is set before validation so that other taps are blocked while this
                    // search runs. The short-term branch below releases it again.
                    Interlocked.Exchange(ref _isNavigating, 1);
                    s_SearchTerm = e_Search.Text;
                    // Terms shorter than three characters are refused. For example, "ab" shows the
                    // warning and the search never starts.
                    if (e_Search.Text == null ||
                    e_Search.Text.Length < 3)
                    {
                        DisplayAlert("Warning", "Search term must be at least 3 characters", "OK");
                        Interlocked.Exchange(ref _isNavigating, 0);
                        return;
                    }
                    // The overlay is shown only if it is not already visible. SearchTimer or
                    // SearchBookshelfCompleted hides it when the request ends.
                    if (OverlayController != null)
                    {
                        if (!OverlayController.IsOverlayVisible())
                        {
                            OverlayController.ShowOverlay();
                            OverlayController.ChangeOverlayText("Loading Results...");
                        }
                    }
                    SearchTimer();
                })
            });
            sv = new ScrollView()
            {
                Padding = 0,
                Margin = 0,
                BackgroundColor = Color.Transparent
            };
            // Past 250 units of scroll the trending strip fades out and collapses to height 0,
            // giving the list more room. At the very top (under 1 unit) it fades back in at height
            // 200. Positions in between leave it as it is.
            sv.Scrolled += (object sender, ScrolledEventArgs e) =>
            {
                if(b_NoTrendingItems||!b_hasTrending)
                {
                    return;
                }
                if (e.ScrollY > 250)
                {
                    g_Trending.FadeTo(0, 500);
                    g_Trending.HeightRequest=0;
                }
                else if (e.ScrollY < 1)
                {
                    g_Trending.FadeTo(1, 500);
                    g_Trending.HeightRequest=200;
                }
            };
            sl_MainBody = new StackLayout() { Margin = 0, BackgroundColor = Color.Transparent };
            sv.Content = sl_MainBody;
            // Row 0 (50 units) holds the Back label and row 1 the breadcrumb. The grid is hidden
            // until a subfolder is open.
            g_BackToRoot = new Grid() { Padding = 10, BackgroundColor = Color.Transparent, IsVisible = false };
            g_BackToRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
            g_BackToRoot.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // The breadcrumb starts as the page title. ItemClickedProgress appends " > folder" for
            // each folder opened, and Tap_BackNav_Tapped removes the last one.
            lbl_BackNavText = new FontLabel()
            {
                Text = Title,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.SecondaryTextSize,
                Margin = new Thickness(10, 10)
            };
            var lbl_BackNavButton = new Label()
            {
                Text = "< " + HelperMethods.GetTranslationText("Back", dataManager),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = dataManager.Options.pageHeadersColor,
                Margin = new Thickness(10, 10),
                AutomationId = "bks_BackToRootButton",
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            };
            g_BackToRoot.Children.Add(lbl_BackNavButton);
            g_BackToRoot.Children.Add(lbl_BackNavText, 0, 1);
            sl_MainBody.Children.Add(g_BackToRoot);
            lbl_BackNavButton.GestureRecognizers.Add(tap_BackNav);
            tap_BackNav.Tapped += Tap_BackNav_Tapped;
            // Trending is turned off when configuration key 1548 has the value "1". Any exception
            // during the lookup is swallowed and leaves trending on.
            try
            {
                Generic_Configuration Trending = DataManager.MultiUser.GenericConfigMultiLevel.FirstOrDefault(f => f.Generic_Configuration_Key_Id == 1548);
                if (Trending != null && Trending.Value == "1")
                {
                    b_hasTrending = false;
                }
            }
            catch{}
            // Row 0 of the trending grid holds the heading and row 1 a spinner. That spinner is
            // later replaced by the card strip or a "No trending items" label.
            if (!PlaceholderMuId)
            {
                g_Trending = new Grid() { HeightRequest = b_hasTrending ? 200 : 0, Padding = 10, BackgroundColor = dataManager.Options.PageBackground, IsVisible = b_hasTrending};
                g_Trending.BackgroundColor = Color.Transparent;
                g_Trending.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                g_Trending.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                g_Trending.Children.Add(new FontLabel() { Text = HelperMethods.GetTranslationText("Trending", dataManager), HorizontalTextAlignment = TextAlignment.Start, TextColor = dataManager.Options.pageHeadersColor, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, Margin = new Thickness(10, 10), IsVisible = b_hasTrending});
                g_Trending.Children.Add(
                    new ActivityIndicator()
                    {
                        Color = dataManager.Options.ActivityIndicatorColor,
                        IsRunning = true,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = new Thickness(0, 50, 0, 0)
                    }, 0, 1);
                g_Main.Children.Add(g_Trending, 0, 1);
            }
            // The folders header has a star column for the heading and a 200-unit column for the
            // count label, which shows "0 folders" until the first draw.
            g_Folders = new Grid();
            g_Folders.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g_Folders.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200, GridUnitType.Absolute) });
            g_Folders.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
            g_Folders.Children.Add(new FontLabel() { Text = HelperMethods.GetTranslationText("Folders", DataManager), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, TextColor = dataManager.Options.pageHeadersColor, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, Margin = new Thickness(10, 10, 10, 10) });
            lbl_NoOfFolders = new Label()
            {
                IsVisible = true,
                Text = "0 " + HelperMethods.GetTranslationText("folders", DataManager),
                TextColor = DataManager.Options.CaptionTextColor,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 2, 10, 0),
                FontSize = dataManager.Options.SmallTextSize,
                FontFamily = dataManager.Options.TextFamily
            };
            g_Folders.Children.Add(lbl_NoOfFolders, 1, 0);
            sl_MainBody.Children.Add(g_Folders);
            ai_Folders = new ActivityIndicator() { Color = dataManager.Options.ActivityIndicatorColor, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 50, 0, 0) };
            // The spinner spans i_FolderColumns columns, which is still 1 here because the
            // grid-design count is computed below.
            g_Folders.Children.Add(ai_Folders, 0, i_FolderColumns, 0, 1);
            sl_ListFolders = new Grid() { BackgroundColor = Color.Transparent, Margin = 0 };
            // In the grid design the folder grid gets one equal star column per 120 units of the
            // main page's width. For example, a width of 390 gives floor(3.25) = 3 columns.
            if (dataManager.Options.BookshelfGridDesign)
            {
                i_FolderColumns = (int)Math.Floor(global::Xamarin.Forms.Application.Current.MainPage.Width / 120);
                for (int i = 0; i < i_FolderColumns; i++)
                {
                    sl_ListFolders.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                }
            }
            sl_MainBody.Children.Add(sl_ListFolders);
            g_Items = new Grid() { HorizontalOptions = LayoutOptions.End };
            g_Items.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g_Items.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200, GridUnitType.Absolute) });
            g_Items.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(60, GridUnitType.Absolute) });
            g_Items.Children.Add(new FontLabel() { Text = HelperMethods.GetTranslationText("Items", DataManager), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, TextColor = dataManager.Options.pageHeadersColor, FontFamily = dataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, Margin = new Thickness(10, 10, 10, 10) });
            lbl_NoOfItems = new Label()
            {
                IsVisible = true,
                Text = "0 " + HelperMethods.GetTranslationText("items", DataManager),
                TextColor = DataManager.Options.CaptionTextColor,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 2, 10, 0),
                FontSize = dataManager.Options.SmallTextSize,
                FontFamily = dataManager.Options.TextFamily
            };
            g_Items.Children.Add(lbl_NoOfItems, 1, 0);
            sl_MainBody.Children.Add(g_Items);
            ai_Items = new ActivityIndicator() { Color = dataManager.Options.ActivityIndicatorColor, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 50, 0, 0) };
            g_Items.Children.Add(ai_Items);
            // Items are placed into this grid row by row by DrawBookshelfRows. The bottom margin
            // keeps the last row clear of the page edge.
            sl_ListItems = new Grid() { BackgroundColor = Color.Transparent, Margin = new Thickness(0, 0, 0, 10) };
            sl_MainBody.Children.Add(sl_ListItems);

            g_Main.Children.Add(sv, 0, 2);
            ai_Loading = new ActivityIndicator() { Color = dataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_Items.Children.Add(ai_Loading, 0, 1);

            // With a background image, g_Main is layered over the image inside a new grid and made
            // transparent so that the image shows through.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g = new Grid();
                g.Children.Add(new Image() { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill  });
                g_Main.BackgroundColor = Color.Transparent;
                g.Children.Add(g_Main);
                this.Content = g;
            }
            else
            {
                this.Content = g_Main;
            }
            tap_info.Tapped += Tap_Info_Tapped;
            tap_Trend.Tapped += Tap_Trend_Tapped;
            // Loading starts only after the page has been built, because every draw method writes
            // into the controls created above.
            CallData();
        }
        /// <summary>
        /// Goes up one level using the cached data only, without a new request. It strips " &gt;
        /// current folder" from the breadcrumb, moves to the parent folder or to the starting
        /// folder if the parent is not among the loaded categories, and redraws. Clearing the
        /// search text fires TextChanged if the box held text, which redraws once more through
        /// SearchTimer.
        /// </summary>
        async void Tap_BackNav_Tapped(object sender, EventArgs e)
        {
            ResourceCategories rc_Back = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_RootCategoryId);
            if (rc_Back != null)
            {
                lbl_BackNavText.Text = lbl_BackNavText.Text.Replace(" > " + WebUtility.HtmlDecode(rc_Back?.Description), "");
                ResourceCategories rc_Parent = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rc_Back.ParentCategoryId);
                i_RootCategoryId = rc_Parent != null ? rc_Parent.ResourceCategoryId : i_BaseCategoryId;
                DrawBookshelfFolders();
                DrawBookshelfItems();
                ShowHideActivityLoaders(false);
                e_Search.Text = "";
            }
        }
        /// <summary>
        /// Removes any downloaded files still listed when the page object is finalized.
        /// </summary>
        ~Bookshelf()
        {
            RemoveTempCache();
            GC.Collect();
        }

        /// <summary>
        /// The 500 ms device timer runs once, because the callback returns false. It then starts
        /// the folder load and the trending request in parallel.
        /// </summary>
        void CallData()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                CallBookshelfFolders();
                GetTrending();
                return false;
            });
        }
        /// <summary>
        /// Categories are shared through DataManager. When none are loaded yet, the full chain
        /// runs: categories, then GetResourceAssigns, then GetResourcesByCategory. Otherwise only
        /// the current folder's resources are needed.
        /// </summary>
        async void CallBookshelfFolders()
        {
            if (DataManager.l_ResourceCategories.Count == 0)
            {
                ShowHideActivityLoaders(true);
                try
                {
                    var result = await DataManager.api.CallApiAsync<List<ResourceCategories>>("/v1/bookshelf/MultiUserResourcesCategory", RequestMethod.GET, null , null);
                    if (result.Result)
                    {
                        DataManager.l_ResourceCategories = result.Response;
                        GetResourceAssigns();
                    }
                }
                catch(Exception ex)
                {
                    DataManager.APIFaultMessage("Bookshelf/MultiUserResourcesCategory");
                }
            }
            else
            {
                // With categories already cached (for example on a second visit), this goes
                // straight to the current folder.
                CallBookshelfItems(i_RootCategoryId);
            }
        }
        /// <summary>
        /// l_LoadedResourceCategories records every folder whose resources have been merged into
        /// the cache. A folder already recorded is redrawn on the main thread without a request.
        /// </summary>
        async void CallBookshelfItems(int i_CategoryId)
        {
            if (DataManager.l_LoadedResourceCategories.Count(c => c == i_RootCategoryId) == 0)
            {
                ShowHideActivityLoaders(true);
                try
                {
                    var result = await DataManager.api.CallApiAsync<List<Resources>>($"/v1/bookshelf/ResourcesByCategory?CategoryId={i_CategoryId}", RequestMethod.GET, null, null);
                    if (result.Result)
                    {
                        GetResourcesByCategoryCompleted(result.Response);
                    }
                }
                catch (Exception ex)
                {
                    DataManager.APIFaultMessage("Bookshelf/ResourcesByCategory");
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

        /// <summary>
        /// Runs the page's OnAppearing before the request. Trending is fetched only when
        /// PlaceholderMuId is false, and any exception from the call is ignored, which leaves the
        /// spinner in the strip.
        /// </summary>
        async void GetTrending()
        {
            OnAppearing();
            if (!PlaceholderMuId)
            {
                try
                {
                    var result = await DataManager.api.CallApiAsync<List<MIRIVOSearchBookshelfResult>>("/v1/bookshelf/TrendingDocuments", RequestMethod.GET, null , null);
                    if (result.Result)
                    {
                        TrendingQueryCompleted(result.Response);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Each trending result is copied field by field into a Resources object and appended to
        /// l_Res. Drawing then waits for the folder load, because card thumbnails are looked up in
        /// DataManager.l_Resources.
        /// </summary>
        void TrendingQueryCompleted(List<MIRIVOSearchBookshelfResult> l)
        {
            try
            {
                if (l == null)
                {
                    l_Res = new List<Resources>();
                }
                foreach (MIRIVOSearchBookshelfResult pr in l)
                {
                    l_Res.Add(new Resources()
                    {
                        Active = pr.Active,
                        AllTime = pr.AllTime,
                        Last1Day = pr.Last1Day,
                        Last30Days = pr.Last30Days,
                        Last365Days = pr.Last365Days,
                        Last7Days = pr.Last7Days,
                        ResourceId = pr.ResourceId,
                        Description = pr.Description,
                        ResourceType = pr.ResourceType,
                        FileName = pr.Filename,
                        ThumbnailResourceId = pr.ThumbnailResourceId
                    });
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The timer repeats every 500 ms while it returns true, that is until
                    // l_Resources holds at least one entry. The trending cards are then drawn once
                    // and the timer stops.
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        // With no trending results, the row-1 spinner is replaced by a "No
                        // trending items" label.
                        if (l_Res.Count == 0)
                        {
                            g_Trending.Children.RemoveAt(1);
                            g_Trending.Children.Add(new FontLabel() { Text = "No trending items", HorizontalTextAlignment = TextAlignment.Center, TextColor = DataManager.Options.DarkGrey, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.PrimaryTextSize }, 0, 1);
                        }
                        if (DataManager.l_Resources.Count == 0)
                        {
                            return true;
                        }
                        DrawTrendingResources(l_Res);
                        if (g_Trending != null)
                        {
                            // The strip stays visible only in folder 0 with an empty search box
                            // and trending enabled.
                            g_Trending.IsVisible = (i_RootCategoryId == 0 && string.IsNullOrWhiteSpace(e_Search.Text)&&b_hasTrending);
                        }
                        return false;
                    });
                });
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// The Interlocked swap both tests and sets the busy flag, so a second tap during an open
        /// is ignored.
        /// </summary>
        void Tap_Trend_Tapped(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref _isNavigating, 1) != 0)
            {
                return;
            }
            Frame fr_S = (Frame)(sender);
            // Each card's ClassId holds its ResourceId as text, which is matched against l_Res.
            Resources r = l_Res.FirstOrDefault(f => f.ResourceId.ToString() == fr_S.ClassId);
            if (r != null)
            {
                DecipherResourceType(r);
            }
        }


        /// <summary>
        /// Builds a horizontal strip of up to 20 cards from active, non-thumbnail resources, in
        /// ascending order of Last30Days. Each card has rows for the image (star), the title (20)
        /// and the date (20), and all cards share the tap_Trend recognizer. It then replaces the
        /// row-1 child of g_Trending with the strip.
        /// </summary>
        void DrawTrendingResources(List<Resources> l_Trending)
        {
            ScrollView sv = new ScrollView() { Orientation = ScrollOrientation.Horizontal, HeightRequest = 200, IsVisible = true, AutomationId = "bks_TrendingScroll", HorizontalScrollBarVisibility = ScrollBarVisibility.Always };
            StackLayout sl_Child = new StackLayout() { Orientation = StackOrientation.Horizontal, IsVisible = true };
            sv.Content = sl_Child;
            // Removes the row-1 child added earlier, the spinner or the "No trending items" label,
            // so the strip takes its place.
            g_Trending.Children.RemoveAt(1);
            if (b_hasTrending)
            {
                foreach (Resources ind in l_Trending.Where(w => w.Active == 1 && w.ResourceType != "Thumbnail").OrderBy(o => o.Last30Days).Take(20))
                {
                    Frame fr_Thumbnail = new Frame() { ClassId = ind.ResourceId.ToString(), IsClippedToBounds = true, BackgroundColor = Color.White, Margin = new Thickness(10, 0), Padding = 0, HasShadow = false, HeightRequest = Device.RuntimePlatform == Device.iOS ? 185 : 200, WidthRequest = 200, IsVisible = true, AutomationId = "bks_TrendingItem" };
                    Grid g_Thumbnail = new Grid() { IsClippedToBounds = true, Margin = 0, RowSpacing = Device.RuntimePlatform == Device.iOS ? 5 : 0, IsVisible = true };
                    fr_Thumbnail.Content = g_Thumbnail;
                    // The assigned copy of the resource, if any, supplies both the thumbnail id
                    // and the creation date. The trending copy is used for the thumbnail when no
                    // assigned copy exists.
                    var getdateResource = DataManager.l_ResourcesAssigned.FirstOrDefault(f => f.ResourceId == ind.ResourceId);
                    g_Thumbnail.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    g_Thumbnail.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Absolute) });
                    g_Thumbnail.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Absolute) });
                    // Thumbnail resources carry the image URL, so the card's ThumbnailResourceId
                    // is resolved against the cached resources. A blank or missing URL falls back
                    // to the bundled folder image.
                    Resources re = DataManager.l_Resources.FirstOrDefault(f => f.ResourceId == (getdateResource ?? ind).ThumbnailResourceId);
                    string strThumbnail = "";
                    if (re != null)
                    {
                        strThumbnail = re.ThumbnailUrl;
                    }
                    if (!string.IsNullOrWhiteSpace(strThumbnail))
                    {
                        g_Thumbnail.Children.Add(new FFImageLoading.Forms.CachedImage()
                        {
                            Source = ImageSource.FromUri(new Uri(strThumbnail)),
                            WidthRequest = 200,
                            HeightRequest = 130,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(0, 5),
                            DownsampleToViewSize=true
                        });
                        g_Thumbnail.Children.Add(
                            new BoxView()
                            {
                                BackgroundColor =Color.LightGray,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = 0,
                                HeightRequest = 1,
                                VerticalOptions = LayoutOptions.End
                            }
                            );
                    }
                    else
                    {
                        g_Thumbnail.Children.Add(new FFImageLoading.Forms.CachedImage()
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookFolder.png"),
                            WidthRequest = 200,
                            HeightRequest = 130,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.Start,
                            Aspect = Aspect.AspectFit,
                            Margin = new Thickness(0, 5),
                            DownsampleToViewSize = true
                        });
                        g_Thumbnail.Children.Add(
                            new BoxView()
                            {
                                BackgroundColor = Color.LightGray,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Margin = 0,
                                HeightRequest = 1,
                                VerticalOptions = LayoutOptions.End
                            }
                            );
                    }
                    g_Thumbnail.Children.Add(new FontLabel() { Text = ind.Description, HorizontalTextAlignment = TextAlignment.Start, TextColor = DataManager.Options.DarkGrey, FontFamily = DataManager.Options.TextFamilyBold, FontSize = DataManager.Options.SmallTextSize, Margin = new Thickness(10, 0), LineBreakMode = LineBreakMode.TailTruncation }, 0, 1);
                    // The date reads "N/A" without an assigned copy or a creation date, "Today"
                    // for today's date, and otherwise day and short month, for example "05 Mar".
                    string CreateDate = "N/A";
                    if (getdateResource != null)
                    {
                        if (getdateResource.CreateDate != null)
                        {
                            CreateDate = getdateResource.CreateDate.Value.ToString("dd MMM");
                            if (getdateResource.CreateDate.Value.Date == DateTime.Now.Date)
                            {
                                CreateDate = "Today";
                            }
                        }
                    }
                    g_Thumbnail.Children.Add(new FontLabel() { Text = CreateDate, HorizontalTextAlignment = TextAlignment.Start, TextColor = DataManager.Options.DarkerGrey, FontFamily = DataManager.Options.TextFamily, FontSize = DataManager.Options.SmallTextSize, Margin = new Thickness(10, 0), LineBreakMode = LineBreakMode.TailTruncation }, 0, 2);
                    fr_Thumbnail.GestureRecognizers.Add(tap_Trend);

                    // The download icon sits in the bottom-right corner of the date row. It has no
                    // tap of its own, so a tap on it reaches the card's recognizer.
                    g_Thumbnail.Children.Add(new FFImageLoading.Forms.CachedImage()
                    {
                        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Download.png"),
                        WidthRequest = 50,
                        HeightRequest = 50,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.End,
                        Aspect = Aspect.AspectFit,
                        Margin = new Thickness(0,0,0,5),
                        DownsampleToViewSize = true
                    }, 0, 2);
                    sl_Child.Children.Add(fr_Thumbnail);
                }
            }
            //Added to stop the trending add'l row blocking
            if (sl_Child.Children.Count == 0||!b_hasTrending)
            {
                b_NoTrendingItems = true;
                g_Trending.HeightRequest=0;
                g_Trending.Children.Clear();
            }
            // The scroll view is added even when no card was drawn. The strip then has height 0
            // and nothing else in it.
            g_Trending.Children.Add(sv, 0, 1);
        }

        /// <summary>
        /// Deletes each listed download in turn. An exception ends the loop, and the list is
        /// emptied afterwards in either case.
        /// </summary>
        public async void RemoveTempCache()
        {
            if (_filesToRemoveOnAppearing == null || _filesToRemoveOnAppearing.Count == 0)
            {
                return;
            }
            try
            {
                foreach (PCLStorage.IFile f in _filesToRemoveOnAppearing)
                {
                    await f.DeleteAsync();
                }
            }
            catch 
            {
                // whatever reason it couldn't be deleted, like in use
            }
            _filesToRemoveOnAppearing.Clear();
        }
        /// <summary>
        /// Loads every resource assigned to the current multi-user into l_ResourcesAssigned, which
        /// decides later which folders and search hits are drawn. It then loads the current folder.
        /// </summary>
        async void GetResourceAssigns()
        {
            try
            {
                var result = await DataManager.api.CallApiAsync<List<Resources>>("/v1/bookshelf/MultiUserResources", RequestMethod.GET, null, null);
                if (result.Result)
                {
                    DataManager.l_ResourcesAssigned = result.Response.ToList();
                    GetResourcesByCategory(i_RootCategoryId);
                }
            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("Bookshelf/MultiUserResources");
            }
        }
        /// <summary>
        /// Loads the resources of one folder and merges them through
        /// GetResourcesByCategoryCompleted. ItemClickedProgress calls it directly when a folder is
        /// opened.
        /// </summary>
        async void GetResourcesByCategory(int CategoryId)
        {
            try
            {
                var result = await DataManager.api.CallApiAsync<List<Resources>>($"/v1/bookshelf/ResourcesByCategory?CategoryId={CategoryId}", RequestMethod.GET, null, null);
                if (result.Result)
                {
                    GetResourcesByCategoryCompleted(result.Response);
                }
                else
                {
                    // A failed load draws the folder from what is cached, which takes the spinners
                    // away, and frees the page, so Back and the next tap are taken.
                    DataManager.APIFaultMessage("Bookshelf/ResourcesByCategory");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawBookshelfFolders();
                        DrawBookshelfItems();
                    });
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("Bookshelf/ResourcesByCategory");
            }
        }
        /// <summary>
        /// Completion of a data-access call that reads the category list from the IAsyncResult and
        /// then continues with the assigned resources, as the API path in CallBookshelfFolders
        /// does.
        /// </summary>
        void GetResourceCategoriesCompleted(IAsyncResult result)
        {
            try
            {
                DataManager.l_ResourceCategories = DataManager.DataAccess.GetList<Bravatec.Core.Models.Sql.Tables.ResourceCategories>(result);
                GetResourceAssigns();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Merges a folder's resources into the cache, records the folder as loaded, and redraws on
        /// the main thread. When the starting folder is nonzero and absent from the categories the
        /// user may see, the page instead hides its sections and shows a permission message.
        /// </summary>
        void GetResourcesByCategoryCompleted(List<Resources> l)
        {
            try
            {
                ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(t => t.ResourceCategoryId == i_BaseCategoryId);
                if (i_BaseCategoryId != 0 && rc == null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        g_Entry.IsVisible = false;
                        g_Trending.IsVisible = false;
                        g_Folders.IsVisible = false;
                        g_Items.IsVisible = false;
                        sl_MainBody.Children.Add(new Label() { IsVisible = true, Text = "You do not have permissions to view the supplied resource...", TextColor = DataManager.Options.CaptionTextColor, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 40, 0, 0), FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily });
                    });
                    return;
                }
                else
                {
                    // Only resources not already cached by ResourceId are added. A Category entry
                    // is added only when a category with the same description exists as a child of
                    // the current folder.
                    foreach (Resources r in l)
                    {
                        if (DataManager.l_Resources.Count(c => c.ResourceId == r.ResourceId) == 0)
                        {
                            if (r.ResourceType == "Category")
                            {
                                if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == i_RootCategoryId && c.Description == r.Description) > 0)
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
                    // Recording the folder lets CallBookshelfItems redraw it from the cache next
                    // time without another request.
                    DataManager.l_LoadedResourceCategories.Add(i_RootCategoryId);
                    // Below the top level, a further request without a category id is made, and
                    // only its Thumbnail entries are added, so that the icons of the items just
                    // merged can be resolved by ThumbnailResourceId.
                    if (i_RootCategoryId > 0)
                    {
                        var associatedDocuments = Task.Run(async () => await DataManager.api.CallApiAsync<List<Resources>>("/v1/bookshelf/ResourcesByCategory", RequestMethod.GET, null, null)).Result;
                        if (associatedDocuments.Result)
                        {
                            List<Resources> assocList = associatedDocuments.Response;
                            DataManager.l_Resources.AddRange(assocList.Where(w => w.ResourceType == "Thumbnail").ToList());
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
                // Clearing the search box after loading also fires TextChanged if it held text,
                // which redraws through SearchTimer.
                e_Search.Text = "";
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
            // Releases the busy flag set by the tap or search that led here.
            Interlocked.Exchange(ref _isNavigating, 0);
        }
        /// <summary>
        /// Draws the folder list for the current folder from the cache. It filters the
        /// non-thumbnail resources to Category entries belonging here, orders them, hides folders
        /// with no assigned content, and passes the rest to DrawBookshelfRows. During a search the
        /// folder list is left empty.
        /// </summary>
        private void DrawBookshelfFolders()
        {
            ShowHideActivityLoaders(false);
            e_Search.IsEnabled = true;
            List<Resources> l = new List<Resources>();
            if (g_Trending != null)
            {
                // Trending shows only in folder 0 with an empty search box, and Back only when
                // below the starting folder and not searching.
                g_Trending.IsVisible = (i_RootCategoryId == 0 && string.IsNullOrWhiteSpace(e_Search.Text));

            }
            g_BackToRoot.IsVisible = (i_RootCategoryId != i_BaseCategoryId && string.IsNullOrWhiteSpace(e_Search.Text));
            ResourceCategories CatCheck = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_RootCategoryId);
            l = DataManager.l_Resources.Where(w => w.ResourceType != "Thumbnail").ToList();
            // Without loaded categories this filtering is skipped, and every cached non-thumbnail
            // Category entry is drawn.
            if (DataManager.l_ResourceCategories.Count > 0)
            {
                //  Subfolders and items
                if (i_RootCategoryId > 0 && i_RootCategoryId != i_BaseCategoryId)
                {
                    if (string.IsNullOrWhiteSpace(e_Search.Text))
                    {
                        l = l.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_RootCategoryId).ToList();
                    }
                    else
                    {
                        string s_SearchTerms = e_Search.Text.ToLower();
                        l = new List<Resources>();
                    }
                }
                else if (i_RootCategoryId == i_BaseCategoryId)
                {
                    if (string.IsNullOrWhiteSpace(e_Search.Text))
                    {
                        l = l.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_BaseCategoryId).ToList();
                    }
                    else
                    {
                        string s_SearchTerms = e_Search.Text.ToLower();
                        l = new List<Resources>();
                    }
                }
                List<Resources> l_Remove = new List<Resources>();
                // A Category entry is removed only when it is not a child of the current folder by
                // description and the current folder's parent cannot be resolved. For example, at
                // a top folder whose ParentCategoryId is 0 with no category 0 known, any entry not
                // matching a child is removed.
                foreach (Resources r_CatCheck in l.Where(w => w.ResourceType == "Category" && !string.IsNullOrEmpty(w.Description)))
                {
                    {
                        var s_ParentCategoryDesc = "";
                        var i_ParentCategoryId = 0;
                        if (DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_RootCategoryId) == 1)
                        {
                            i_ParentCategoryId = DataManager.l_ResourceCategories.Single(s => s.ResourceCategoryId == i_RootCategoryId).ParentCategoryId;
                        }
                        if (DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_ParentCategoryId) == 1)
                        {
                            s_ParentCategoryDesc = DataManager.l_ResourceCategories.Single(s => s.ResourceCategoryId == i_ParentCategoryId).Description;
                        }

                        if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == i_RootCategoryId && c.Description == r_CatCheck.Description) == 0
                            && DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == i_ParentCategoryId && c.Description == s_ParentCategoryDesc) == 0)
                        {
                            l_Remove.Add(r_CatCheck);
                        }
                    }
                }
                foreach (Resources r in l_Remove)
                {
                    l.Remove(r);
                }
                // Removes an entry named like the current folder's parent, so the parent does not
                // show up as a subfolder, and drops Category entries with blank names.
                ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == i_RootCategoryId);
                if (rc != null)
                {
                    ResourceCategories rc_ParentCat = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rc.ParentCategoryId);
                    if (rc_ParentCat != null)
                    {
                        l.RemoveAll(r => r.ResourceType == "Category" && r.Description == rc_ParentCat.Description);
                    }
                }
                l.RemoveAll(r => r.ResourceType == "Category" && string.IsNullOrWhiteSpace(r.Description));
            }
            // Folders with a DisplayOrder come first in ascending order, followed by the rest
            // sorted by description.
            List<Resources> l_OrderByFolders = new List<Resources>();
            foreach (Resources res in l.Where(c => c.ResourceType == "Category" && c.DisplayOrder.HasValue).OrderBy(a => a.DisplayOrder.Value))
            {
                l_OrderByFolders.Add(res);
            }
            foreach (Resources res in l.Where(c => c.ResourceType == "Category" && !c.DisplayOrder.HasValue).OrderBy(b => b.Description))
            {
                l_OrderByFolders.Add(res);
            }
            List<Resources> l_OrderFoldersBasedToFav = new List<Resources>();
            List<ResourceCategories> rll = DataManager.l_ResourceCategories.ToList();
            // Each folder is matched to a category by description and checked for content. If
            // nothing assigned sits in it, it is removed. If an assigned non-category resource
            // sits in it, it is kept. Otherwise the loop moves into its named subcategories,
            // stopping when one of them holds assigned resources with a description, or when a
            // subcategory cannot be matched.
            foreach (Resources re in l_OrderByFolders.ToList())
            {
                ResourceCategories r_Designated = rll.FirstOrDefault(f => f.Description == re.Description);
                if (r_Designated != null)
                {
                    int? i_CatId = r_Designated.ResourceCategoryId;
                    while (i_CatId != null)
                    {
                        if (DataManager.l_ResourcesAssigned.Count(c => c.ResourceCategoryId == r_Designated.ResourceCategoryId && (c.ResourceType != "Category" || (c.ResourceType == "Category" && c.Description != ""))) == 0)
                        {
                            l_OrderByFolders.Remove(re);
                            i_CatId = null;
                        }
                        else if (DataManager.l_ResourcesAssigned.FirstOrDefault(f => f.ResourceCategoryId == r_Designated.ResourceCategoryId && f.ResourceType != "Category") != null)
                        {
                            i_CatId = null;
                        }
                        else
                        {
                            List<Resources> l_SubCats = DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.ResourceType == "Category" && w.Description != "").ToList();
                            // When every subcategory is found but none holds assigned content,
                            // i_CatId keeps the last one's id and the while loop repeats the check
                            // one level further down, where an empty category removes the original
                            // folder.
                            if (l_SubCats.Count > 0)
                            {
                                foreach (Resources res_Loop in l_SubCats)
                                {
                                    r_Designated = rll.FirstOrDefault(f => f.Description == res_Loop.Description);
                                    if (r_Designated != null)
                                    {
                                        i_CatId = r_Designated.ResourceCategoryId;
                                        r_Designated = rll.FirstOrDefault(f => f.Description == r_Designated.Description);
                                        if (r_Designated != null)
                                        {
                                            if (DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.Description != "").ToList().Count > 0)
                                            {
                                                i_CatId = null;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            i_CatId = null;
                                        }
                                    }
                                    else
                                    {
                                        i_CatId = null;
                                    }
                                }
                            }
                            else
                            {
                                i_CatId = null;
                            }
                        }
                    }
                }
            }
            List<BookshelfListViewItem> l_Folders = new List<BookshelfListViewItem>();
            // Folder descriptions are HTML-decoded for display. Their icon URL comes from the
            // cached thumbnail resource named by ThumbnailResourceId.
            foreach (Resources rr in l_OrderByFolders)
            {
                BookshelfListViewItem blvi = new BookshelfListViewItem()
                {
                    Active = rr.Active,
                    AllTime = rr.AllTime,
                    AmendDate = rr.AmendDate,
                    BackgroundColour = Color.White,
                    Category = rr.Category,
                    Description = WebUtility.HtmlDecode(rr.Description),
                    FileName = rr.FileName,
                    ThumbnailUrl = rr.ThumbnailUrl,
                    ResourceCategoryId = rr.ResourceCategoryId,
                    ResourceId = rr.ResourceId,
                    ResourceType = rr.ResourceType,
                    ShowIcon = false
                };
                Resources re = DataManager.l_Resources.FirstOrDefault(f => f.ResourceId == rr.ThumbnailResourceId);
                if (re != null)
                {
                    blvi.IconUrl = re.ThumbnailUrl;
                }
                l_Folders.Add(blvi);
            }
            // Removing the spinner here also re-enables folder taps, since ItemClicked ignores
            // taps while an ActivityIndicator is in g_Folders.
            g_Folders.Children.Remove(ai_Folders);
            lbl_NoOfFolders.IsVisible = true;
            // The count label is filled with the translation of "items" for folders too, for
            // example "4 items".
            lbl_NoOfFolders.Text = $"{l_Folders.Count} {HelperMethods.GetTranslationText("items", this.DataManager)}";
            sl_ListFolders.Children.Clear();
            DrawBookshelfRows(l_Folders, sl_ListFolders, true);
        }
        /// <summary>
        /// Draws the items of the current folder from the cache, or the given search results.
        /// Category entries are removed, the rest are ordered like folders and pruned by assigned
        /// content, only items present in the cache are kept, and after drawing the scroll view
        /// returns to the top.
        /// </summary>
        private void DrawBookshelfItems(List<Resources> l_SearchResults = null)
        {
            ShowHideActivityLoaders(false);
            e_Search.IsEnabled = true;
            List<Resources> l = new List<Resources>();
            if (l_SearchResults != null)
            {
                l = l_SearchResults.Where(w => w.ResourceType != "Thumbnail").ToList();
            }
            else
            {
                l = DataManager.l_Resources.Where(w => w.ResourceType != "Thumbnail").ToList();
            }


            if (DataManager.l_ResourceCategories.Count > 0)
            {
                // With an empty box the list is narrowed to the current folder. With search text,
                // only results sharing the first result's Term_Match are kept. For example, values
                // 3, 3, 2 keep the first two, so the order the server returns decides the best
                // match.
                if (string.IsNullOrWhiteSpace(e_Search.Text))
                {
                    l = l.Where(w => w.ResourceCategoryId.HasValue && w.ResourceCategoryId.Value == i_RootCategoryId).ToList();
                }
                else
                {
                    string s_SearchTerms = e_Search.Text.ToLower();
                    if (l.Count > 0)
                    {
                        long i_TopTemMatch = l[0].Term_Match;
                        l.RemoveAll(t => t.Term_Match != i_TopTemMatch);
                    }
                }
                List<Resources> l_Remove = new List<Resources>();
                foreach (Resources r_CatCheck in l.Where(w => w.ResourceType == "Category"))
                {
                    l_Remove.Add(r_CatCheck);
                }
                foreach (Resources r in l_Remove)
                {
                    l.Remove(r);
                }
            }
            else
            {
                // Without categories the items are filtered by a case-insensitive substring of the
                // description, and an empty box keeps them all.
                string s_SearchTerms = string.IsNullOrWhiteSpace(e_Search.Text) ? "" : e_Search.Text.ToLower();
                l = l.Where(w => (w.Description ?? "").ToLower().Contains(s_SearchTerms)).ToList();
            }
            List<Resources> l_OrderByItems = new List<Resources>();
            foreach (Resources res in l.Where(c => c.ResourceType != "Thumbnail" && c.ResourceType != "Category" && c.DisplayOrder.HasValue).OrderBy(a => a.DisplayOrder.Value))
            {
                l_OrderByItems.Add(res);
            }
            foreach (Resources res in l.Where(c => c.ResourceType != "Thumbnail" && c.ResourceType != "Category" && !c.DisplayOrder.HasValue).OrderBy(b => b.Description))
            {
                l_OrderByItems.Add(res);
            }
            List<Resources> l_OrderedItemsBasedToFav = new List<Resources>();
            List<ResourceCategories> rll = DataManager.l_ResourceCategories.ToList();
            // The same content walk as for folders. It applies only to items whose description
            // equals a category's description.
            foreach (Resources re in l_OrderByItems.ToList())
            {
                ResourceCategories r_Designated = rll.FirstOrDefault(f => f.Description == re.Description);
                if (r_Designated != null)
                {
                    int? i_CatId = r_Designated.ResourceCategoryId;
                    while (i_CatId != null)
                    {
                        if (DataManager.l_ResourcesAssigned.Count(c => c.ResourceCategoryId == r_Designated.ResourceCategoryId && (c.ResourceType != "Category" || (c.ResourceType == "Category" && c.Description != ""))) == 0)
                        {
                            l_OrderByItems.Remove(re);
                            i_CatId = null;
                        }
                        else if (DataManager.l_ResourcesAssigned.FirstOrDefault(f => f.ResourceCategoryId == r_Designated.ResourceCategoryId && f.ResourceType != "Category") != null)
                        {
                            i_CatId = null;
                        }
                        else
                        {
                            List<Resources> l_SubCats = DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.ResourceType == "Category" && w.Description != "").ToList();
                            if (l_SubCats.Count > 0)
                            {
                                foreach (Resources res_Loop in l_SubCats)
                                {
                                    r_Designated = rll.FirstOrDefault(f => f.Description == res_Loop.Description);
                                    if (r_Designated != null)
                                    {
                                        i_CatId = r_Designated.ResourceCategoryId;
                                        r_Designated = rll.FirstOrDefault(f => f.Description == r_Designated.Description);
                                        if (r_Designated != null)
                                        {
                                            if (DataManager.l_ResourcesAssigned.Where(w => w.ResourceCategoryId == r_Designated.ResourceCategoryId && w.Description != "").ToList().Count > 0)
                                            {
                                                i_CatId = null;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            i_CatId = null;
                                        }
                                    }
                                    else
                                    {
                                        i_CatId = null;
                                    }
                                }
                            }
                            else
                            {
                                i_CatId = null;
                            }
                        }
                    }
                }
            }
            List<BookshelfListViewItem> l_Items = new List<BookshelfListViewItem>();
            foreach (Resources rr in l_OrderByItems)
            {
                // Search results that were not merged into the cache are dropped here, so only
                // cached resources can be opened by id later.
                if (DataManager.l_Resources.Any(t => t.ResourceId == rr.ResourceId))
                {
                    BookshelfListViewItem blvi = new BookshelfListViewItem()
                    {
                        Active = rr.Active,
                        AllTime = rr.AllTime,
                        AmendDate = rr.AmendDate,
                        BackgroundColour = Color.White,
                        Category = rr.Category,
                        Description = HelperMethods.RemoveHtmlCodeFromString(rr.Description),
                        FileName = rr.FileName,
                        ThumbnailUrl = rr.ThumbnailUrl,
                        ResourceCategoryId = rr.ResourceCategoryId,
                        ResourceId = rr.ResourceId,
                        ResourceType = rr.ResourceType,
                        ShowIcon = true
                    };
                    // During a search, items sharing one description get their category name
                    // appended, for example "Handbook (HR)". A missing Category is filled from the
                    // category list and written back onto the cached resource.
                    if (!string.IsNullOrWhiteSpace(e_Search.Text))
                    {
                        if (l_OrderByItems.Count(c => c.Description == rr.Description) > 1)
                        {
                            if (rr.Category == null)
                            {
                                ResourceCategories rc_Search = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == rr.ResourceCategoryId);
                                if (rc_Search != null)
                                {
                                    rr.Category = rc_Search.Description;
                                }
                            }
                            blvi.Description = rr.Description + " (" + rr.Category + ")";
                        }
                    }
                    Resources re = DataManager.l_Resources.FirstOrDefault(f => f.ResourceId == rr.ThumbnailResourceId);
                    if (re != null)
                    {
                        blvi.IconUrl = re.ThumbnailUrl;
                    }
                    l_Items.Add(blvi);
                }
            }
            lbl_NoOfItems.IsVisible = true;
            lbl_NoOfItems.Text = $"{l_Items.Count} {HelperMethods.GetTranslationText("items", this.DataManager)}";
            sl_ListItems.Children.Clear();
            DrawBookshelfRows(l_Items, sl_ListItems, false);
            g_Items.Children.Remove(ai_Items);
            // Scrolls back to the top so that a new folder or a new set of results starts at its
            // beginning.
            Device.BeginInvokeOnMainThread(async () => await sv.ScrollToAsync(0, 0, false));
        }
        /// <summary>
        /// Lays items out in rows of i_Column cells, folders in the grid design using
        /// i_FolderColumns and everything else one per row. Each cell carries what ItemClicked
        /// needs: StyleId is the category id, ClassId the resource type, and AutomationId the
        /// decoded description for folders or the ResourceId for items.
        /// </summary>
        void DrawBookshelfRows(List<BookshelfListViewItem> l_ToDraw, Grid sl_Parent, bool DrawFolders)
        {
            sl_Parent.Children.Clear();
            sl_Parent.RowDefinitions = new RowDefinitionCollection();
            // Only folders use the grid design. Items are always drawn as single-column 55-unit
            // rows.
            bool b_DoFolders = (DrawFolders && DataManager.Options.BookshelfGridDesign);
            int i_Row = -1;
            int i_Column = b_DoFolders ? i_FolderColumns : 1;
            for (int i = 0; i < l_ToDraw.Count; i++)
            {
                BookshelfListViewItem blvi = l_ToDraw[i];
                Grid g_Frame = new Grid()
                {
                    StyleId = blvi.ResourceCategoryId.HasValue ? blvi.ResourceCategoryId.Value.ToString() : "",
                    ClassId = blvi.ResourceType,
                    AutomationId = DrawFolders ? WebUtility.HtmlDecode(blvi.Description) : blvi.ResourceId.ToString(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = b_DoFolders ? 5: 0
                };
                g_Frame.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                var sl_Sub = new StackLayout() { VerticalOptions = LayoutOptions.Center, Spacing = 5 };
                if (b_DoFolders)
                {
                    ListViewRowHeight = 120;
                    sl_Sub.Orientation = StackOrientation.Vertical;
                    sl_Sub.HorizontalOptions = LayoutOptions.Center;
                }
                else
                {
                    ListViewRowHeight = 55;
                    g_Frame.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ListViewRowHeight, GridUnitType.Absolute) });
                    sl_Sub.Orientation = StackOrientation.Horizontal;
                }
                // Folders show the bundled folder icon. Other items show their IconUrl through the
                // implicit string to ImageSource conversion, and the image is visible only for
                // folders or items with ShowIcon set.
                CachedImageExtended img_SL = new CachedImageExtended()
                {
                    HorizontalOptions = b_DoFolders ? LayoutOptions.Center : LayoutOptions.Start,
                    Margin = new Thickness(5, 0),
                    Source = blvi.ResourceType == "Category" ? ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_resource.png") : (ImageSource)blvi.IconUrl,
                    IsVisible = blvi.ResourceType == "Category" || blvi.ShowIcon,
                    DownsampleToViewSize=true
                };
                Label lbl_SL = new Label()
                {
                    TextColor = DataManager.Options.DarkerGrey,
                    HorizontalOptions = b_DoFolders ? LayoutOptions.Center : LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness((b_DoFolders ? 5 : 20), 5,5,5),
                    FontSize = DataManager.Options.PrimaryTextSize,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontFamily = DataManager.Options.TextFamily
                };
                lbl_SL.Text = blvi.TitleText;
                sl_Sub.Children.Add(img_SL);
                sl_Sub.Children.Add(lbl_SL);
                g_Frame.Children.Add(
                    new BoxView()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        CornerRadius = 5,
                        BackgroundColor = Color.White,
                        AutomationId = "bks_BookshelfItem",
                    }
                    );
                g_Frame.Children.Add(sl_Sub);
                // Each cell gets its own recognizer so that ItemClicked receives that cell's grid
                // as sender.
                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += ItemClicked;
                g_Frame.GestureRecognizers.Add(tap);
                // A new row starts whenever the index is a multiple of the column count. With 3
                // columns, index 4 lands in column 1 of row 1.
                if (i % i_Column == 0)
                {
                    sl_Parent.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ListViewRowHeight, GridUnitType.Absolute) });
                    i_Row++;
                }
                sl_Parent.Children.Add(g_Frame, i % i_Column, i_Row);
            }
        }

        /// <summary>
        /// Maps a lowercased type or extension to a display name, for example "docx" to "Microsoft
        /// Word" and "mp3" to "Audio". Any other value is returned unchanged, so "zip" stays "zip".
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
            }
            return ResourceType;
        }
        /// <summary>
        /// Opens a subfolder: extends the breadcrumb, puts the spinners back (which also blocks
        /// further folder taps), records the activity, makes the folder current and loads its
        /// resources.
        /// </summary>
        void ItemClickedProgress(ResourceCategories rc)
        {
            lbl_BackNavText.Text += " > " + WebUtility.HtmlDecode(rc?.Description);
            g_Items.Children.Add(ai_Items, 0, 1);
            g_Folders.Children.Add(ai_Folders, 0, 1);
            DataManager.RecordActivity((int)Forms.Enums.UserActivity.Bookshelf, "Bookshelf - Folder Selected - ResourceCategoryId:" + rc.ResourceCategoryId.ToString());
            i_RootCategoryId = rc.ResourceCategoryId;
            GetResourcesByCategory(i_RootCategoryId);
        }
        /// <summary>
        /// Ignores taps while a folder is still loading, then claims the busy flag. Unparseable or
        /// empty StyleId values leave the category id at 0, which skips the disclaimer check.
        /// Failures show a warning and release the flag.
        /// </summary>
        async void ItemClicked(object sender, EventArgs e)
        {
            Grid g_Header = (Grid)sender;
            if (g_Folders.Children.Where(t => t is ActivityIndicator).Count() == 0)
            {
                if (Interlocked.Exchange(ref _isNavigating, 1) != 0)
                {
                    return;
                }
                if (g_Header != null)
                {
                    try
                    {
                        int i_CatId = 0;
                        int.TryParse(g_Header.StyleId, out i_CatId);
                        await OpenResourceItemOrCat(g_Header.ClassId, g_Header.AutomationId, i_CatId);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Warning", "Unable to open resource", "OK");
                        Interlocked.Exchange(ref _isNavigating, 0);
                    }
                }
            }
        }
        /// <summary>
        /// Folder cells are matched by decoded description among the children of the current
        /// folder, since their AutomationId holds that description. Item cells are matched by
        /// ResourceId. A category disclaimer must be accepted before the item opens, and declining
        /// releases the busy flag.
        /// </summary>
        async Task OpenResourceItemOrCat(string resourcetype, string id, int? CatId)
        {
            if (resourcetype == "Category")
            {
                ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ParentCategoryId == i_RootCategoryId && WebUtility.HtmlDecode(f.Description) == id);
                if (rc != null)
                {
                    ItemClickedProgress(rc);
                }
                else
                {
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
            }
            else
            {
                Resources r = DataManager.l_Resources.Where(t => t.ResourceId.ToString() == id).FirstOrDefault();
                if (CatId.HasValue && CatId.Value != 0)
                {
                    ResourceCategories rc = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == CatId);
                    if (rc != null && rc.Disclaimer != null)
                    {
                        if (await DisplayAlert("Disclaimer", rc.Disclaimer, "Accept", "Decline"))
                        {
                            DecipherResourceType(r);
                        }
                        else
                        {
                            Interlocked.Exchange(ref _isNavigating, 0);
                        }
                        return;
                    }
                }
                DecipherResourceType(r);
            }
        }
        /// <summary>
        /// Opens a resource by its type. Folders go back through OpenResourceItemOrCat. Video types
        /// get a file URL and are played. YouTube links play directly, zip files are refused on
        /// iOS, absolute http or https file names open as they are, and other files get a URL from
        /// the file URL endpoint first.
        /// </summary>
        public void DecipherResourceType(Resources r)
        {
            if (r != null)
            {
                if (r.ResourceType == "Category")
                {
                    OpenResourceItemOrCat(r.ResourceType, r.Description, r.ResourceCategoryId);
                }
                else if (r.ResourceType.ToLower().StartsWith("mp4") || r.ResourceType.ToLower().StartsWith("video") || r.ResourceType.ToLower().StartsWith("mov"))
                {
                    r_ClickedResource = r;
                    DataManager.RecordActivity((int)Forms.Enums.UserActivity.Bookshelf, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());
                    try
                    {
                        // The file key is "<ResourceId>_<FileName>" with "&" escaped as %26 so it
                        // stays inside the query value. For example, id 42 and "a&b.mp4" give
                        // "42_a%26b.mp4".
                        string file = r.FileName.Replace("&", "%26");
                        string requestUrl = "/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(r.ResourceId).ToString() + "_" + file;
                        var storageUrlV = Task.Run(async () => await DataManager.api.CallApiAsync<Dictionary<string, string>>(requestUrl, RequestMethod.GET, null, null)).Result;
                        var returnedValueVd = storageUrlV.Response;
                        GetAzureStorageUrlVideoCompleted(returnedValueVd.Values.ToList());
                    }
                    catch (Exception ex)
                    {
                        DataManager.APIFaultMessage("News/AzureUrl");
                        Interlocked.Exchange(ref _isNavigating, 0);
                    }
                }
                else
                {
                    // URL resources pointing at youtube.com or youtu.be go straight to the video
                    // player with the link itself. Other URL resources fall through to the general
                    // path.
                    if (r.ResourceType.ToLower() == "url")
                    {
                        if (r.FileName.ToLower().Contains("youtube.com/") || r.FileName.ToLower().Contains("youtu.be/"))
                        {
                            DataManager.RecordActivity((int)Forms.Enums.UserActivity.Bookshelf, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());
                            DataManager.PlayVideo(r.Description, r.FileName, Convert.ToInt32(r.ResourceId), 0);
                            Interlocked.Exchange(ref _isNavigating, 0);
                            return;
                        }
                    }
                    if (r.ResourceType.ToLower() == "zip" && Device.RuntimePlatform == Device.iOS)
                    {
                        DisplayAlert("Notice", $"The resource type '{r.ResourceType.ToLower()}' is not supported on iOS devices. Please go to our web console to view this resource.", "Close");
                        Interlocked.Exchange(ref _isNavigating, 0);
                        return;
                    }
                    DataManager.RecordActivity((int)Forms.Enums.UserActivity.Bookshelf, "Bookshelf - Item Selected - ResourceId:" + r.ResourceId.ToString());
                    // A file name that is already an absolute http or https address is opened
                    // directly without a lookup. Anything else is treated as a stored file name.
                    if (r.FileName.ToLower().StartsWith("http://") || r.FileName.ToLower().StartsWith("https://"))
                    {
                        OpenBookshelfItem(Convert.ToInt32(r.ResourceId), r.FileName, r.Description, r.ResourceType);
                    }
                    else
                    {
                        r_ClickedResource = r;
                        try
                        {
                            string file = r.FileName.Replace("&", "%26");
                            string requestUrl = "/v1/news/AzureUrl?ContainerName=resources&Filename=" + Convert.ToInt32(r.ResourceId).ToString() + "_" + file;
                            var storageUrl = Task.Run(async () => await DataManager.api.CallApiAsync<Dictionary<string, string>>(requestUrl, RequestMethod.GET, null, null)).Result;
                            var returnedValue = storageUrl.Response;
                            GetAzureStorageUrlCompleted(returnedValue.Values.ToList());
                        }
                        catch (Exception ex)
                        {
                            DataManager.APIFaultMessage("News/AzureUrl");
                            Interlocked.Exchange(ref _isNavigating, 0);
                        }
                    }
                }
            }
            else
            {
                // A null resource means the tapped id was not found in the cache.
                DisplayAlert("Warning", "Unable to open resource", "OK");
                Interlocked.Exchange(ref _isNavigating, 0);
            }
        }
        /// <summary>
        /// Uses the first value of the returned dictionary as the video address and plays it on the
        /// main thread. A blank or missing value shows an alert instead. Either branch releases the
        /// busy flag.
        /// </summary>
        void GetAzureStorageUrlVideoCompleted(List<string> result)
        {
            try
            {
                string Url = result.FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DataManager.PlayVideo(r_ClickedResource.Description, Url, Convert.ToInt32(r_ClickedResource.ResourceId), 0);
                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                }
                else
                {
                    DisplayAlert("Oops!", "No Video url found", "OK");
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Uses the first returned value as the file address and passes it to OpenBookshelfItem
        /// together with the resource remembered in r_ClickedResource. With no usable value an
        /// alert is shown on the main thread and the flag is released there.
        /// </summary>
        void GetAzureStorageUrlCompleted(List<string> result)
        {
            try
            {
                string Url = result.FirstOrDefault();
                if (string.IsNullOrWhiteSpace(Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Oops!", "No Url found", "OK");
                        Interlocked.Exchange(ref _isNavigating, 0);
                    });
                    return;
                }

                OpenBookshelfItem(Convert.ToInt32(r_ClickedResource.ResourceId), Url, r_ClickedResource.Description, r_ClickedResource.ResourceType);
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        /// <summary>
        /// Marks the resource as opened on the server, then shows it. Images get a web page of
        /// their own. On Android, most non-image files leave the app, PDFs by a download or a link
        /// page. The remaining cases either open in the platform launcher or are shown in a pushed
        /// WebView page.
        /// </summary>
        private void OpenBookshelfItem(int ResourceId, string Url, string Description, string resourceType = null)
        {
            try
            {
                // The mark request is waited on, and its failure only shows a fault message, so
                // opening continues either way.
                _ = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/bookshelf/MarkResourceId?Id={ResourceId}", RequestMethod.POST, null, null)).Result;

            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("Bookshelf/MarkResource");
            }
            Grid openPage = new Grid() { BackgroundColor = Color.White };
            var pageLoader = new ActivityIndicator() { Color = DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsEnabled = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            openPage.Children.Add(pageLoader, 0, 0);
            if (FileTypeExtentions.GetFileType(Url) == FileType.Image)
            {
                // When the top page of the navigation stack is an ActivityCenter, images open in
                // the platform launcher instead of a pushed page.
                if (global::Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is ActivityCenter)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new System.Uri(Url));
                    });
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Wraps the image in minimal HTML at full width, so it scales to the screen
                    // inside the web view.
                    string html = "<html>" +
                        "<head>" +
                        "<style type=\"text/css\">" +
                        " html,body {" +
                        " margin:0;" +
                        " padding:0;" +
                        " background: #FFFFFF;" +
                        " color: #242424;" +
                        " font-size:13px;" +
                        " font-family: Verdana, Geneva, sans-serif;" +
                        " } " +
                        "</style>" +
                        "</head>" +
                        "<body>" +
                        "<div style=\"width:100%;text-align:center;\">" +
                        "<img style=\"width:100%;\" src=\"" + HelperMethods.GetUrl(Url) + "\" />" +
                        "</div>" +
                        "</body>" +
                        "</html>";
                    ContentPage cp_Image = new ContentPage() { BackgroundColor = DataManager.Options.PageBackground, Title = Description };
                    WebView wv = new Bravatec.Xamarin.Forms.CustomWKWebView() { BackgroundColor = DataManager.Options.PageBackground, IsVisible = true };
                    openPage.Children.Add(wv, 0, 0);
                    wv.Navigated += (object sender, WebNavigatedEventArgs e) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (pageLoader != null && openPage.Children.Contains(pageLoader))
                            {
                                wv.IsVisible = true;
                                openPage.Children.Remove(pageLoader);
                            }
                        });
                    };
                    wv.Source = new HtmlWebViewSource() { Html = html };
                    Navigation.PushAsync(cp_Image);
                    NavigationPage.SetHasNavigationBar(cp_Image, DataManager.Options.ShowNavBarMenu);
                    NavigationPage.SetHasBackButton(cp_Image, Device.RuntimePlatform == Device.iOS);
                    cp_Image.Content = wv;
                    Interlocked.Exchange(ref _isNavigating, 0);
                    return;
                });
            }
            else if (Device.RuntimePlatform == Device.Android && FileTypeExtentions.GetFileType(Url) != FileType.Video && FileTypeExtentions.GetFileType(Url) != FileType.Url)
            {
                if (FileTypeExtentions.GetFileType(Url) == FileType.Pdf)
                {
                    IDevice _device = DependencyService.Get<IDevice>();
                    if (_device != null)
                    {
                        // On older API levels a PDF is downloaded through the device service once
                        // storage permission is granted. IntentHandler then tracks the file. Newer
                        // levels open the link, with non-ASCII characters encoded and spaces as
                        // %20, in a new page.
                        if (_device.OldAPILevel())
                        {
                            try
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                    {
                                        await DisplayAlert(HelperMethods.GetTranslationText("Need Access", DataManager), HelperMethods.GetTranslationText("This app requires access to storage in order to download files", DataManager), "OK");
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
                            HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ", "%20"));
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Launcher.TryOpenAsync(new System.Uri(Url));
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new System.Uri(Url));
                    });
                }
                Interlocked.Exchange(ref _isNavigating, 0);
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                ContentPage cp = new ContentPage() { BackgroundColor = DataManager.Options.PageBackground, Title = Description };
                NavigationPage.SetHasNavigationBar(cp, DataManager.Options.ShowNavBarMenu);
                // On Android the remaining cases go to the platform launcher. Elsewhere PDF and
                // PowerPoint files open in the launcher too, and other files are shown in a pushed
                // WebView page.
                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new System.Uri(HelperMethods.GetUrl(Url)));
                    });
                }
                else if (r_ClickedResource != null && new string[] { "pdf", "ppt", "pptx" }.Contains(r_ClickedResource.ResourceType.ToLower()))
                {
                    string newUrl = Url.EncodeNonAsciiCharacters();
                    newUrl = newUrl.Replace(" ", "%20");
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Launcher.TryOpenAsync(new System.Uri(newUrl));
                    });
                }
                else
                {
                    string newUrl = Url.EncodeNonAsciiCharacters();
                    WebView wv = new WebView() { BackgroundColor = DataManager.Options.PageBackground };
                    cp.Content = wv;
                    Navigation.PushAsync(cp);
                    wv.Source = HelperMethods.GetUrl(newUrl);

                }
                Interlocked.Exchange(ref _isNavigating, 0);
            });
        }
        /// <summary>
        /// Ignores progress reports that are neither complete nor failed. A failed download is
        /// deleted at once, and every finished or failed file is listed for RemoveTempCache.
        /// </summary>
        void IntentHandler(DownloadEventArgs downloadArgs)
        {
            if (downloadArgs == null || (!downloadArgs.Complete && downloadArgs.Exception == null))
            {
                return;
            }

            if (downloadArgs.Exception != null)
            {
                downloadArgs.File.DeleteAsync();
            }
            _filesToRemoveOnAppearing.Add(downloadArgs.File);

        }

        /// <summary>
        /// Runs or resets a search. A blank term, or the PlaceholderMuId case, redraws the current
        /// folder from the cache. Otherwise, if no search is already running, it queries the search
        /// endpoint with the box text and hands the results to SearchBookshelfCompleted.
        /// </summary>
        async void SearchTimer()
        {
            if (s_SearchTerm == "" || PlaceholderMuId)
            {
                DataManager.RecordActivity((int)Forms.Enums.UserActivity.Interaction, "Bookshelf - Search Text Changed - ");
                DrawBookshelfFolders();
                DrawBookshelfItems();
                Interlocked.Exchange(ref _isNavigating, 0);
            }
            else if (!b_SearchQueryRunning)
            {
                // Cleared at the end of a successful SearchBookshelfCompleted, or below when the
                // search fails.
                b_SearchQueryRunning = true;
                ShowHideActivityLoaders(true);
                lbl_NoOfFolders.Text = HelperMethods.GetTranslationText("Searching", this.DataManager);
                lbl_NoOfItems.Text = HelperMethods.GetTranslationText("Searching", this.DataManager);
                DataManager.RecordActivity((int)Forms.Enums.UserActivity.Interaction, "Bookshelf - Search Text Changed - " + e_Search.Text);
                try
                {
                    // Non-ASCII characters in the term are encoded before it is placed in the
                    // query string.
                    var result = await DataManager.api.CallApiAsync<List<Resources>>("/v1/bookshelf/SearchBookshelf?SearchTerm=" + e_Search.Text.EncodeNonAsciiCharacters(), RequestMethod.GET, null, null);
                    if (result.Result)
                    {
                        SearchBookshelfCompleted(result.Response);
                    }
                    else
                    {
                        DisplayAlert("Oops", "Search found no results", "OK");
                    }

                }
                catch (Exception ex)
                {
                    DataManager.APIFaultMessage("Bookshelf/SearchBookshelf");
                };
                // Still true only when SearchBookshelfCompleted did not run or threw, so here
                // alone the spinner, the overlay and the busy flag are cleared. A successful
                // completion clears them itself on the main thread.
                if (b_SearchQueryRunning)
                {
                    b_SearchQueryRunning = false;
                    ShowHideActivityLoaders(false);
                    OverlayController?.HideOverlay();
                    Interlocked.Exchange(ref _isNavigating, 0);
                }
            }

        }
        /// <summary>
        /// Merges search hits into the cache, keeps for drawing only hits assigned to the user, and
        /// then resets the view to the starting folder, drawing the folders and the filtered hits
        /// on the main thread.
        /// </summary>
        void SearchBookshelfCompleted(List<Resources> l)
        {
            try
            {
                foreach (Resources r in l)
                {
                    if (DataManager.l_Resources.Count(c => c.ResourceId == r.ResourceId) == 0)
                    {
                        // Category hits are cached only when they match a child of the current
                        // folder by description.
                        if (r.ResourceType == "Category")
                        {
                            if (DataManager.l_ResourceCategories.Count(c => c.ParentCategoryId == i_RootCategoryId && c.Description == r.Description) > 0)
                            {
                                DataManager.l_Resources.Add(r);
                            }
                        }
                        else
                        {
                            // An item is skipped when nothing assigned sits in the current folder
                            // and its category id is set but does not match exactly one known
                            // category.
                            if (DataManager.l_ResourcesAssigned.Count(c => c.ResourceCategoryId == i_RootCategoryId) == 0 && (r.ResourceCategoryId.HasValue && DataManager.l_ResourceCategories.Count(c => c.ResourceCategoryId == r.ResourceCategoryId.Value) != 1))
                            {
                                continue;
                            }
                            // An item whose category has a parent is cached only if every ancestor
                            // up to a top-level category (ParentCategoryId 0) is known. For
                            // example, category 7 under 3 under 0 passes, while a missing 3 drops
                            // the item. Items in top-level or unknown categories are cached.
                            var res_Assigned = DataManager.l_ResourceCategories.FirstOrDefault(f => f.ResourceCategoryId == r.ResourceCategoryId);
                            if (res_Assigned != null && res_Assigned.ParentCategoryId != 0)
                            {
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
                // The drawn list keeps only hits assigned to the user. The cache may still hold
                // others added above.
                List<Bravatec.Core.Models.Sql.Tables.Resources> drawRes = l.ToList();
                foreach (Resources sr in l)
                {
                    if (!DataManager.l_ResourcesAssigned.Any(f => f.ResourceId == sr.ResourceId))
                    {
                        drawRes.Remove(sr);
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    g_BackToRoot.IsVisible = false;
                    // Search results are shown from the starting folder, so the breadcrumb is
                    // emptied and the Back row hidden.
                    i_RootCategoryId = i_BaseCategoryId;
                    lbl_BackNavText.Text = "";
                    DrawBookshelfFolders();
                    DrawBookshelfItems(drawRes);
                    ShowHideActivityLoaders(false);
                    OverlayController?.HideOverlay();
                    Interlocked.Exchange(ref _isNavigating, 0);
                });
                b_SearchQueryRunning = false;
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
                Interlocked.Exchange(ref _isNavigating, 0);
            }
        }
        /// <summary>
        /// Shows an alert with the tapped image's AutomationId as the title and its ClassId as the
        /// message.
        /// </summary>
        void Tap_Info_Tapped(object sender, EventArgs e)
        {
            Image img = (Image)(sender);
            DisplayAlert(img.AutomationId, img.ClassId, "OK");
        }
        /// <summary>
        /// Called from async continuations as well as the UI, so the spinner change is always
        /// posted to the main thread.
        /// </summary>
        private void ShowHideActivityLoaders(bool Show)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ai_Loading.IsVisible = Show;
                ai_Loading.IsRunning = Show;
            });
        }
    }
}
