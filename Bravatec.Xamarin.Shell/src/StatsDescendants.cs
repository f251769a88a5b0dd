/*
 * Shows a statistics page for one user's descendants: a row of summary cards, then a table with
 * one row per descendant. Each row gives the descendant's position, site, division and
 * failed-course count, plus a pass, fail or percentage cell for each course in
 * DataManager.l_ProductsUsed. The constructor builds the layout and waits until the product list
 * is filled before asking the server for the summary and the first page of rows. Loading runs as a
 * callback chain: the hierarchy user list, then any missing site, division and position lookups,
 * then the paged stats query, whose result is turned into row records and drawn on the main
 * thread. Vertical scrolling fetches further pages of users, horizontal scrolling adds course
 * columns to rows already loaded, and the search box re-runs the paged query with a filter, all
 * sharing the paging fields below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Division = Bravatec.Core.Models.Onboarding.ThirdParty.Division;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Lays its content out in a single-column grid of five rows: navigation buttons, summary
    /// cards, search bar, table header and the vertically scrolling table body. The overlay,
    /// spinner and no-stats label sit over these rows.
    /// </summary>
    public class StatsDescendants : MenuContainerPage
    {
        /// <summary>
        /// Supplies the colours and fonts, the session id, the data access calls and the cached
        /// lists of products, sites, divisions and positions. This page reads those lists and, for
        /// the three lookups, fills them when they are empty.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// Kept as a plain object; navigation buttons are added to the first row only when it is a
        /// Stats page and a multi-user is logged in.
        /// </summary>
        private object p_ParentPage;
        private ActivityIndicator ai_Loading;
        /// <summary>
        /// Users returned by the hierarchy procedure for the current user. The stats callback
        /// resolves each user id in its results against this list to get names and site, position
        /// and division ids, so it must be filled before the first stats query runs.
        /// </summary>
        List<MultiUser> l_Users;
        /// <summary>
        /// Every row record received since the last reset, across all pages. The horizontal column
        /// loader walks this list so that rows from earlier pages also get their new course cells.
        /// </summary>
        List<ParentMIRIVOCombinedDescendants> l_AllParentRawData = new List<ParentMIRIVOCombinedDescendants>();
        /// <summary>
        /// Row records of the most recent page only; DrawDescStats draws just these, so each page's
        /// rows are added once.
        /// </summary>
        List<ParentMIRIVOCombinedDescendants> l_ParentRawData = new List<ParentMIRIVOCombinedDescendants>();

        // Paging
        private int i_CurrentPageIndex = 0;
        /// <summary>
        /// Number of table rows requested per page: 35 on iOS or on any tablet, otherwise 20. It
        /// sets the RowFrom/RowTo window of both stats queries and the threshold that decides
        /// whether another page may exist.
        /// </summary>
        private int i_PageSize = Device.RuntimePlatform == Device.iOS ? 35 : Device.Idiom == TargetIdiom.Tablet ? 35 : 20;
        /// <summary>
        /// Marks that the next completed query is the first for a freshly loaded user; the callback
        /// clears it after recording whether that first result filled a whole page.
        /// </summary>
        private bool b_FirstLoadForUser = true;
        private bool b_MoreThanOnePageOfData;
        /// <summary>
        /// Allows the vertical scroll handler to request another page. It is set true when a user
        /// is loaded and then recomputed from each page's size, so a short page stops further
        /// requests.
        /// </summary>
        private bool b_MoreDataToLoad;
        private bool b_QueryRunning;
        /// <summary>
        /// Multi-user whose descendants fill the table. Its own row is drawn first on page 0 and
        /// filled first when new columns are appended; all other rows are sorted by surname.
        /// </summary>
        int i_CurrentMultiUserId;
        private bool b_ClearingSearch;
        private StackLayout sl_ItemsList;
        private StackLayout sl_Summary;
        private string s_Mode = "";
        private Grid g_Main;
        private StackLayout sl_DescendantStats;
        private Grid g_DescendantsStats;
        StackLayout sl_DescendantsNames;
        StackLayout sl_HeaderStats;
        private Label lbl_NoStatsMsg;
        /// <summary>
        /// Index of the first course in the most recently revealed column slice, counted in the
        /// product list ordered by CustomCourseId then ProductId. It starts at 0 and only grows, so
        /// the header and every later-drawn row together cover the first i_Skip + i_Take courses.
        /// </summary>
        int i_Skip;
        /// <summary>
        /// Number of course columns revealed per slice: 40 on tablets, 25 elsewhere.
        /// </summary>
        int i_Take = Device.Idiom == TargetIdiom.Tablet ? 40 : 25;
        /// <summary>
        /// Set while a column slice is being appended, so that further horizontal scroll events
        /// during the delayed drawing do not start a second slice.
        /// </summary>
        bool DrawingMoreProducts = false;
        private Grid g_Overlay;

        /// <summary>
        /// Latest summary row from the server. It starts as an empty object so the summary cards
        /// can read it before any result arrives.
        /// </summary>
        MIRIVONextGenDescendantSummary currentSummary = new MIRIVONextGenDescendantSummary();
        /// <summary>
        /// One recognizer shared by every course icon in the header; its handler reads the tapped
        /// image's ClassId, which holds the course title.
        /// </summary>
        private TapGestureRecognizer tap_Course = new TapGestureRecognizer();

        /// <summary>
        /// True once a page-0 request has been sent for the current load. The hierarchy and
        /// position callbacks check it so they do not send page 0 a second time;
        /// LoadDescLoggedInUserStats clears it.
        /// </summary>
        bool CalledFirstQuery = false;
        private Entry e_Search;
        private TapGestureRecognizer tap_Search = new TapGestureRecognizer();
        
        /// <summary>
        /// Set once a page of rows has been drawn; it is internal so other code in the assembly can
        /// read it.
        /// </summary>
        internal bool DescStatsDrawn;

        /// <summary>
        /// Builds the whole layout up front with the table empty and the spinner running. Data
        /// arrives later through the polling timer at the end, and the search box stays disabled
        /// until the first page is drawn.
        /// </summary>
        public StatsDescendants(DataManager dataManager, object ParentPage) : base(false)
        {
            this.DataManager = dataManager;
            this.p_ParentPage = ParentPage;

            this.DescStatsDrawn = false;
            this.BackgroundColor = this.DataManager.Options.PageBackground;
            this.Padding = 0;
            this.Title = "Descendants Stats";

            // When the menu bar is shown, the navigation back button is hidden.
            if (this.DataManager.Options.ShowNavBarMenu) NavigationPage.SetHasBackButton(this, false);
            if (this.DataManager.Options.BackgroundImage != null) this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;

            this.g_Main = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = this.DataManager.Options.PageBackground
            };
            // Rows 0 to 3 size to their content and row 4 takes the remaining height, so only the
            // table body scrolls vertically while the table header stays in place.
            this.g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            this.g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Addd the data aggregate nav tab
            if (this.p_ParentPage is Stats && this.DataManager.MultiUser != null)
            {
                // Added without a row or column, so it lands in row 0. ScrollNavButtonIntoView and
                // ChangeMyStatsLabel rely on it being the grid's first child.
                this.g_Main.Children.Add(new StatsNavButtons(this.DataManager, (Stats)this.p_ParentPage, StatsPage.DescStats));
            }
            
            // Descendant Summary
            this.sl_Summary = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 20
            };
            // The summary cards scroll sideways in row 1 at a fixed height of 150; the body scroll
            // handler collapses this row once the table has been scrolled down.
            ScrollView sv_SummaryScroller = new ScrollView { Content = this.sl_Summary, HeightRequest = 150, Padding = new Thickness(0), Orientation = ScrollOrientation.Horizontal,
                                                                        HorizontalScrollBarVisibility = ScrollBarVisibility.Always, Margin = new Thickness(20, 0, 20, 5)};
            this.g_Main.Children.Add(sv_SummaryScroller, 0, 1);

            // Header Stack and Body Descendants
            Grid gr_Outer = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 1,
                Margin = new Thickness(20, 5, 10, 5),
            };
            gr_Outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            gr_Outer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The table header sits in row 3, outside the vertical body scroller. It has a fixed
            // 130-wide Name cell on the left and scrollable column headers on the right, mirroring
            // the names column and stats column of the body.
            this.g_Main.Children.Add(gr_Outer, 0, 3);
            // Name Header
            gr_Outer.Children.Add(new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = 0,
                HeightRequest = 50,
                WidthRequest = 130,
                Children = {new FontLabel {
                        Text = "Name",
                        TextColor = this.DataManager.Options.DarkGrey,
                        FontFamily = this.DataManager.Options.TextFamilyBold,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start,
                        Margin = new Thickness(10, 0, 0, 0),
                        FontSize = 15
                        }}
            }, 0, 0);
            // Status Header
            this.sl_HeaderStats = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1,
                Margin = 0,
                Padding = 0
            };
            // The header columns scroll horizontally without a visible bar; the two Scrolled
            // handlers further down keep their X offset in step with the body's stats scroller.
            ScrollView sv_HeaderScroller = new ScrollView { Content = this.sl_HeaderStats, Padding = new Thickness(0), Orientation = ScrollOrientation.Horizontal,
                                                                HorizontalScrollBarVisibility = ScrollBarVisibility.Never, Margin = new Thickness(0, 0, 10, 0)};
            gr_Outer.Children.Add(sv_HeaderScroller, 1, 0);

            // Holds the search icon. Its opacity doubles as a flag: 1 when the box has text that
            // has not yet been searched, 0.8 otherwise.
            Grid gr_Refresh = new Grid
            {
                Padding = 0,
                Margin = 0,
                Opacity = 0.8
            };

            // New Search button
            this.e_Search = new CustomEntry
            {
                BackgroundColor = Color.White,
                TextColor = this.DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search (by name or position)", this.DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                FontSize = 15,
                AutomationId = "sts_dsc_EntrySearch"
            };
            // Typing raises the search icon to full opacity and emptying the box dims it again;
            // the search tap only acts at full opacity.
            e_Search.TextChanged += (sender, e) =>
            {
                gr_Refresh.Opacity = e.NewTextValue.Length > 0 ? 1 : 0.8;
            };
            this.g_Main.Children.Add(new Frame
            {
                HasShadow = false,
                HeightRequest = 60,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0),
                Content = e_Search,
                Margin = new Thickness(10, 0, 50, 0)
            }, 0, 2);

            // The clear button shares row 2 with the search entry and the search button; its right
            // margin places it just left of the search button.
            Grid gr_RefreshOuter = new Grid
            {
                Padding = 0,
                Margin = new Thickness(0, 15, 65, 15),
                HeightRequest = 25,
                WidthRequest = 25,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                BackgroundColor = Color.Transparent,
                AutomationId = "sts_dsc_Clear",
                Children = {
                    new CachedImageExtended
                    {
                        Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.whiteOnGreyX.png"),
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        DownsampleToViewSize = true,
                        HeightRequest = 25,
                        WidthRequest = 25,
                        Margin = 0
                    },
                    new BoxView
                    {
                        BackgroundColor = Color.Transparent,
                        HorizontalOptions = LayoutOptions.Fill,
                        VerticalOptions = LayoutOptions.Fill,
                        HeightRequest = 25
                    }}
            };
            this.g_Main.Children.Add(gr_RefreshOuter, 0, 2);
            // Acts only when there is text. Setting the text to empty also runs the TextChanged
            // handler, which dims the search icon. The table and the accumulated rows are emptied
            // and page 0 of the unfiltered query is requested; the entry is re-enabled when that
            // page is drawn.
            gr_RefreshOuter.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command((x) =>
            {
                if (e_Search.Text?.Length > 0)
                {
                    e_Search.IsEnabled = false;
                    e_Search.Text = "";
                    ai_Loading.IsVisible = true;
                    this.ai_Loading.IsRunning = true;
                    b_QueryRunning = true;
                    this.sl_DescendantStats.Children.Clear();
                    this.sl_DescendantsNames.Children.Clear();
                    this.l_AllParentRawData.Clear();
                    i_CurrentPageIndex = 0;
                    CombinedStatsProductsQuery();
                }
            })});

            // Search button in row 2, right-aligned over the entry's frame; the tap recognizer is
            // attached to the frame itself.
            Frame fr_Search = new Frame { HeightRequest = 40, WidthRequest = 40, IsClippedToBounds = true, BackgroundColor = this.DataManager.Options.Primary, Padding = 0, HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 15, 10, 15), AutomationId = "sts_dsc_Search" };
            gr_Refresh.Children.Add(new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Search.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                Margin = 5
            });
            gr_Refresh.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30
            });
            fr_Search.Content = gr_Refresh;
            this.g_Main.Children.Add(fr_Search, 0, 2);
            fr_Search.GestureRecognizers.Add(this.tap_Search);
            // Runs only when the icon is at full opacity, that is, when the text has changed since
            // the last search. It then dims the icon, so a repeated tap does nothing until the
            // text is edited.
            this.tap_Search.Tapped += async (sender, e) => 
            {
                if (gr_Refresh.Opacity == 1)
                {
                    e_Search.IsEnabled = false;
                    ai_Loading.IsVisible = true;
                    this.ai_Loading.IsRunning = true;
                    b_QueryRunning = true;
                    gr_Refresh.Opacity = 0.8;

                    this.sl_DescendantStats.Children.Clear();
                    this.sl_DescendantsNames.Children.Clear();
                    this.l_AllParentRawData.Clear();
                    
                    // A search starts again from page 0 and asks for one page of rows.
                    this.i_CurrentPageIndex = 0;
                    this.SearchCombinedStatsProductsQuery(e_Search.Text);

                    // The shrink-and-restore animation is awaited only after the query has been
                    // started, so it does not hold up the request; the query callback draws the
                    // rows on its own.
                    await fr_Search.ScaleTo(.8, 250);
                    await Task.Delay(200);
                    await fr_Search.ScaleTo(1, 250);
                }
            };
            
            ScrollView sv_BodyDescendants = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
            };
            this.g_DescendantsStats = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 1,
                Margin = new Thickness(10, 5, 10, 10),
            };
            this.g_DescendantsStats.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            this.g_DescendantsStats.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            this.sl_DescendantsNames = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1,
                Margin = new Thickness(10, 0, 0, 5),
                BackgroundColor = Color.Transparent
            };
            this.g_DescendantsStats.Children.Add(this.sl_DescendantsNames);
            // Fetches the next page when the list nears its end, and shows or hides the summary
            // row depending on the vertical offset. Any exception here is swallowed so a scroll
            // event cannot bring the page down.
            sv_BodyDescendants.Scrolled += (sender, e) =>
            {
                try
                {
                    var height = (float)sv_BodyDescendants.Height;

                    // Each row is 60 high, so rows × 60 − viewport height approximates the largest
                    // scroll offset. Example: 20 rows and a 600-high viewport give 1200 − 600 =
                    // 600, so scrolling past 600 requests the next page. The running spinner
                    // blocks a second request until DrawDescStats hides it.
                    if (this.sl_DescendantStats.Children.Count * 60 - height < sv_BodyDescendants.ScrollY && this.b_MoreDataToLoad && !this.ai_Loading.IsRunning)
                    {
                        ai_Loading.IsVisible = true;
                        this.ai_Loading.IsRunning = true;
                        b_QueryRunning = true;
                        // The index is incremented before the call. The query builds its
                        // parameters synchronously, so the request and the drawing callback
                        // both use the new index.
                        this.i_CurrentPageIndex = this.i_CurrentPageIndex + 1;
                        // The next page keeps the current filter: with text in the box the
                        // filtered query is used, otherwise the plain one.
                        if (!string.IsNullOrWhiteSpace(this.e_Search.Text))
                            SearchCombinedStatsProductsQuery(this.e_Search.Text);
                        else
                            CombinedStatsProductsQuery();

                    }

                    // The two thresholds leave a gap. The summary hides past 170 and only returns
                    // at the very top, so offsets between 1 and 170 keep whatever state it is in
                    // and the row does not toggle while scrolling slowly.
                    if (sv_BodyDescendants.ScrollY > 170)
                    {
                        sv_SummaryScroller.FadeTo(0);
                        this.g_Main.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
                    }
                    else if (sv_BodyDescendants.ScrollY < 1)
                    {
                        sv_SummaryScroller.FadeTo(1);
                        this.g_Main.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
                    }
                }
                catch { }
            };
            // Descendant Stats
            this.sl_DescendantStats = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 1,
                Margin = 0,
                Padding = 0,
            };
            // All rows' stats stacks sit in one vertical stack inside a single horizontal
            // scroller. Every row therefore scrolls sideways together while the names column on
            // the left stays fixed.
            var sv_DescScroller = new ScrollView { Content = this.sl_DescendantStats, Padding = new Thickness(0), Orientation = ScrollOrientation.Horizontal,
                                                    HorizontalScrollBarVisibility = ScrollBarVisibility.Always, Margin = new Thickness(0, 0, 10, 0)};
            this.g_DescendantsStats.Children.Add(sv_DescScroller, 1, 0);
            // Keeps the header aligned with the body. When the body is scrolled near its right
            // edge, it appends the next slice of course columns to the header and to every loaded
            // row.
            sv_DescScroller.Scrolled += (sender, e) =>
            {
                double DescX = sv_DescScroller.ScrollX;

                // On IOS if you scroll to the left quick ScrollX can go to below zero.
                // This breaks the alignment of the stack, so bring it back to the full left
                if (DescX < 0)
                {
                    sv_DescScroller.ScrollToAsync(0, 0, false);
                }
                else
                {
                    // Moves the header to the body's X without animation; the header's own
                    // Scrolled handler then asks the body to scroll to that same X.
                    sv_HeaderScroller.ScrollToAsync(DescX, 0, false);
                    var width = (float)sv_DescScroller.Width;
                    var sl_stats = this.sl_DescendantStats.Children.FirstOrDefault() as StackLayout;
                    if (sl_stats != null)
                    {
                        // The first row's child count is the width estimate, at 60 per cell, with
                        // the four 100-wide text cells also counted as 60. Example: 4 text cells
                        // and 25 course cells give 29 × 60 = 1740; with an 800-wide viewport,
                        // scrolling past 940 reveals the next slice.
                        if (sl_stats.Children.Count * 60 - width < sv_DescScroller.ScrollX)
                        {
                            // i_Skip is compared before it is advanced. With 60 courses and i_Take
                            // 25, the first appended slice covers indexes 25 to 49 and the next
                            // covers 50 to 59.
                            if (!this.DrawingMoreProducts && this.DataManager.l_ProductsUsed.Count > this.i_Skip)
                            {
                                this.DrawingMoreProducts = true;
                                this.i_Skip = this.i_Skip + this.i_Take;

                                this.g_Overlay.IsVisible = true;
                                // The overlay covers the whole page and fades toward 0.8 opacity
                                // over 750 ms. The timer below delays the drawing by 500 ms, so
                                // the overlay is on screen before the cells are built.
                                this.g_Overlay.FadeTo(.8, 750);

                                // The timer callback runs once, on the main thread (it returns
                                // false), so it can add views directly without
                                // BeginInvokeOnMainThread.
                                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                {
                                    // The first header child is the header row drawn by
                                    // DrawUserStack(null). This slice's icons are appended to it,
                                    // one 60-wide cell per course, matching the 60-wide status
                                    // cells added to each row below.
                                    var sl_Header = (StackLayout)this.sl_HeaderStats.Children.FirstOrDefault();

                                    foreach (var ppu in this.DataManager.l_ProductsUsed.OrderBy(o => o.CustomCourseId).ThenBy(t => t.ProductId).Skip(this.i_Skip).Take(this.i_Take))
                                    {
                                        var img = new CachedImageExtended
                                        {
                                            HorizontalOptions = LayoutOptions.Center,
                                            VerticalOptions = LayoutOptions.Center,
                                            DownsampleToViewSize = true,
                                            HeightRequest = 50,
                                            WidthRequest = 50,
                                            Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(ppu.IconUrl),
                                            ClassId = ppu.Title,
                                            AutomationId = "sts_dsc_Course"
                                        };
                                        img.GestureRecognizers.Add(this.tap_Course);
                                        sl_Header.Children.Add(new Grid()
                                        {
                                            WidthRequest = 60,
                                            Children = { img }
                                        });

                                        // For each course in the slice, the current user's row is
                                        // filled first and then the other rows in surname order.
                                        // Rows are found by their ClassId, which DrawUserStack set
                                        // to the user id.
                                        var mu_CurrentUser = this.l_AllParentRawData.FirstOrDefault(f => f.MultiUserId == this.i_CurrentMultiUserId);
                                        if (mu_CurrentUser != null)
                                        {
                                            var userStack = (StackLayout)this.sl_DescendantStats.Children.FirstOrDefault(f => f.ClassId == mu_CurrentUser.MultiUserId.ToString());
                                            // A status matches a course when a type-1 record's
                                            // ProductId equals the course's ProductId, or a type-2
                                            // record's ProductId equals its CustomCourseId;
                                            // DrawUserStack uses the same rule.
                                            var pps = mu_CurrentUser.l_ProductStatuses.FirstOrDefault(f => (f.RecordType == 1 && f.ProductId == ppu.ProductId) || (f.RecordType == 2 && f.ProductId == ppu.CustomCourseId));

                                            if (pps?.CurrentStatusCalc == "Passed")
                                            {
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    IsClippedToBounds = true,
                                                    Children = {
                                                        new CachedImageExtended
                                                        {
                                                            HorizontalOptions = LayoutOptions.Center,
                                                            VerticalOptions = LayoutOptions.Center,
                                                            DownsampleToViewSize = true,
                                                            HeightRequest = 30,
                                                            WidthRequest = 30,
                                                            Margin = 20,
                                                            Aspect = Aspect.AspectFit,
                                                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png")
                                                        }},
                                                });
                                            }
                                            else if (pps?.CurrentStatusCalc == "Failed")
                                            {
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    IsClippedToBounds = true,
                                                    Children = {
                                                        new CachedImageExtended
                                                        {
                                                            HorizontalOptions = LayoutOptions.Center,
                                                            VerticalOptions = LayoutOptions.Center,
                                                            DownsampleToViewSize = true,
                                                            HeightRequest = 30,
                                                            WidthRequest = 30,
                                                            Margin = 20,
                                                            Aspect = Aspect.AspectFit,
                                                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Cross.png")
                                                        }},
                                                });
                                            }
                                            else
                                            {
                                                // Any status other than Passed or Failed is shown as
                                                // a percentage, with Not Started as 0%. A course
                                                // with no matching record gets an empty cell, which
                                                // still takes its 60 width so the columns stay
                                                // aligned.
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    Children = {
                                                        new FontLabel { Text = pps != null ? (pps?.CurrentStatusCalc == "Not Started" ? "0" : pps.CurrentStatusCalc) + "%" : "", TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamily,
                                                        VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 10)}},
                                                });
                                            }
                                        }

                                        // Walks l_AllParentRawData rather than just the latest
                                        // page, so rows loaded by earlier pages also receive the
                                        // new columns.
                                        foreach (var d in this.l_AllParentRawData.Where(w => w.MultiUserId != this.i_CurrentMultiUserId).OrderBy(o => o.Surname))
                                        {
                                            var userStack = (StackLayout)this.sl_DescendantStats.Children.FirstOrDefault(f => f.ClassId == d.MultiUserId.ToString());
                                            var pp = d.l_ProductStatuses.FirstOrDefault(f => (f.RecordType == 1 && f.ProductId == ppu.ProductId) || (f.RecordType == 2 && f.ProductId == ppu.CustomCourseId));

                                            if (pp?.CurrentStatusCalc == "Passed")
                                            {
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    IsClippedToBounds = true,
                                                    Children = {
                                                        new CachedImageExtended
                                                        {
                                                            HorizontalOptions = LayoutOptions.Center,
                                                            VerticalOptions = LayoutOptions.Center,
                                                            DownsampleToViewSize = true,
                                                            HeightRequest = 30,
                                                            WidthRequest = 30,
                                                            Margin = 20,
                                                            Aspect = Aspect.AspectFit,
                                                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png")
                                                        }},
                                                });
                                            }
                                            else if (pp?.CurrentStatusCalc == "Failed")
                                            {
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    IsClippedToBounds = true,
                                                    Children = {
                                                        new Grid
                                                        {
                                                            // In the other users' rows, a failed cell also
                                                            // carries the user id, product id and record type in
                                                            // the StyleId, ClassId and AutomationId of an inner
                                                            // grid.
                                                            StyleId = pp.MultiUserId.ToString(),
                                                            ClassId = pp.ProductId.ToString(),
                                                            AutomationId = pp.RecordType.ToString(),
                                                            Children = {
                                                                new CachedImageExtended
                                                                {
                                                                    HorizontalOptions = LayoutOptions.Center,
                                                                    VerticalOptions = LayoutOptions.Center,
                                                                    DownsampleToViewSize = true,
                                                                    HeightRequest = 30,
                                                                    WidthRequest = 30,
                                                                    Margin = 20,
                                                                    Aspect = Aspect.AspectFit,
                                                                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Cross.png")
                                                                }}
                                                        }},
                                                });
                                            }
                                            else
                                            {
                                                // Here a status with blank text shows as an empty
                                                // cell rather than a percent sign alone.
                                                userStack.Children.Add(new Grid
                                                {
                                                    WidthRequest = 60,
                                                    HeightRequest = 60,
                                                    Children = {
                                                        new FontLabel { Text = (pp != null ? (pp?.CurrentStatusCalc == "Not Started" ? "0%" : (!string.IsNullOrWhiteSpace(pp.CurrentStatusCalc) ? pp.CurrentStatusCalc + "%" : "")) : ""), TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamily,
                                                        VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 10)}},
                                                });
                                            }
                                        }
                                    }

                                    // Opacity goes back to 0 so the next slice's FadeTo animates
                                    // in from transparent; clearing DrawingMoreProducts lets the
                                    // scroll handler start another slice.
                                    this.g_Overlay.IsVisible = false;
                                    this.g_Overlay.Opacity = 0;
                                    this.DrawingMoreProducts = false;
                                    return false;
                                });
                            }
                        }
                    }
                }
            };
            // Scrolling the header moves the stats body to the same X, so either scroller can
            // drive the columns.
            sv_HeaderScroller.Scrolled += (sender, e) =>
            {
                double DescX = sv_HeaderScroller.ScrollX;

                sv_DescScroller.ScrollToAsync(DescX, 0, false);
            };

            sv_BodyDescendants.Content = this.g_DescendantsStats;
            this.g_Main.Children.Add(sv_BodyDescendants, 0, 4);
            this.g_Overlay = new Grid
            {
                IsVisible = false,
                BackgroundColor = Color.Black,
                Opacity = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new Label { Text = "Loading More Stats...", FontSize = 16, TextColor = Color.White, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center }
                },
            };
            // Added after the body and spanning all five rows, the overlay covers the whole page;
            // the spinner and no-stats label are added afterwards and draw over it.
            this.g_Main.Children.Add(this.g_Overlay, 0, 1, 0, 5);
            // Shown by DrawDescStats when fewer than two user rows exist; LoadDescStats hides it
            // at the start of every load.
            this.lbl_NoStatsMsg = new Label { Text = "No Stats", IsVisible = false, FontSize = 16, TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            this.g_Main.Children.Add(this.lbl_NoStatsMsg, 0, 4);
            // Starts visible and running because the table is empty until the first page is drawn.
            // Its IsRunning value is also the guard the vertical scroll handler reads before
            // requesting another page.
            this.ai_Loading = new ActivityIndicator { IsVisible = true, IsRunning = true, Color = this.DataManager.Options.ActivityIndicatorColor, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            this.g_Main.Children.Add(this.ai_Loading, 0, 4);

            this.Content = this.g_Main;

            // Shows the tapped course icon's title, stored in its ClassId, in an alert.
            this.tap_Course.Tapped += (sender, e) =>
            {
                var ii = (CachedImageExtended)sender;
                DisplayAlert("", ii.ClassId, "OK");
            };

            // 17/07/2018 - First show the stats summary, this is to ease the performance penalty which can be created on larger estates
            // providing the current data, then continue loading in the data stats data afterwards.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                // Polls every 500 ms (returning true repeats the timer) until the product list has
                // entries, because the header columns and status cells are built from that list.
                // It then starts the summary and table loads once and stops.
                if (this.DataManager.l_ProductsUsed.Count == 0)
                {
                    return true;
                }
                else
                {
                    CallDescendantsSummary(this.DataManager.MultiUser.MultiUserId);
                    LoadDescLoggedInUserStats();
                }

                return false;
            });
        }

        /// <summary>
        /// Completion callback for a course reset request. It parses the StringResult and reports
        /// success on the main thread; any exception, including one from a failed call, goes to
        /// GenericFaultHandling instead.
        /// </summary>
        private void CourseResetCompleted(IAsyncResult result)
        {
            try
            {
                StringResult StringResult = this.DataManager.DataAccess.GetObject<StringResult>(result);
                Device.BeginInvokeOnMainThread(() => { DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK"); });
            }
            catch (Exception ex)
            {
                this.DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Draws one table row for a record, or the header row when passed null. All view work is
        /// posted to the main thread, so query callbacks can call it; the posts run in call order,
        /// which keeps the current user's row ahead of the sorted others.
        /// </summary>
        private void DrawUserStack(ParentMIRIVOCombinedDescendants hpc)
        {
            try
            {
                global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    var ParentElements = new List<string> { "Position", "Site", "Division", "Failed\nCourses" };

                    // The row's ClassId is the user's id, which the column-slice loader uses to
                    // find the row again; the header row has no id and a transparent background.
                    var userStack = new StackLayout
                    {
                        ClassId = hpc?.MultiUserId.ToString(),
                        Orientation = StackOrientation.Horizontal,
                        BackgroundColor = hpc == null ? Color.Transparent : Color.White,
                        Padding = new Thickness(0, 0)
                    };
                    // Every row starts with four 100-wide text cells: the column titles for the
                    // header, otherwise the record's position, site, division and failed-course
                    // count.
                    foreach (var e in ParentElements)
                    {
                        var elementText = e;

                        if (hpc != null)
                        {
                            switch (e)
                            {
                                case "Position":
                                    elementText = hpc.Position;
                                    break;
                                case "Site":
                                    elementText = hpc.Site;
                                    break;
                                case "Division":
                                    elementText = hpc.Division;
                                    break;
                                case "Failed\nCourses":
                                    // A zero failed count is shown as an empty cell rather than 0.
                                    elementText = hpc.NoOfFailedCourses != 0 ? hpc.NoOfFailedCourses.ToString() : "";
                                    break;
                            }
                        }

                        userStack.Children.Add(new Grid
                        {
                            WidthRequest = 100,
                            HeightRequest = 50,
                            Children = { new FontLabel { Text = elementText, TextColor = this.DataManager.Options.DarkGrey, FontFamily = hpc == null ? this.DataManager.Options.TextFamilyBold : this.DataManager.Options.TextFamily,
                                VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, MaxLines = 3, LineBreakMode = LineBreakMode.TailTruncation, Margin = new Thickness(0, 5),
                                FontSize = hpc != null ? 13 : 15}}
                        });
                    }

                    if (hpc == null)
                    {
                        // The header gets icons for the current slice only, starting at i_Skip.
                        // The header is drawn once, while i_Skip is still 0, so this is normally
                        // the first i_Take courses.
                        foreach (var ppu in DataManager.l_ProductsUsed.OrderBy(o => o.CustomCourseId).ThenBy(t => t.ProductId).Skip(this.i_Skip).Take(this.i_Take))
                        {
                            var img = new CachedImageExtended
                            {
                                HorizontalOptions = LayoutOptions.Center,
                                VerticalOptions = LayoutOptions.Center,
                                DownsampleToViewSize = true,
                                HeightRequest = 50,
                                WidthRequest = 50,
                                Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(ppu.IconUrl),
                                ClassId = ppu.Title,
                                AutomationId = "sts_dsc_Course"
                            };
                            img.GestureRecognizers.Add(this.tap_Course);
                            userStack.Children.Add(new Grid()
                            {
                                WidthRequest = 60,
                                Children = { img }
                            });
                        }
                    }
                    else
                    {
                        // The name label carries the user id in ClassId and the position text in
                        // AutomationId, so the tap handler can build the individual stats page
                        // from the label alone.
                        var fl_MultiUserText = new FontLabel { AutomationId = hpc.Position, ClassId = hpc.MultiUserId.ToString(), Text = hpc.NameText, TextColor = this.DataManager.Options.DarkText, FontFamily = this.DataManager.Options.TextFamilyBold,
                            VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(5, 0), MaxLines = 2, VerticalTextAlignment = TextAlignment.Center, FontSize = 13 };
                        fl_MultiUserText.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(x => {
                                // Opens the individual stats page for this user, passing this
                                // page, the parsed id, the displayed name and the position.
                                this.Navigation.PushAsync(new StatsIndividual(this.DataManager, this, int.Parse(fl_MultiUserText.ClassId), fl_MultiUserText.Text, fl_MultiUserText.AutomationId));
                            })
                        });
                        // Names sit in a separate fixed column. The 60 height matches the row's
                        // 60-high status cells, and rows are added to both stacks in the same
                        // order, so each name stays level with its stats.
                        this.sl_DescendantsNames.Children.Add(new Grid
                        {
                            ClassId = hpc.MultiUserId.ToString(),
                            BackgroundColor = Color.White,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 60,
                            WidthRequest = 130,
                            Children = { fl_MultiUserText }
                        });

                        // A data row covers all courses revealed so far, the first i_Skip +
                        // i_Take, so rows drawn after horizontal loading line up with the header.
                        // Example: after one extra slice with i_Take 25, i_Skip is 25 and new rows
                        // get 50 course cells.
                        foreach (var ppu in DataManager.l_ProductsUsed.OrderBy(o => o.CustomCourseId).ThenBy(t => t.ProductId).Take(this.i_Skip + this.i_Take))
                        {
                            var pps =
                                hpc.l_ProductStatuses.FirstOrDefault(
                                    f =>
                                        ((f.RecordType == 1 && f.ProductId == ppu.ProductId) ||
                                        (f.RecordType == 2 && f.ProductId == ppu.CustomCourseId)));

                            if (pps?.CurrentStatusCalc == "Passed")
                            {
                                userStack.Children.Add(new Grid
                                {
                                    WidthRequest = 60,
                                    HeightRequest = 60,
                                    IsClippedToBounds = true,
                                    Children = {
                                        new CachedImageExtended
                                        {
                                            HorizontalOptions = LayoutOptions.Center,
                                            VerticalOptions = LayoutOptions.Center,
                                            DownsampleToViewSize = true,
                                            HeightRequest = 30,
                                            WidthRequest = 30,
                                            Margin = 20,
                                            Aspect = Aspect.AspectFit,
                                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png")
                                        }},
                                });
                            }
                            else if (pps?.CurrentStatusCalc == "Failed")
                            {
                                userStack.Children.Add(new Grid
                                {
                                    WidthRequest = 60,
                                    HeightRequest = 60,
                                    IsClippedToBounds = true,
                                    Children = {
                                        new CachedImageExtended
                                        {
                                            HorizontalOptions = LayoutOptions.Center,
                                            VerticalOptions = LayoutOptions.Center,
                                            DownsampleToViewSize = true,
                                            HeightRequest = 30,
                                            WidthRequest = 30,
                                            Margin = 20,
                                            Aspect = Aspect.AspectFit,
                                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Cross.png")
                                        }},
                                });
                            }
                            else
                            {
                                // Other statuses are shown with a percent sign appended, Not
                                // Started is shown as 0%, and a course with no matching record
                                // gets an empty cell.
                                userStack.Children.Add(new Grid
                                {
                                    WidthRequest = 60,
                                    HeightRequest = 60,
                                    Children = {
                                        new FontLabel { Text = pps != null ? (pps?.CurrentStatusCalc == "Not Started" ? "0" : pps.CurrentStatusCalc) + "%" : "", TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamily,
                                        VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, 10)}},
                                });
                            }
                        }
                    }

                    // The header row goes into the header scroller and data rows into the body
                    // stack, in the order the posts run.
                    if (hpc == null)
                    {
                        this.sl_HeaderStats.Children.Add(userStack);
                    }
                    else
                    {
                        this.sl_DescendantStats.Children.Add(userStack);

                    }
                });
            }
            catch { }
        }

        /// <summary>
        /// Requests the summary for one user and redraws the summary cards. The callback keeps only
        /// the first returned row; a null or empty result leaves the current cards as they are, and
        /// exceptions are swallowed.
        /// </summary>
        internal void CallDescendantsSummary(int MultiUserId)
        {
            this.DataManager.DataAccess.CallMIRIVO(this.DataManager.SessionId,
                                                            "nextgendescendantstatssummary",
                                                            new List<Param> { new Param("MultiUserId", MultiUserId) },
                                                            res =>
                                                            {
                                                                try
                                                                {
                                                                    var hpcn = this.DataManager.DataAccess.GetList<MIRIVONextGenDescendantSummary>(res, true);

                                                                    if (hpcn?.Count > 0)
                                                                    {
                                                                        this.currentSummary = hpcn[0];

                                                                        // Like the constructor's timer, this waits until the
                                                                        // product list is filled, because the most and least
                                                                        // accessed cards look up their icons in it.
                                                                        global::Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                                                                        {
                                                                            if (this.DataManager.l_ProductsUsed.Count == 0)
                                                                            {
                                                                                return true;
                                                                            }
                                                                            else
                                                                            {
                                                                                global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                                                                                {
                                                                                    // Clearing first makes a repeated call replace the
                                                                                    // five cards rather than add to them.
                                                                                    this.sl_Summary.Children.Clear();
                                                                                    var elements = new List<string> { "% descendants fully complete", "% not started any courses", "Total courses not started", "Most accessed course", "Least accessed course" };

                                                                                    foreach (var e in elements)
                                                                                    {
                                                                                        // Every card is white with black text; its title row
                                                                                        // is 35 high and underlined by a 1-high light grey
                                                                                        // line along its bottom.
                                                                                        var colour = Color.White;
                                                                                        var r = new Frame
                                                                                        {
                                                                                            HasShadow = false,
                                                                                            HeightRequest = 150,
                                                                                            WidthRequest = 250,
                                                                                            Padding = 5,
                                                                                            BackgroundColor = colour,
                                                                                            HorizontalOptions = LayoutOptions.Center,
                                                                                            VerticalOptions = LayoutOptions.Center
                                                                                        };

                                                                                        // Shared Controls
                                                                                        var grid = new Grid { RowDefinitions = { new RowDefinition { Height = 35 } } };
                                                                                        grid.Children.Add(new FontLabel
                                                                                        {
                                                                                            Text = e,
                                                                                            TextColor = colour == Color.Black ? Color.White : Color.Black,
                                                                                            FontFamily = this.DataManager.Options.TextFamilyBold,
                                                                                            VerticalOptions = LayoutOptions.Center,
                                                                                            HorizontalOptions = LayoutOptions.Start,
                                                                                            Margin = new Thickness(12, 0, 0, 0)
                                                                                        });
                                                                                        grid.Children.Add(new BoxView
                                                                                        {
                                                                                            BackgroundColor = Color.LightGray,
                                                                                            VerticalOptions = LayoutOptions.End,
                                                                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                                                                            Margin = new Thickness(0, 0, 0, 0),
                                                                                            HeightRequest = 1
                                                                                        });
                                                                                        r.Content = grid;

                                                                                        // Each card adds a star-height second row: the first
                                                                                        // three cards hold a single figure, the last two a
                                                                                        // 70-wide icon column beside the course name.
                                                                                        switch (e)
                                                                                        {
                                                                                            case "% descendants fully complete":
                                                                                            case "% not started any courses":
                                                                                            case "Total courses not started":
                                                                                                grid.RowDefinitions.Add(new RowDefinition());
                                                                                                var label = new FontLabel
                                                                                                {
                                                                                                    TextColor = Color.Black,
                                                                                                    FontFamily = this.DataManager.Options.TextFamilyBold,
                                                                                                    VerticalOptions = LayoutOptions.Center,
                                                                                                    HorizontalOptions = LayoutOptions.Center,
                                                                                                    Margin = new Thickness(12, 0, 0, 0)
                                                                                                };
                                                                                                switch (e)
                                                                                                {
                                                                                                    case "% descendants fully complete":
                                                                                                        // Percent values get a % suffix; the not-started
                                                                                                        // total is shown as a plain count.
                                                                                                        label.Text = this.currentSummary.PercentCompliant + "%";
                                                                                                        break;
                                                                                                    case "% not started any courses":
                                                                                                        label.Text = this.currentSummary.PercentNotStarted + "%";
                                                                                                        break;
                                                                                                    case "Total courses not started":
                                                                                                        label.Text = this.currentSummary.NotStarted.ToString();
                                                                                                        break;
                                                                                                }
                                                                                                grid.Children.Add(label, 0, 1);
                                                                                                break;
                                                                                            case "Most accessed course":
                                                                                            case "Least accessed course":
                                                                                                grid.RowDefinitions.Add(new RowDefinition());
                                                                                                var g2 = new Grid { VerticalOptions = LayoutOptions.FillAndExpand, ColumnDefinitions = { new ColumnDefinition { Width = 70 }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } } };
                                                                                                var l = new FontLabel
                                                                                                {
                                                                                                    TextColor = Color.Black,
                                                                                                    FontFamily = this.DataManager.Options.TextFamilyBold,
                                                                                                    VerticalOptions = LayoutOptions.Center,
                                                                                                    HorizontalOptions = LayoutOptions.Start,
                                                                                                    Margin = new Thickness(12, 0, 0, 0)
                                                                                                };
                                                                                                var img = new CachedImageExtended
                                                                                                {
                                                                                                    HorizontalOptions = LayoutOptions.Center,
                                                                                                    VerticalOptions = LayoutOptions.Center,
                                                                                                    DownsampleToViewSize = true,
                                                                                                    HeightRequest = 50,
                                                                                                    WidthRequest = 50,
                                                                                                };
                                                                                                g2.Children.Add(img);

                                                                                                switch (e)
                                                                                                {
                                                                                                    case "Most accessed course":
                                                                                                        l.Text = this.currentSummary.MostAccessed;

                                                                                                        // The icon comes from the product whose ProductId
                                                                                                        // matches the summary's id; if none matches, the
                                                                                                        // image has no source and only the name shows.
                                                                                                        var pp = this.DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == this.currentSummary.MostAccessedProductId);
                                                                                                        if (pp != null) img.Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(pp.IconUrl);
                                                                                                        break;
                                                                                                    case "Least accessed course":
                                                                                                        l.Text = this.currentSummary.LeastAccessed;

                                                                                                        var pp2 = this.DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == this.currentSummary.LeastAccessedProductId);
                                                                                                        if (pp2 != null) img.Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(pp2.IconUrl);
                                                                                                        break;
                                                                                                }

                                                                                                g2.Children.Add(l, 1, 0);
                                                                                                grid.Children.Add(g2, 0, 1);
                                                                                                break;
                                                                                        }

                                                                                        this.sl_Summary.Children.Add(r);
                                                                                    }
                                                                                });
                                                                                return false;
                                                                            }
                                                                        });
                                                                    }
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            });
        }

        /// <summary>
        /// Passing 0 means the logged-in user. Every load clears the first-query mark, so page 0
        /// is sent again for the reloaded table.
        /// </summary>
        internal void LoadDescLoggedInUserStats(int MultiUserId = 0)
        {
            this.CalledFirstQuery = false;
            i_CurrentMultiUserId = MultiUserId;
            
            if (i_CurrentMultiUserId == 0)
            {
                i_CurrentMultiUserId = this.DataManager.MultiUser.MultiUserId;                
            }
            // The constructor's timer calls this for the first load, so the table starts with the
            // logged-in user's descendants.
            LoadDescStats(i_CurrentMultiUserId);
        }

        

        /// <summary>
        /// Resets the table for a user and starts the load chain. Both body stacks are cleared, the
        /// spinner is shown and the no-stats message hidden. For a positive id the paging state and
        /// both row lists are reset and the hierarchy procedure is called, whose callback leads on
        /// to the stats query; for an id of 0 or less nothing is requested.
        /// </summary>
        internal void LoadDescStats(int MultiUserId, bool ClearSearch = true)
        {
            this.i_CurrentMultiUserId = MultiUserId;

            this.sl_DescendantStats.Children.Clear();
            this.sl_DescendantsNames.Children.Clear();
            // The header row is drawn only when the header stack is empty, so it survives reloads
            // for other users, together with any course columns already revealed.
            if (this.sl_HeaderStats.Children == null || this.sl_HeaderStats.Children.Count == 0)
            {
                DrawUserStack(null);
            }

            this.ai_Loading.IsVisible = true;
            this.ai_Loading.IsRunning = true;
            this.lbl_NoStatsMsg.IsVisible = false;

            // With ClearSearch true the first-load flag is reset, so the first page of this load
            // records whether it was a full page.
            if (ClearSearch)
            {
                b_FirstLoadForUser = true;
                b_ClearingSearch = true;
                b_ClearingSearch = false;
            }

            if (this.i_CurrentMultiUserId > 0)
            {
                // Paging restarts at page 0, with more data assumed until the first page shows
                // otherwise; both row lists are emptied so rows from a previous user are not
                // reused.
                this.i_CurrentPageIndex = 0;
                b_MoreDataToLoad = true;
                l_AllParentRawData.Clear();
                l_ParentRawData.Clear();

                // Call Seperate Querys to check for MultiUser Hierarchy access rights.
                this.b_QueryRunning = true;
                // The hierarchy list is fetched first because the stats callback resolves names
                // and site, position and division ids from it.
                this.DataManager.DataAccess.CallProcedure(this.DataManager.SessionId, "Get_MultiUsersHierarchyInfoLite",
                    new List<Param>
                    {
                    new Param("MultiId", this.DataManager.MultiUser.MultiId),
                    new Param("MultiUserId", this.i_CurrentMultiUserId)
                    },
                    (res) =>
                    {
                        try
                        {
                            l_Users = this.DataManager.DataAccess.GetList<MultiUser>(res, true);

                            // The lookups load in the order sites, divisions, positions, starting
                            // from the first one that is empty; each loader's callback calls the
                            // next, and the positions loader ends by starting the stats query.
                            // When all three are present the query starts here, unless page 0 was
                            // already requested.
                            if (l_Users.Count > 0)
                            {
                                if (this.DataManager.l_Sites?.Count == 0)
                                {
                                    CallSiteList();
                                }
                                else if (this.DataManager.l_Divisions?.Count == 0)
                                {
                                    CallDivisionList();
                                }
                                else if (this.DataManager.l_Positions?.Count == 0)
                                {
                                    CallPositionList();
                                }
                                else if (!this.CalledFirstQuery)
                                {
                                    CombinedStatsProductsQuery();
                                }
                            }
                        }
                        catch { }
                    });
            }
        }

        /// <summary>
        /// Loads the site list for the MultiId into DataManager, then continues with the division
        /// list.
        /// </summary>
        private void CallSiteList()
        {
            this.DataManager.DataAccess.CallProcedure(this.DataManager.SessionId,
                "GetSites",
                new List<Param> {
                    new Param("MultiId", this.DataManager.MultiUser.MultiId) },
                (result) =>
                {
                    try
                    {
                        this.DataManager.l_Sites = this.DataManager.DataAccess.GetList<Site_View>(result, true);
                        this.CallDivisionList();
                    }
                    catch { }
                });
        }

        /// <summary>
        /// Loads the division list for the MultiId into DataManager, then continues with the
        /// position list.
        /// </summary>
        private void CallDivisionList()
        {
            this.DataManager.DataAccess.CallProcedure(this.DataManager.SessionId,
                "GetDivisions",
                new List<Param> {
                    new Param("MultiId", this.DataManager.MultiUser.MultiId) },
                (result) =>
                {
                    try
                    {
                        this.DataManager.l_Divisions = this.DataManager.DataAccess.GetList<Division>(result, true);
                        this.CallPositionList();
                    }
                    catch { }
                });
        }

        /// <summary>
        /// Loads the active positions for the MultiId, then starts the first stats query unless
        /// page 0 was already requested.
        /// </summary>
        private void CallPositionList()
        {
            this.DataManager.DataAccess.CallProcedure(this.DataManager.SessionId,
                "GetPositionsUsedAtMulti",
                new List<Param> {
                    new Param("MultiId", this.DataManager.MultiUser.MultiId),
                    new Param("Active", true)},
                (result) =>
                {
                    try
                    {
                        this.DataManager.l_Positions = this.DataManager.DataAccess.GetList<Position>(result, true);

                        if (!this.CalledFirstQuery)
                        {
                            CombinedStatsProductsQuery();
                        }
                    }
                    catch { }
                });
        }

        /// <summary>
        /// Requests one page of descendant rows without a filter. RowFrom and RowTo are 1-based and
        /// inclusive: with a page size of 20, page 0 asks for rows 1 to 20 and page 2 for rows 41
        /// to 60. The result goes to MobileHierarchyStatsQueryCompleted.
        /// </summary>
        private void CombinedStatsProductsQuery()
        {
            // Records whether this is a page-0 request; the hierarchy and position callbacks check
            // it before starting one.
            this.CalledFirstQuery = this.i_CurrentPageIndex == 0;

            this.DataManager.DataAccess.CallMIRIVO(this.DataManager.SessionId,
                "combinedconsolegetdescendantsdataquerypaged",
                new List<Param> {
                    new Param("MultiUserId", this.i_CurrentMultiUserId),
                    new Param("RowFrom", (this.i_CurrentPageIndex * this.i_PageSize) + 1),
                    new Param("RowTo", (this.i_CurrentPageIndex * this.i_PageSize) + this.i_PageSize),
                },
                MobileHierarchyStatsQueryCompleted);
        }

        /// <summary>
        /// The same paged request with the search text passed as Filter. The scroll handler picks
        /// this method for later pages while the box has text.
        /// </summary>
        private void SearchCombinedStatsProductsQuery(string SearchTerm)
        {
            this.CalledFirstQuery = this.i_CurrentPageIndex == 0;

            this.DataManager.DataAccess.CallMIRIVO(this.DataManager.SessionId,
                "combinedconsolegetdescendantsdataquerypaged",
                new List<Param> {
                    new Param("MultiUserId", this.i_CurrentMultiUserId),
                    new Param("Filter", SearchTerm),
                    new Param("RowFrom", (this.i_CurrentPageIndex * this.i_PageSize) + 1),
                    new Param("RowTo", (this.i_CurrentPageIndex * this.i_PageSize) + this.i_PageSize),
                },
                MobileHierarchyStatsQueryCompleted);
        }

        // Parses original data into HPC Collections used for the grid,
        // Also seperates members from optional children users
        private void MobileHierarchyStatsQueryCompleted(IAsyncResult result)
        {
            try
            {
                // Parses the returned status rows; a null result is treated as an empty page,
                // which draws no rows and stops further paging.
                var productStatuses =
                    this.DataManager.DataAccess.GetList<MIRIVOCombinedDescendantsQuery>(result, true);

                if (productStatuses == null) productStatuses = new List<MIRIVOCombinedDescendantsQuery>();
                // Rows arrive one per user and course; grouping by MultiUserId gives one entry per
                // user on this page.
                var rawRows = productStatuses.GroupBy(g => g.MultiUserId).ToList();

                var hcdq = new List<KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>>();
                var matchingUsers = new List<KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>>();
                var nonMatchingUser = new List<KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>>();

                // While the search text stays the same through the loop, hcdq ends up holding
                // every user group of the page, whichever branch ran. Its count is the number of
                // users on the page, which the paging rule below compares with i_PageSize: 20
                // users with a page size of 20 allows another page, 19 does not.
                for (int i = 0; i < rawRows.Count; i++)
                {
                    // Seperate whats to be drawn..
                    if (!string.IsNullOrWhiteSpace(this.e_Search.Text))
                    {
                        matchingUsers.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(rawRows[i].Key, rawRows[i].ToList()));
                        hcdq = matchingUsers.ToList();
                    }
                    else
                    {
                        // ..or stay logged as an underling raw data sets
                        nonMatchingUser.Add(new KeyValuePair<int, List<MIRIVOCombinedDescendantsQuery>>(rawRows[i].Key, rawRows[i].ToList()));
                        hcdq = nonMatchingUser.ToList();
                    }
                }

                // Only the current page is kept here for drawing. l_AllParentRawData builds up
                // across pages until LoadDescStats, a search or its clearing clears it.
                this.l_ParentRawData.Clear();
                foreach (var hcdqUser in hcdq)
                {
                    // The user and their site, position and division are looked up in the cached
                    // lists by id; a missing match leaves the related text empty.
                    var mu = l_Users.FirstOrDefault(f => f.MultiUserId == hcdqUser.Value.First().MultiUserId);
                    var SitesAtMulti = this.DataManager.l_Sites.FirstOrDefault(f => f.SiteId == mu?.SiteId);
                    var PositionAtMulti = this.DataManager.l_Positions.FirstOrDefault(f => f.PositionId == mu?.PositionId);
                    var DivisionAtMulti = this.DataManager.l_Divisions.FirstOrDefault(f => f.DivisionId == mu?.DivisionId);

                    // Users whose first name is virtual, in any letter case, are left out of both
                    // lists and are not drawn.
                    if (mu?.Firstname.ToLower() == "virtual") continue; // Remove virtual users from list

                    // Each record holds its user's status rows, display name, surname for sorting
                    // and lookup texts, plus a failed-course count taken from rows whose
                    // CurrentStatus is -2.
                    ParentMIRIVOCombinedDescendants p = new ParentMIRIVOCombinedDescendants()
                    {
                        l_ProductStatuses =
                            productStatuses.Where(w => w.MultiUserId == hcdqUser.Value.First().MultiUserId).ToList(),
                        NameText = mu?.Firstname + " " + mu?.Surname,
                        Surname = mu?.Surname,
                        Position = PositionAtMulti?.Description,
                        Site = SitesAtMulti?.SiteName,
                        Division = DivisionAtMulti?.Description,
                        l_MultiProducts = this.DataManager.l_ProductsUsed,
                        MultiUserId = hcdqUser.Value.First().MultiUserId,
                        NoOfFailedCourses =
                            productStatuses.Count(c => c.MultiUserId == hcdqUser.Value.First().MultiUserId && c.CurrentStatus == "-2")
                    };
                    // The record goes into the accumulated list, used by the column loader, and
                    // into the per-page list, used by DrawDescStats.
                    this.l_AllParentRawData.Add(p);
                    this.l_ParentRawData.Add(p);
                }
                

                // 17/07/2018 - if there are no grids available with data to read, we must issue query again
                this.b_MoreDataToLoad = hcdq.Count >= this.i_PageSize;

                // 13/08/2018 - Do we have enough data to push the query to create another grid?
                if (this.b_FirstLoadForUser)
                {
                    this.b_FirstLoadForUser = false;
                    // Computed only for the first page after a user load, and it compares the raw
                    // status row count, not the user count, with the page size.
                    this.b_MoreThanOnePageOfData = productStatuses.Count == this.i_PageSize;
                }

                // Now draw the completed grid..
                DrawDescStats(false);

                // DrawDescStats has only queued its drawing on the main thread, so the rows may
                // not yet be on screen when these flags are set.
                this.b_QueryRunning = false;
                this.DescStatsDrawn = true;
            }
            catch (Exception x)
            {
                this.DataManager.GenericFaultHandling(x);
            }
        }

        /// <summary>
        /// Entry point into drawing grids, includes a call to get the logged in user, to be fixed at the top
        /// </summary>
        /// <param name="ScrollToTop"></param>
        private void DrawDescStats(bool ScrollToTop = false)
        {
            // 09/08/2018 - now will include initial mutiuser in first grid (not fixed). 
            if (this.i_CurrentPageIndex == 0)
            {
                // On page 0 the current user's own record, if the page contains it, is drawn first
                // so it heads the table; later pages exclude it.
                var MyStatsUser = l_ParentRawData.FirstOrDefault(f => f.MultiUserId == this.i_CurrentMultiUserId);
                if (MyStatsUser != null) DrawUserStack(MyStatsUser);
            }

            // All other records of this page follow in surname order. Each page is sorted on its
            // own, so the table is ordered within pages, not across them.
            foreach (var user in l_ParentRawData.Where(w => w.MultiUserId != this.i_CurrentMultiUserId).OrderBy(o => o.Surname))
            {
                DrawUserStack(user);
            }

            // Posted after the rows' drawing, so it runs once they have been added. Hiding the
            // spinner also lets the scroll handler request the next page, and the search box is
            // re-enabled.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.DescStatsDrawn = true;

                this.ai_Loading.IsVisible = false;
                this.ai_Loading.IsRunning = false;

                // 09/08/2018 - If there is less than 2 grids drawn, there are no learners to display 
                this.lbl_NoStatsMsg.IsVisible = this.sl_DescendantStats.Children.Count < 2;

                this.e_Search.IsEnabled = true;
            });
        }

        /// <summary>
        /// Passes the device width to the navigation buttons when they are the content grid's first
        /// child; otherwise it does nothing.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((global::Xamarin.Forms.Grid)this.Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((global::Xamarin.Forms.Grid)this.Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// Renames the my-stats button on the navigation buttons, defaulting to MY STATS, and does
        /// nothing when the page has no navigation buttons.
        /// </summary>
        internal void ChangeMyStatsLabel(string Name = "MY STATS")
        {
            if (((global::Xamarin.Forms.Grid)this.Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((global::Xamarin.Forms.Grid)this.Content).Children[0]).ChangeMyStatsLabel(Name);
            }
        }
    }
}
