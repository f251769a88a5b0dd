/*
 * Shows per-site completion statistics for the current multi-user as a searchable list that can be
 * re-sorted by tapping a colour key. LoadSiteStats either replays the rows cached in
 * DataManager.l_SiteStats or starts the remote dynamicmobilesitehierarchystatsquery for the first
 * page. The query callback hands the rows to SiteStatsReturned, which appends them to l_RawData
 * and calls DrawSiteStats. DrawSiteStats filters l_RawData by the search text, sorts it for the
 * current DrawMode and pushes the result to the ListView on the main thread. Later pages are
 * requested when the last list row appears, and b_QueryRunning blocks mode taps and focus-loss
 * redraws while a query is in flight.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class StatsSites : MenuContainerPage
    {
        /// <summary>
        /// Sort and highlight mode. LoadSiteStats sends every member except Default to the server
        /// as SortMode by lowercasing its name, so renaming a member changes the value the server
        /// receives.
        /// </summary>
        public enum DrawMode
        {
            Default,
            Passed,
            Failed,
            Incomplete,
            NotStarted,
        }
        DataManager DataManager;
        private Stats s_ParentPage;
        private ActivityIndicator ai_Loading;
        private int i_CurrentMultiUserId;
        private string s_CurrentSite;
        private Label lbl_NoStatsMsg;

        private Entry e_Search;
        private string s_SearchText;
        private ListView lv_List;
        private DrawMode dm_Current;
        /// <summary>
        /// All rows loaded so far for the current user, across every page. DrawSiteStats always
        /// filters and sorts this list, not the ListView contents, and only LoadSiteStats clears
        /// it.
        /// </summary>
        private List<MIRIVOMobileSiteHierarchyStatsQueryResult> l_RawData = new List<MIRIVOMobileSiteHierarchyStatsQueryResult>();
        /// <summary>
        /// Zero-based page number; page n covers rows n*5000+1 to n*5000+5000.
        /// </summary>
        private int i_CurrentPageIndex;
        private int i_PageSize = 5000;
        /// <summary>
        /// Set by a LoadSiteStats call that clears the search, so that the next returned batch
        /// decides b_MoreThanOnePageOfData.
        /// </summary>
        private bool b_FirstLoadForUser = true;
        /// <summary>
        /// True when the first batch for the user filled a whole page. In that case search redraws
        /// wait for the entry to lose focus instead of running on every keystroke.
        /// </summary>
        private bool b_MoreThanOnePageOfData;
        /// <summary>
        /// True while the last batch was exactly one page long, which is taken to mean the server
        /// may hold more rows.
        /// </summary>
        private bool b_MoreDataToLoad;
        /// <summary>
        /// Set while a query is in flight. Mode taps and focus-loss redraws are ignored until it is
        /// cleared.
        /// </summary>
        private bool b_QueryRunning;
        /// <summary>
        /// Suppresses the TextChanged redraw while LoadSiteStats empties the entry in code.
        /// </summary>
        private bool b_ClearingSearch;
        private StackLayout sl_ItemsList;
        private ScrollView sv_List;
        /// <summary>
        /// SortMode and InFilter are captured at the start of a load and reused for every later
        /// page, so all pages of one load are requested with the same parameters.
        /// </summary>
        string s_Mode = "";
        private string s_QueryFilter = "";
        private Grid g_ColourKey;
        private Color c_notStarted = Color.FromHex("F2F2F9");
        private Color c_passed = Color.FromHex("00A96C");
        private Color c_failed = Color.FromHex("D81C33");
        private Color c_inProgress = Color.FromHex("FF9200");
        /// <summary>
        /// Replaced in the constructor by an option colour and used as the NOT STARTED caption
        /// colour.
        /// </summary>
        private Color c_inProgressText = Color.DarkGray;

        public StatsSites(DataManager dataManager) : base(false)
        {

            DataManager = dataManager;
            c_inProgressText = DataManager.Options.AlternativeColorTextDarkBG;
            // Uses the configured title for the "Site Stats" key when PageTitles has one,
            // otherwise the literal text.
            this.Title = (DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Site Stats")) ? DataManager.Options.PageTitles["Site Stats"] : "Site Stats";
            this.BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;

            if (this.DataManager.Options.BackgroundImage != null)
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            Grid g_ListContainer = new Grid { RowSpacing = 5, ColumnSpacing = 0, Padding = 0, BackgroundColor = DataManager.Options.PageBackground };

            // Row 0 holds the colour key, row 1 is left empty, row 2 holds the search frame, and
            // the star row 3 is shared by the list, the empty message and the loading indicator.
            g_ListContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_ListContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_ListContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_ListContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            g_ColourKey = new Grid
            {
                Padding = new Thickness(10, 5, 10, 0),
                RowSpacing = 1,
                ColumnSpacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // The 3:3:4:4 star widths give each of the last two captions 4/14 of the width and
            // each of the first two 3/14.
            g_ColourKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            g_ColourKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            g_ColourKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            g_ColourKey.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            g_ColourKey.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // UpdateModeBarsOpacity matches on these ClassId values; the last one is "Not Started"
            // with a space, unlike the enum member name.
            g_ColourKey.Children.Add(new Label { Text = "PASSED", FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, TextColor = c_passed, ClassId = "Passed" }, 0, 0);
            g_ColourKey.Children.Add(new Label { Text = "FAILED", FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = c_failed, ClassId = "Failed" }, 1, 0);
            g_ColourKey.Children.Add(new Label { Text = "IN PROGRESS", FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = c_inProgress, ClassId = "Incomplete" }, 2, 0);
            g_ColourKey.Children.Add(new Label { Text = "NOT STARTED", FontSize = 12, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = c_inProgressText, ClassId = "Not Started" }, 3, 0);

            // Transparent BoxViews laid over each caption cell receive the taps. The first is
            // added without a position, which places it at column 0, row 0 over PASSED.
            BoxView passedMode = new BoxView { BackgroundColor = Color.Transparent };
            g_ColourKey.Children.Add(passedMode);
            BoxView failedMode = new BoxView { BackgroundColor = Color.Transparent };
            g_ColourKey.Children.Add(failedMode, 1, 0);
            BoxView incompleteMode = new BoxView { BackgroundColor = Color.Transparent };
            g_ColourKey.Children.Add(incompleteMode, 2, 0);
            BoxView notStartedMode = new BoxView { BackgroundColor = Color.Transparent };
            g_ColourKey.Children.Add(notStartedMode, 3, 0);

            // Each tap toggles: tapping the active mode returns to Default, and tapping any other
            // mode selects it. Both cases re-sort the loaded rows locally without a new query and
            // scroll to the top, and taps are ignored while a query runs.
            passedMode.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(x => { if (!b_QueryRunning) { if (dm_Current == DrawMode.Passed) { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Deselect Passed Sort"); DrawSiteStats(DrawMode.Default, true); } else { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Select Passed Sort"); DrawSiteStats(DrawMode.Passed, true); } UpdateModeBarsOpacity(); } }) });
            failedMode.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(x => { if (!b_QueryRunning) { if (dm_Current == DrawMode.Failed) { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Deselect Failed Sort"); DrawSiteStats(DrawMode.Default, true); } else { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Select Failed Sort"); DrawSiteStats(DrawMode.Failed, true); } UpdateModeBarsOpacity(); } }) });
            incompleteMode.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(x => { if (!b_QueryRunning) { if (dm_Current == DrawMode.Incomplete) { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Deselect Incomplete Sort"); DrawSiteStats(DrawMode.Default, true); } else { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Select Incomplete Sort"); DrawSiteStats(DrawMode.Incomplete, true); } UpdateModeBarsOpacity(); } }) });
            notStartedMode.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(x => { if (!b_QueryRunning) { if (dm_Current == DrawMode.NotStarted) { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Deselect Not Started Sort"); DrawSiteStats(DrawMode.Default, true); } else { DataManager.RecordActivity((int)TrackingActivities.StatsSites, "Site Stats - Select Not Started Sort"); DrawSiteStats(DrawMode.NotStarted, true); } UpdateModeBarsOpacity(); } }) });

            // Added without a position, so it lands in row 0.
            g_ListContainer.Children.Add(g_ColourKey);

            e_Search = new CustomEntry()
            {
                BackgroundColor = Color.White,
                TextColor = this.DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                IsEnabled = true,
                Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "bks_EntrySearch"
            };
            Frame f_SearchFrame = new Frame { BackgroundColor = Color.White, HasShadow = false, Padding = new Thickness(10, 0), Content = e_Search, HeightRequest = 50, Margin = new Thickness(0, 0, 0, 0) };
            g_ListContainer.Children.Add(f_SearchFrame, 0, 2);
            // With a single page all rows are local, so each keystroke refilters at once. With
            // more pages this handler does nothing and the Unfocused handler redraws instead.
            e_Search.TextChanged += (sender, e) =>
            {
                if (!b_ClearingSearch && !b_MoreThanOnePageOfData)
                {
                    DataManager.RecordActivity((int)TrackingActivities.StatsSitesSearch, "Site Stats - Search Text Changed - " + e_Search.Text);
                    DrawSiteStats(dm_Current, true);
                }
            };
            // Redraws on losing focus only for multi-page data and only when no query is running.
            // The redraw still filters just the rows already in l_RawData.
            e_Search.Unfocused += (sender, e) =>
            {
                if (b_MoreThanOnePageOfData && !b_QueryRunning)
                {
                    DataManager.RecordActivity((int)TrackingActivities.StatsSitesSearch, "Site Stats - Search Text Changed - " + e_Search.Text);
                    DrawSiteStats(dm_Current, true);
                }
            };

            // Android rows are 55 units high, other platforms 50.
            lv_List = new ListView { Margin = new Thickness(0, 5, 0, 0), RowHeight = Device.RuntimePlatform == Device.Android ? 55 : 50, BackgroundColor = DataManager.Options.PageBackground, SeparatorVisibility = SeparatorVisibility.None, AutomationId = "sts_sitestats_SitesListview" };
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewSiteStats));
            lv_List.ItemTapped += ItemClicked;
            // Loads more as the user scrolls. When the last shown row appears and the previous
            // batch was a full page, the next page is requested. Example: after page 0,
            // i_CurrentPageIndex becomes 1 and rows 5001 to 10000 are asked for.
            lv_List.ItemAppearing += (sender, e) =>
            {
                var p = e.Item as SiteStatsListViewItem;
                var l_Shown = lv_List.ItemsSource as List<SiteStatsListViewItem>;
                // Last() is taken from the filtered, sorted list currently shown, so the request
                // fires at the end of that view.
                if (l_Shown.Count > 0 && p == l_Shown.Last() && b_MoreDataToLoad)
                {
                    //we are at the end of the list so let's load some more
                    i_CurrentPageIndex++;
                    // Shows loading, blocks mode taps and search, and dims the list until
                    // DrawSiteStats restores these.
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    b_QueryRunning = true;
                    e_Search.IsEnabled = false;
                    lv_List.Opacity = 0.5;
                    // Uses the SortMode and filter captured by LoadSiteStats, not the current
                    // entry text or mode.
                    this.DataManager.DataAccess.CallMIRIVO(DataManager.SessionId, "dynamicmobilesitehierarchystatsquery", new List<Param>
                        {
                            new Param("MultiUserId", i_CurrentMultiUserId),
                            new Param("SortMode", s_Mode),
                            new Param("InFilter", s_QueryFilter),
                            new Param("RowFrom", (i_CurrentPageIndex * i_PageSize) + 1),
                            new Param("RowTo", (i_CurrentPageIndex * i_PageSize) + i_PageSize),
                        }, MobileSiteHierarchyStatsQueryCompleted);
                }
            };

            g_ListContainer.Children.Add(lv_List, 0, 3);

            // Shares row 3 with the list; DrawSiteStats shows exactly one of the two.
            lbl_NoStatsMsg = new Label
            {
                Text = "No Stats",
                IsVisible = false,
                FontSize = 16,
                TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            g_ListContainer.Children.Add(lbl_NoStatsMsg, 0, 3);

            // Starts visible and running, so the page shows loading until the first draw.
            ai_Loading = new ActivityIndicator { Color = DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_ListContainer.Children.Add(ai_Loading, 0, 3);

            this.Content = g_ListContainer;
            this.LoadSiteStats();
        }

        /// <summary>
        /// Restarts loading for the current multi-user. With ClearSearch the entry is emptied and
        /// the next batch decides the search-redraw behaviour anew; without it the existing search
        /// text is kept and sent as the filter. When MultiUserId is 0 or less nothing is requested,
        /// so the list stays hidden with the indicator running.
        /// </summary>
        internal void LoadSiteStats(bool ClearSearch = true)
        {
            i_CurrentMultiUserId = DataManager.MultiUser.MultiUserId;
            lv_List.ItemsSource = null;

            lv_List.IsVisible = false;
            ai_Loading.IsVisible = true;
            ai_Loading.IsRunning = true;
            lbl_NoStatsMsg.IsVisible = false;
            if (ClearSearch)
            {
                b_FirstLoadForUser = true;
                // The flag brackets the assignment, because setting Text raises TextChanged
                // synchronously and would otherwise trigger a redraw.
                b_ClearingSearch = true;
                e_Search.Text = "";
                b_ClearingSearch = false;
            }

            if (DataManager.MultiUser.MultiUserId > 0)
            {
                i_CurrentPageIndex = 0;
                b_MoreDataToLoad = true;
                l_RawData.Clear();
                // Example: NotStarted becomes "notstarted", and Default becomes an empty string.
                s_Mode = dm_Current == DrawMode.Default ? "" : dm_Current.ToString().ToLower();
                s_QueryFilter = e_Search.Text != null ? e_Search.Text.ToLower() : "";
                b_QueryRunning = true;
                e_Search.IsEnabled = false;

                // A non-empty cache in DataManager is replayed as if it were one returned batch,
                // and the remote query is skipped.
                if (DataManager.l_SiteStats.Count > 0)
                {
                    SiteStatsReturned(DataManager.l_SiteStats, true);
                }
                else
                {
                    this.DataManager.DataAccess.CallMIRIVO(DataManager.SessionId, "dynamicmobilesitehierarchystatsquery", new List<Param>
                    {
                        new Param("MultiUserId", i_CurrentMultiUserId),
                        new Param("SortMode", dm_Current == DrawMode.Default ? "" : dm_Current.ToString().ToLower()),
                        new Param("InFilter", e_Search.Text != null ? e_Search.Text.ToLower() : ""),
                        new Param("RowFrom", (i_CurrentPageIndex * i_PageSize) + 1),
                        new Param("RowTo", (i_CurrentPageIndex * i_PageSize) + i_PageSize),
                    }, MobileSiteHierarchyStatsQueryCompleted);
                }
            }
        }

        /// <summary>
        /// Async callback of CallMIRIVO. A null list becomes an empty one, which SiteStatsReturned
        /// treats as a short final page. On an exception, the exception is passed to
        /// GenericFaultHandling and the rows already loaded are redrawn, which also hides the
        /// indicator and re-enables search.
        /// </summary>
        private void MobileSiteHierarchyStatsQueryCompleted(IAsyncResult result)
        {
            try
            {
                List<MIRIVOMobileSiteHierarchyStatsQueryResult> Data = DataManager.DataAccess.GetList<MIRIVOMobileSiteHierarchyStatsQueryResult>(result, true);
                if (Data == null)
                    Data = new List<MIRIVOMobileSiteHierarchyStatsQueryResult>();

                SiteStatsReturned(Data, false);

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
                DrawSiteStats(dm_Current, false);
                // Cleared after the redraw has been queued, in the same order as in
                // SiteStatsReturned.
                b_QueryRunning = false;
            }
        }

        /// <summary>
        /// Appends one batch to l_RawData, updates the paging flags and redraws.
        /// </summary>
        private void SiteStatsReturned(List<MIRIVOMobileSiteHierarchyStatsQueryResult> Data, bool LoadingFromMenu)
        {
            l_RawData.AddRange(Data);

            // A batch of exactly 5000 means more rows may follow, while 4999 or 0 ends paging. A
            // replayed cache counts as one batch, so with 12000 cached rows paging stops.
            b_MoreDataToLoad = Data.Count == i_PageSize;
            if (!b_MoreDataToLoad && !LoadingFromMenu)
            {
                // Once the final short page arrives from the remote query, all loaded rows are written to the shared cache.
                // Data replayed from the cache (LoadingFromMenu) is not written back over itself.
                DataManager.l_SiteStats = new List<MIRIVOMobileSiteHierarchyStatsQueryResult>(l_RawData);
            }
            // Only the first batch after a clearing load sets b_MoreThanOnePageOfData. Later
            // pages, and reloads that keep the search text, leave the way search redraws are
            // triggered unchanged.
            if (b_FirstLoadForUser)
            {
                b_FirstLoadForUser = false;
                b_MoreThanOnePageOfData = Data.Count == i_PageSize;
            }

            // Redraws in the current mode without asking to scroll to the top.
            DrawSiteStats(dm_Current, false);
            b_QueryRunning = false;
        }

        /// <summary>
        /// Maps one result row to a list item. Mode is copied so that the ListViewSiteStats
        /// template receives the current mode.
        /// </summary>
        private SiteStatsListViewItem GetSiteStatsListViewItem(MIRIVOMobileSiteHierarchyStatsQueryResult RawData, DrawMode CurrentMode)
        {
            return new SiteStatsListViewItem
            {
                TextColour = this.DataManager.Options.DarkText,
                BackgroundColour = Color.White,
                Sitename = RawData.Sitename,
                TotalCourses = RawData.TotalCourses,
                CompletePercentage = RawData.CompletePercentage,
                FailPercentage = RawData.FailPercentage,
                PartCompletePercentage = RawData.PartCompletePercentage,
                NotStartedPercentage = RawData.NotStartedPercentage,
                Mode = CurrentMode,
                DividerColour = DataManager.Options.PageBackground,
            };
        }

        /// <summary>
        /// Emphasises the caption for the current mode at size 13 bold and resets the others to 12
        /// regular; Default resets all four. Only Label children are touched, so the tap BoxViews
        /// are skipped.
        /// </summary>
        private void UpdateModeBarsOpacity()
        {
            switch (dm_Current)
            {
                case DrawMode.Default:
                    foreach (var label in g_ColourKey.Children.Where(w => w is Label))
                    {
                        (label as Label).FontSize = 12;
                        (label as Label).FontAttributes = FontAttributes.None;
                    };
                    break;
                case DrawMode.Passed:
                    foreach (var label in g_ColourKey.Children.Where(w => w is Label))
                    {
                        if ((label as Label).ClassId == "Passed")
                        {
                            (label as Label).FontSize = 13;
                            (label as Label).FontAttributes = FontAttributes.Bold;
                        }
                        else
                        {
                            (label as Label).FontSize = 12;
                            (label as Label).FontAttributes = FontAttributes.None;
                        }
                    };
                    break;
                case DrawMode.Failed:
                    foreach (var label in g_ColourKey.Children.Where(w => w is Label))
                    {
                        if ((label as Label).ClassId == "Failed")
                        {
                            (label as Label).FontSize = 13;
                            (label as Label).FontAttributes = FontAttributes.Bold;
                        }
                        else {
                            (label as Label).FontSize = 12;
                            (label as Label).FontAttributes = FontAttributes.None;
                        }
                    };
                    break;
                case DrawMode.Incomplete:
                    foreach (var label in g_ColourKey.Children.Where(w => w is Label))
                    {
                        if ((label as Label).ClassId == "Incomplete")
                        {
                            (label as Label).FontSize = 13;
                            (label as Label).FontAttributes = FontAttributes.Bold;
                        }
                        else {
                            (label as Label).FontSize = 12;
                            (label as Label).FontAttributes = FontAttributes.None;
                        }
                    };
                    break;
                case DrawMode.NotStarted:
                    foreach (var label in g_ColourKey.Children.Where(w => w is Label))
                    {
                        if ((label as Label).ClassId == "Not Started")
                        {
                            (label as Label).FontSize = 13;
                            (label as Label).FontAttributes = FontAttributes.Bold;
                        }
                        else
                        {
                            (label as Label).FontSize = 12;
                            (label as Label).FontAttributes = FontAttributes.None;
                        }
                    };
                    break;
            }
        }
        /// <summary>
        /// Rebuilds the shown list from l_RawData, keeping rows whose lowercased site name contains
        /// the lowercased search text and then sorting them for Mode. It also stores Mode as
        /// dm_Current, so every call changes the current mode.
        /// </summary>
        private void DrawSiteStats(DrawMode Mode, bool ScrollToTop = false)
        {
            List<SiteStatsListViewItem> l_ItemsToDraw = new List<SiteStatsListViewItem>();
            // A null entry text is treated as no filter.
            s_SearchText = e_Search.Text != null ? e_Search.Text.ToLower() : "";
            dm_Current = Mode;
            UpdateModeBarsOpacity();

            // Each mode other than Default sorts by its own percentage descending, breaks ties on
            // two other percentages descending, and finally sorts by name ascending. Example in
            // Passed: two sites at 80% complete with fail 20 and fail 10 appear in that order.
            switch (Mode)
            {
                case DrawMode.Default:
                    foreach (MIRIVOMobileSiteHierarchyStatsQueryResult p in l_RawData.Where(w => w.Sitename.ToLower().Contains(s_SearchText)).OrderBy(o => o.Sitename))
                        l_ItemsToDraw.Add(GetSiteStatsListViewItem(p, Mode));
                    break;
                case DrawMode.Passed:
                    foreach (MIRIVOMobileSiteHierarchyStatsQueryResult p in l_RawData.Where(w => w.Sitename.ToLower().Contains(s_SearchText)).OrderByDescending(o => o.CompletePercentage).ThenByDescending(t => t.FailPercentage).ThenByDescending(t => t.PartCompletePercentage).ThenBy(t => t.Sitename))
                        l_ItemsToDraw.Add(GetSiteStatsListViewItem(p, Mode));
                    break;
                case DrawMode.Failed:
                    foreach (MIRIVOMobileSiteHierarchyStatsQueryResult p in l_RawData.Where(w => w.Sitename.ToLower().Contains(s_SearchText)).OrderByDescending(o => o.FailPercentage).ThenByDescending(t => t.PartCompletePercentage).ThenByDescending(t => t.CompletePercentage).ThenBy(t => t.Sitename))
                        l_ItemsToDraw.Add(GetSiteStatsListViewItem(p, Mode));
                    break;
                case DrawMode.Incomplete:
                    foreach (MIRIVOMobileSiteHierarchyStatsQueryResult p in l_RawData.Where(w => w.Sitename.ToLower().Contains(s_SearchText)).OrderByDescending(o => o.PartCompletePercentage).ThenByDescending(t => t.CompletePercentage).ThenByDescending(t => t.FailPercentage).ThenBy(t => t.Sitename))
                        l_ItemsToDraw.Add(GetSiteStatsListViewItem(p, Mode));
                    break;
                case DrawMode.NotStarted:
                    foreach (MIRIVOMobileSiteHierarchyStatsQueryResult p in l_RawData.Where(w => w.Sitename.ToLower().Contains(s_SearchText)).OrderByDescending(o => o.NotStartedPercentage).ThenByDescending(t => t.CompletePercentage).ThenByDescending(t => t.FailPercentage).ThenBy(t => t.Sitename))
                        l_ItemsToDraw.Add(GetSiteStatsListViewItem(p, Mode));
                    break;
            }


            // The list and indicator are updated on the main thread because this method also runs
            // from the query callback. The filtering and sorting above stay on the calling thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                lv_List.Opacity = 1;
                lv_List.IsVisible = l_ItemsToDraw.Count != 0;
                // Scrolls only when asked to and when there is a row to scroll to.
                if (l_ItemsToDraw.Count > 0 & ScrollToTop)
                    lv_List.ScrollTo(l_ItemsToDraw[0], ScrollToPosition.Start, true);
                lv_List.ItemsSource = l_ItemsToDraw;
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;
                e_Search.IsEnabled = true;
                // The empty message appears exactly when no row survives the filter, including
                // when nothing has been loaded.
                lbl_NoStatsMsg.IsVisible = l_ItemsToDraw.Count == 0;
            });
        }

        /// <summary>
        /// Clears the selection so the tapped row is not left highlighted; a tap has no other
        /// effect here.
        /// </summary>
        void ItemClicked(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

    }
}
