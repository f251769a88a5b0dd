/*
 * Shows a user's assigned courses as a searchable, filterable list in a three-row grid and
 * launches the course the user taps. The constructor builds the layout and then starts a chain of
 * calls. The product catalogue is loaded if it is not cached. Assigned products come from the
 * multi-user or single-user endpoint, then grouped-course data is fetched. DrawCourses orders the
 * products and can remove pathway courses, and LoopThroughAndDrawCourses builds the rows on the
 * main thread, applying the selected filter tab and the search text. A tap on a course goes
 * through CheckConnectionBeforeLaunch, then CheckCompatibility and an optional popup, and
 * LaunchCourse then requests a launch URL and opens it. The DataManager lists and the flags
 * b_GettingValidProds and _isNavigating are shared by these steps: the first flag guards reloads
 * and the second guards launches.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    #region Black Box Legacy Courses Code

    /// <summary>
    /// The control is itself the page body. Row 0 holds the search box and the refresh button, row
    /// 1 holds the filter tabs, and row 2 holds the course list, the loading spinner and the "No
    /// Courses" label, stacked in that order.
    /// </summary>
    public class DrawLegacyCourses : Grid
    {
        #region Variables

        /// <summary>
        /// Supplies the options, the API client and the cached lists. This control reads and
        /// replaces l_ProductsUsed, l_ValidProducts and l_PathwayItems on it.
        /// </summary>
        private DataManager DataManager;

        /// <summary>
        /// Stays disabled until the first DrawCourses call enables it. Its text is read on every
        /// draw as a title filter.
        /// </summary>
        private Entry e_Search;

        /// <summary>
        /// Set to the title passed to LaunchCourse each time a launch starts.
        /// </summary>
        private string s_LaunchedCourseTitle = "";

        /// <summary>
        /// Holds the rows for the default "My ..." tab. It is the initial content of
        /// sv_CoursesScroller.
        /// </summary>
        private StackLayout sl_CourseList;

        /// <summary>
        /// Holds the rows for every tab other than the default one. A tab switch swaps it into the
        /// scroller in place of sl_CourseList.
        /// </summary>
        private StackLayout sl_OthersList;

        /// <summary>
        /// Overlays row 2 while data loads. Its IsRunning value also gates the filter tab taps.
        /// </summary>
        private ActivityIndicator ai_Loading;

        /// <summary>
        /// Made visible after a draw that added no rows to the current list.
        /// </summary>
        private Label lbl_NoCourses;

        /// <summary>
        /// Set when an assigned-product reload starts, so that a second call to
        /// GetValidCombinedProducts does nothing until this flag is cleared again.
        /// </summary>
        private bool b_GettingValidProds = false;

        /// <summary>
        /// The ordered products that DrawCourses passes on for drawing. CheckGroupedCoures assigns
        /// it first, and DrawCourses empties and refills it.
        /// </summary>
        private List<ValidProduct> products;

        /// <summary>
        /// Groups used for the unlocking layout. ReferenceId gives their order and Value gives the
        /// header text. The list starts empty, and the grouped ordering is only used when it has
        /// entries.
        /// </summary>
        private List<Generic_Configuration> l_UnlockingGroups = new List<Generic_Configuration>();

        private bool _intial = true;

        private StackLayout sl_FilterList;

        /// <summary>
        /// Set by a course tap and cleared on each exit of the launch chain. While it is true,
        /// further course taps return at once.
        /// </summary>
        private bool _isNavigating = false;

        /// <summary>
        /// When true, DrawCourses orders products by unlocking group, and the draw loop inserts
        /// group headers and hides the filter bar. It starts false.
        /// </summary>
        private bool ShowUnlockingCategories = false;

        /// <summary>
        /// Holds the ConfigIds constructor argument, which may be null.
        /// </summary>
        private List<int> l_OnlyShowGroupCourses;

        /// <summary>
        /// The name of the selected tab: the default filter, "Trending", or a category name. The
        /// draw loop compares it against those three cases.
        /// </summary>
        string currentFilter = "";

        /// <summary>
        /// Captured once in the constructor. Tab colouring, the CoursesTab switch and the draw
        /// filter all compare against it.
        /// </summary>
        string defaultFilter = "";

        TapGestureRecognizer tap_Refresh = new TapGestureRecognizer();

        /// <summary>
        /// Distinct categories of the active products, in the order they were first seen. Only
        /// those that also received a drawn row become tabs.
        /// </summary>
        private List<string> categoryFilters = new List<string>();

        /// <summary>
        /// Assigned from the multi-user response. The "Trending" tab checks ProductId and
        /// CourseType against it.
        /// </summary>
        private List<MIRIVOTrendingCourses> l_TrendingCourses = new List<MIRIVOTrendingCourses>();

        /// <summary>
        /// The last search text that SearchTimer saw. The debounce compares the entry against it on
        /// each tick.
        /// </summary>
        string s_SearchTerm = "";

        /// <summary>
        /// The time of the last text change SearchTimer noticed. The 0.4 s quiet period is measured
        /// from here.
        /// </summary>
        DateTime dt_SearchTime = DateTime.Now;

        /// <summary>
        /// True while the debounce timer is polling, so that typing does not start a second timer.
        /// </summary>
        private bool b_SearchTimerRunning = false;

        /// <summary>
        /// True when the default tab is selected. It picks which of the two StackLayouts is
        /// cleared, drawn and shown.
        /// </summary>
        bool CoursesTab = true;

        ScrollView sv_CoursesScroller;

        ScrollView sv_FilterScroller;

        /// <summary>
        /// l_CompatibleCourses receives the GroupedCourses links that CheckCompatibility searches
        /// before each launch.
        /// </summary>
        private List<GenericLink> l_GroupedCourses = new List<GenericLink>(),
                                  l_GroupedDependencies = new List<GenericLink>(),
                                  l_CompatibleCourses = new List<GenericLink>();

        /// <summary>
        /// Taken from the "Courses" entry in Options.PageTitles when one exists, otherwise the
        /// literal "Courses". The default tab name is derived from it.
        /// </summary>
        string Title = "";

        /// <summary>
        /// Always refers to this grid. The compatibility popup is added to it and removed from it
        /// as an overlay.
        /// </summary>
        Grid g_Body;

        Page parentPage;

        #endregion Variables

        #region Instantiate

        /// <summary>
        /// ConfigIds and parentPage are optional and are only stored. The constructor returns
        /// before any data has arrived, because the loads it starts are async void calls that are
        /// not awaited.
        /// </summary>
        public DrawLegacyCourses(DataManager dataManager, List<int> ConfigIds = null, Page parentPage = null)
        {
            this.parentPage = parentPage;

            this.DataManager = dataManager;

            l_OnlyShowGroupCourses = ConfigIds;

            // The lookup needs both a non-null PageTitles and the key "Courses". Without either,
            // the fallback "Courses" is used, which gives the default tab "My Courses".
            Title = this.DataManager.Options.PageTitles != null && this.DataManager.Options.PageTitles.Keys.Contains("Courses") ? this.DataManager.Options.PageTitles["Courses"] : "Courses";

            // If the title already starts with "My" it is used as it is; otherwise "My " is
            // prefixed. For example, "Courses" becomes "My Courses". This value is the default
            // filter tab.
            currentFilter = Title.StartsWith("My") || Title.StartsWith("My") ? Title : "My " + Title;
            // Every later check for "is the default tab selected" compares against this copy.
            // Changing currentFilter does not change it.
            defaultFilter = currentFilter;
            BackgroundColor = this.DataManager.Options.PageBackground;

            g_Body = this;

            g_Body.Padding = 0;
            g_Body.RowSpacing = 0;

            // The first two rows size to their content, and the third takes all remaining height
            // for the scrolling list.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Added with no position, so it sits in row 0, column 0, behind the search frame and
            // the refresh button.
            g_Body.Children.Add(new BoxView { BackgroundColor = Color.Transparent });

            // The entry starts disabled. Until DrawCourses runs, typing cannot start a search
            // redraw over an empty list.
            e_Search = new CustomEntry()
            {
                BackgroundColor = Color.White,
                TextColor = this.DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = this.DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search", this.DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                FontSize = 15,
                AutomationId = "crs_EntrySearch",
            };

            // Typing only starts the poll timer once. SearchTimer then debounces further changes.
            e_Search.TextChanged += (sender, e) =>
            {
                if (!b_SearchTimerRunning)
                {
                    b_SearchTimerRunning = true;

                    // Device.StartTimer calls SearchTimer on the main thread every 0.1 s for as
                    // long as it returns true. SearchTimer returns false after it redraws.
                    Device.StartTimer(TimeSpan.FromSeconds(0.1), SearchTimer);
                }
            };

            // The 50-unit right margin keeps the search frame clear of the 40-wide refresh button,
            // which shares row 0 and is aligned to the end.
            Frame SearchFrame = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0, 10, 0),
                Content = e_Search,
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 50, 0)
            };

            g_Body.Children.Add(SearchFrame);

            // Placed in row 0 with end alignment. The 15-unit top and bottom margins centre the
            // 40-high button in the row.
            var fr_Refresh = new Frame
            {
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 15, 10, 15),
                AutomationId = "crs_RefreshButton"
            };

            var g_IconsPanel = new Grid { Padding = 0, Margin = 0 };

            g_IconsPanel.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.coursesrefresh.svg"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                DownsampleHeight = 50,
                Margin = 5,
            });

            g_IconsPanel.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, HeightRequest = 30 });

            fr_Refresh.Content = g_IconsPanel;

            g_Body.Children.Add(fr_Refresh);

            // One recognizer instance, created with the field initialiser, handles every refresh
            // tap.
            fr_Refresh.GestureRecognizers.Add(tap_Refresh);

            // The loading indicator is shown before the reload starts. The filter tap handlers
            // ignore taps while it runs.
            tap_Refresh.Tapped += async (sender, e) =>
            {
                // The spinner is shown straight away, so filter taps are ignored from this moment.
                // If a reload is already running, the call below does nothing, and the spinner
                // stays until that load finishes.
                ai_Loading.IsVisible = true;

                ai_Loading.IsRunning = true;

                // This call is not awaited, so the request runs alongside the press animation.
                GetValidCombinedProducts();

                // Together with the delay and the scale back, the button shrinks over 250 ms,
                // holds for 200 ms and grows back over 250 ms, about 700 ms in total.
                await fr_Refresh.ScaleTo(0.8, 250);

                await Task.Delay(200);

                await fr_Refresh.ScaleTo(1, 250);
            };

            sl_FilterList = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };

            sv_FilterScroller = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(15, 5, 10, 15),
                Content = sl_FilterList,
            };

            // The horizontal tab scroller goes into row 1. It can later be hidden by the
            // unlocking-group layout.
            g_Body.Children.Add(sv_FilterScroller, 0, 1);

            // The starting tabs are the default "My ..." tab and "Trending". Category tabs are
            // added after the first draw finds rows for them.
            List<string> l_Filters = new List<string>() { currentFilter, "Trending" };

            DrawFilterBar(l_Filters);

            sl_CourseList = new StackLayout
            {
                Padding = 0,
                Spacing = 5,
            };

            sl_OthersList = new StackLayout
            {
                Padding = 0,
                Spacing = 5,
            };

            sv_CoursesScroller = new ScrollView
            {
                Padding = 0,
                Content = sl_CourseList,
            };

            // The list scroller is added to row 2 before the spinner and the label. Those two are
            // added later to the same cell, so they draw above it.
            g_Body.Children.Add(sv_CoursesScroller, 0, 2);
            
            // The spinner starts visible and running, so filter taps are ignored until the first
            // draw completes.
            ai_Loading = new ActivityIndicator()
            {
                Color = this.DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            g_Body.Children.Add(ai_Loading, 0, 2);

            lbl_NoCourses = new Label
            {
                Text = "No Courses",
                IsVisible = false,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 40, 0, 0)
            };

            // The label shares row 2 with the list and is start-aligned 40 units down, so it
            // appears near the top of the empty list area.
            g_Body.Children.Add(lbl_NoCourses, 0, 2);

            // With no cached product list, the products are fetched first, and that fetch triggers
            // the valid-product load. Otherwise, categories are built from the cache right away.
            if (this.DataManager.l_ProductsUsed.Count == 0)
            {
                // GetProductsUsed fetches the catalogue and then calls GetValidCombinedProducts
                // itself. Returning here avoids starting a second, parallel reload.
                GetProductsUsed();

                return;
            }
            else
            {
                // Distinct categories in first-seen order. The filter bar shows only those that
                // have a drawn course.
                categoryFilters = (from g in this.DataManager.l_ProductsUsed
                                   group g by g.Category into s
                                   select s.First().Category).ToList();
            }

            // The catalogue was already cached, so only the assigned products are reloaded.
            GetValidCombinedProducts();
        }

        /// <summary>
        /// Replaces DataManager.l_ProductsUsed with the active entries from the AllProducts
        /// response, rebuilds categoryFilters from it, and then starts the assigned-product load.
        /// An exception produces the API fault message. An invalid response stops the chain at this
        /// point.
        /// </summary>
        private async void GetProductsUsed()
        {
            try
            {
                // The API call returns a validity flag together with the deserialised list. Both
                // are checked before anything is stored.
                var (valid, results) = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/courses/AllProducts");
                if (valid)
                {
                    DataManager.l_ProductsUsed = results;
                    // Inactive products are dropped, so they never match a row and are never
                    // drawn.
                    DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();

                    categoryFilters = (from g in DataManager.l_ProductsUsed
                                       group g by g.Category into s
                                       select s.First().Category).ToList();

                    GetValidCombinedProducts();
                    return;
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Courses/AllProducts");
            }
        }

        /// <summary>
        /// Polls every 0.1 s. Any text change restarts the wait. Once the text has been unchanged
        /// for more than 0.4 s, the list is redrawn and the timer stops. Returning true keeps the
        /// timer alive.
        /// </summary>
        private bool SearchTimer()
        {
            // Worked example: the last key is pressed at 1.00 s. The tick at about 1.05 s sees the
            // change and resets dt_SearchTime. Ticks up to about 1.45 s see no change but less
            // than 0.4 s elapsed, and the next tick redraws.
            if (e_Search.Text != s_SearchTerm)
            {
                s_SearchTerm = e_Search.Text;

                dt_SearchTime = DateTime.Now;

                return true;
            }
            else if ((DateTime.Now - dt_SearchTime).TotalSeconds > 0.4)
            {
                // Each debounced search is logged with its full text before the redraw.
                DataManager.RecordActivity(AnalysisSource.LegacyCoursesSearch, "Courses - Search Text Changed - " + e_Search.Text);

                // The redraw targets whichever list the current tab uses, so a search on a
                // category tab filters sl_OthersList.
                DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);

                // Clearing the flag before returning false lets the next TextChanged start a fresh
                // timer.
                b_SearchTimerRunning = false;

                return false;
            }
            return true;
        }

        /// <summary>
        /// Does the same work as GetProductsUsed for a result delivered through IAsyncResult. It
        /// reads the list through DataAccess, keeps the active entries, rebuilds the categories and
        /// starts the reload. Errors go to GenericFaultHandling.
        /// </summary>
        private void GetProductsUsedCompleted(IAsyncResult result)
        {
            try
            {
                DataManager.l_ProductsUsed = DataManager.DataAccess.GetList<ProductsUsed>(result, true);
                DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();

                categoryFilters = (from g in DataManager.l_ProductsUsed
                                   group g by g.Category into s
                                   select s.First().Category).ToList();

                GetValidCombinedProducts();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Blank names are skipped, names that already have a label are skipped, and existing
        /// labels are never removed. Tabs therefore only accumulate across draws, in the order they
        /// were first added.
        /// </summary>
        private void DrawFilterBar(List<string> filtersList)
        {
            foreach (string ss in filtersList.Where(w => !string.IsNullOrWhiteSpace(w)))
            {
                // Filters are keyed by ClassId, so redraws do not add duplicates of an existing
                // label.
                if (sl_FilterList.Children.FirstOrDefault(f => f is FontLabel && f.ClassId == ss) == null)
                {
                    // The highlight colour is AltPrimary when it differs from Primary, otherwise
                    // Primary. The same choice is repeated when a tab is tapped. Only the default
                    // tab starts highlighted, and all others use Secondary.
                    FontLabel fl_Filter = new FontLabel
                    {
                        Text = ss,
                        TextColor = ss == defaultFilter ? DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.AltPrimary : DataManager.Options.Primary : DataManager.Options.Secondary,
                        FontFamily = DataManager.Options.TextFamilyBold,
                        FontSize = DataManager.Options.LargeTextSize,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        ClassId = ss,
                        AutomationId = "crs_FiltersButton"
                    };

                    sl_FilterList.Children.Add(fl_Filter);

                    fl_Filter.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = new Command(() =>
                        {
                            // Filter taps are ignored while loading, so the tab cannot switch
                            // during a redraw.
                            if (!ai_Loading.IsRunning)
                            {
                                // Every label in the tab strip is reset to Secondary, and then
                                // only the tapped one is highlighted.
                                foreach (FontLabel fl_Current in ((StackLayout)fl_Filter.Parent).Children.Where(w => w is FontLabel))
                                {
                                    fl_Current.TextColor = DataManager.Options.Secondary;
                                }

                                fl_Filter.TextColor = DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.AltPrimary : DataManager.Options.Primary;

                                // The ClassId holds the tab name, so the tapped name becomes the
                                // filter that LoopThroughAndDrawCourses tests.
                                currentFilter = fl_Filter.ClassId;

                                // Only the default filter uses sl_CourseList. Every other filter,
                                // including Trending and the categories, reuses sl_OthersList.
                                CoursesTab = currentFilter == defaultFilter;

                                if (CoursesTab)
                                {
                                    // The label is only hidden here when the default list already
                                    // has rows. Otherwise the redraw below decides whether it
                                    // shows.
                                    if (sl_CourseList.Children.Count > 0) lbl_NoCourses.IsVisible = false;

                                    sv_CoursesScroller.Content = sl_CourseList;
                                }
                                else
                                {
                                    sv_CoursesScroller.Content = sl_OthersList;
                                }

                                // Redrawing clears the chosen list and rebuilds it with the new
                                // filter and the current search text.
                                DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);
                            }
                        })
                    });

                    // The label was already added above. This adds the same view again, which
                    // Xamarin.Forms treats as a re-parent rather than a second copy.
                    sl_FilterList.Children.Add(fl_Filter);
                }
            }
        }

        /// <summary>
        /// Public entry for reloading assigned products. The multi-user endpoint is used when
        /// MultiUser is set, otherwise the single-user endpoint when SingleUser is set. If neither
        /// is set, the list is cleared and no request is made.
        /// </summary>
        public async void GetValidCombinedProducts()
        {
            // b_GettingValidProds blocks concurrent reloads. It is cleared in the completion
            // handlers, or by StopReload when the response is invalid or the request fails.
            if (!b_GettingValidProds)
            {
                b_GettingValidProds = true;

                // This clears the shared list, so both completion handlers rebuild it from
                // scratch.
                DataManager.l_ValidProducts.Clear();

                if (DataManager.MultiUser != null)
                {
                    try
                    {
                        var (valid, results) = await DataManager.api.CallApiAsync<MultiUserAssignedCourses>("/v1/courses/MultiUserAssignedCourses");
                        if (valid)
                        {
                            // The completion handler runs directly after the await. It fills
                            // DataManager.l_ValidProducts and then chains on to
                            // CheckGroupedCoures.
                            GetMultiUserValidProductsCombinedCompleted(results);
                        }
                        else StopReload();
                    }
                    catch (Exception ex)
                    {
                        DataManager.APIFaultMessage("Courses/MultiUserAssignedCourses");
                        StopReload();
                    }
                }
                else if (DataManager.SingleUser != null)
                {
                    try
                    {
                        var (valid, results) = await DataManager.api.CallApiAsync<List<SingleUsersValidUsers_View>>("/v1/courses/SingleUserAssignedCourses");
                        if (valid)
                        {
                            // The single-user handler removes duplicates and rounds percentages
                            // before it continues to CheckGroupedCoures.
                            GetSingleUserValidProductsCompleted(results);
                        }
                        else StopReload();
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Courses/SingleUserAssignedCourses");
                        StopReload();
                    }
                }
            }
        }

        /// <summary>
        /// Used on the invalid-response and exception paths of the reload. It allows a new reload
        /// and hides the spinner, and the spinner changes are marshalled to the main thread.
        /// </summary>
        private void StopReload()
        {
            b_GettingValidProds = false;

            Device.BeginInvokeOnMainThread(() =>
            {
                ai_Loading.IsRunning = false;

                ai_Loading.IsVisible = false;
            });
        }

        /// <summary>
        /// Copies only ProductId, CurrentStatus, CustomCourseId and PercentageComplete into new
        /// ValidProduct objects. Unlike the single-user path, it removes no duplicates.
        /// </summary>
        private void GetMultiUserValidProductsCombinedCompleted(MultiUserAssignedCourses mac_Return)
        {
            // The flag is cleared before parsing, so a malformed response still allows the next
            // refresh.
            b_GettingValidProds = false;

            try
            {
                // The trending list is only replaced here, so the single-user path keeps whatever
                // list was assigned before.
                l_TrendingCourses = mac_Return?.l_TrendingCourses;

                foreach (ValidProduct vp in mac_Return.l_Products)
                {
                    DataManager.l_ValidProducts.Add(new ValidProduct
                    {
                        ProductId = vp.ProductId,
                        CurrentStatus = vp.CurrentStatus,
                        CustomCourseId = vp.CustomCourseId,
                        PercentageComplete = vp.PercentageComplete,
                    });
                }
            }
            catch
            {
                // nothing
            }

            // Runs even when the parsing above threw, so the grouped-course request and the draw
            // go ahead with whatever products were added.
            CheckGroupedCoures();
        }

        /// <summary>
        /// Replaces l_TrendingCourses from a result delivered through IAsyncResult. Errors are
        /// passed to GenericFaultHandling.
        /// </summary>
        private void TrendingQueryCompleted(IAsyncResult result)
        {
            try
            {
                l_TrendingCourses = DataManager.DataAccess.GetList<MIRIVOTrendingCourses>(result, true);
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Fetches grouped-course data, stores its links for compatibility checks and its products
        /// list, and then triggers the draw. When the response is invalid or throws, no draw
        /// happens from this call.
        /// </summary>
        private async void CheckGroupedCoures()
        {
            try
            {
                var (valid, results) = await DataManager.api.CallApiAsync<GroupedCourses>("/v1/courses/GroupedCourses");
                if (valid)
                {
                    // These links are the only data CheckCompatibility searches. They stay in
                    // place until the next successful GroupedCourses response.
                    l_CompatibleCourses = results.l_Links;
                    products = results.l_Products;

                    // DrawCourses touches views, so it is queued on the main thread after the
                    // await.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);
                    });

                    return;
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Courses/GroupedCourses");
            }
        }

        /// <summary>
        /// Builds DataManager.l_ValidProducts from the single-user rows. CustomCourseId is always
        /// set to 0 here, so these products take the product launch endpoint.
        /// </summary>
        private void GetSingleUserValidProductsCompleted(List<SingleUsersValidUsers_View> l)
        {
            try
            {
                // Cleared at the start, so a failure while copying rows still allows the next
                // reload.
                b_GettingValidProds = false;

                // Duplicate detection scans the growing list for each row. For rows with
                // ProductIds 5, 5, 9, only the first 5 and the 9 are added.
                foreach (SingleUsersValidUsers_View vp in l)
                {
                    // Single-user results can repeat a ProductId. Only the first is kept.
                    // PercentageComplete is rounded to a whole number: 42.6 becomes 43.
                    if (DataManager.l_ValidProducts.Where(t => vp.ProductId == t.ProductId).Count() == 0)
                    {
                        // This allows us to filter out duplicate entries
                        DataManager.l_ValidProducts.Add(new ValidProduct
                        {
                            ProductId = vp.ProductId,
                            CustomCourseId = 0,
                            CurrentStatus = vp.CurrentStatus,
                            PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete, 0).ToString())
                        });
                    }
                }

                // Called only after every row has been added. If an exception interrupts the loop,
                // this call is skipped, and the fault goes to GenericFaultHandling.
                CheckGroupedCoures();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Enables search, clears and hides the target list, rebuilds the ordered products, and
        /// optionally removes pathway courses before drawing. The list stays at opacity 0 until
        /// LoopThroughAndDrawCourses fades it back in.
        /// </summary>
        private async void DrawCourses(string Filter, StackLayout sl_Current)
        {
            e_Search.IsEnabled = true;

            sl_Current.Children.Clear();

            // Hiding the list before it is refilled prevents partial rows from showing. The draw
            // loop fades it to 1 over 250 ms.
            sl_Current.Opacity = 0;

            // The products list is emptied and rebuilt from DataManager.l_ValidProducts on every
            // draw. The GroupedCourses list stored in CheckGroupedCoures is therefore discarded
            // here.
            products?.Clear();

            if (products == null || products.Count == 0)
            {
                // Only products with ParentCourseId 0 are ever added. Child courses never get a
                // row of their own in this list.
                products = new List<ValidProduct>();

                // Row order within each group is: in-progress courses by percentage, then not
                // started/complete/fail by status descending, then custom courses. Unlocking
                // groups come in ReferenceId order, followed by courses with no group.
                if (ShowUnlockingCategories && l_UnlockingGroups.Count > 0)
                {
                    // A product whose GroupUnlockingOrder matches no group's ReferenceId falls
                    // outside both these queries and the null-group queries below, so it is not
                    // drawn in grouped mode.
                    foreach (Generic_Configuration gc_Groups in l_UnlockingGroups.OrderBy(o => o.ReferenceId))
                    {
                        // Current
                        products.AddRange(DataManager.l_ValidProducts.Where(w => 
                        
                            w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId == 0 && 
                            
                            !new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))
                            
                            .OrderByDescending(o => o.PercentageComplete));

                        // Descending string order puts these three statuses as "Not Started", then
                        // "Fail", then "Complete", because N sorts after F, which sorts after C.
                        products.AddRange(DataManager.l_ValidProducts.Where(w => 

                            w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId == 0 && 

                            new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))
                            
                            .OrderByDescending(o => o.CurrentStatus));

                        // Custom courses of the group come last, sorted by status descending and
                        // then by percentage descending.
                        products.AddRange(DataManager.l_ValidProducts.Where(w => 
                        
                            w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId > 0)
                            
                            .OrderByDescending(o => o.CurrentStatus)

                            .ThenByDescending(t => t.PercentageComplete));
                    }

                    // Current
                    products.AddRange(DataManager.l_ValidProducts.Where(w => 
                        
                        w.ParentCourseId == 0 && w.GroupUnlockingOrder == null && w.CustomCourseId == 0 && 
                        
                        !new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))
                        
                        .OrderByDescending(o =>o.PercentageComplete));

                    products.AddRange(DataManager.l_ValidProducts.Where(w => 
                        
                        w.ParentCourseId == 0 && w.GroupUnlockingOrder == null && w.CustomCourseId == 0 && 
                        
                        new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))
                        
                        .OrderByDescending(o => o.CurrentStatus));

                    products.AddRange(DataManager.l_ValidProducts.Where(w => 
                        
                        w.ParentCourseId == 0 && w.GroupUnlockingOrder == null && w.CustomCourseId > 0)

                        .OrderByDescending(o => o.CurrentStatus)

                        .ThenByDescending(t => t.PercentageComplete));
                }
                else
                {
                    // Ungrouped layout: current courses come first. For example, 80% sorts before
                    // 20%.
                    products.AddRange(DataManager.l_ValidProducts.Where(w => 
                    
                        w.ParentCourseId == 0 && w.CustomCourseId == 0 && 
                    
                        !(new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))).OrderByDescending(o => o.PercentageComplete));

                    // With the same descending status order, the statuses come out as "Not
                    // Started", then "Fail", then "Complete".
                    products.AddRange(DataManager.l_ValidProducts.Where(w => 
                    
                        w.ParentCourseId == 0 && w.CustomCourseId == 0 && 
                    
                        (new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus))).OrderByDescending(o => o.CurrentStatus));

                    // Custom courses of any status come last. Two "Incomplete" custom courses at
                    // 40% and 90% sort with the 90% course first.
                    products.AddRange(DataManager.l_ValidProducts.Where(w => 

                        w.ParentCourseId == 0 && w.CustomCourseId > 0)

                        .OrderByDescending(o => o.CurrentStatus)
                        
                        .ThenByDescending(t => t.PercentageComplete));
                }

                // When pathway exclusion is on, elearning pathway items are removed from the list
                // before drawing.
                if (DataManager.Options.ExcludePathwayCourses)
                {
                    // The pathway items are fetched only while the cached list is empty. The query
                    // uses Options.PathwayId.
                    if (DataManager.l_PathwayItems.Count == 0)
                    {
                        try
                        {
                            var (valid, results) = await DataManager.api.CallApiAsync<List<PathwayItem>>($"/v1/pathway/Items?pathwayId={DataManager.Options.PathwayId}");
                            if (valid)
                            {
                                DataManager.l_PathwayItems = results;
                            }
                            // The pathway filter still runs if the request was invalid, but with
                            // an empty item list nothing is excluded.
                            GetPathwayCourses(products, Filter, sl_Current);
                        }
                        catch 
                        {
                            DataManager.APIFaultMessage("Pathway/Items");
                            // When the pathway request throws, every ordered product is drawn
                            // without exclusion.
                            LoopThroughAndDrawCourses(products, Filter, sl_Current);
                        }
                    }
                    else GetPathwayCourses(products, Filter, sl_Current);
                }
                else
                {
                    // With exclusion off, the ordered products are drawn as they are.
                    LoopThroughAndDrawCourses(products, Filter, sl_Current);
                }
            }
        }

        /// <summary>
        /// Removes every product that an elearning pathway item refers to. Products with
        /// CustomCourseId 0 are matched by ProductId, and the others by CustomCourseId.
        /// </summary>
        private void GetPathwayCourses(List<ValidProduct> l_products, string Filter, StackLayout sl_Current)
        {
            // The Action match ignores case, so "ELearning Module" counts. Action_Data is compared
            // as text in the loop below.
            List<PathwayItem> l = DataManager.l_PathwayItems.Where(w => w.Action.ToLower().Contains("elearning")).ToList();

            // To remove any occasional dupliacte, take the first entry for each Action_Data
            l = (from g in l
                 group g by g.Action_Data into s
                 select s.First()).ToList();

            // This copies the products field, not the parameter. Products whose id (or custom id,
            // when above zero) appears as an elearning pathway item's Action_Data are removed.
            var l_Available = products.ToList();

            foreach (var vp in l_products)
            {
                // Example: an item whose Action_Data is 15 removes the product with ProductId 15
                // and CustomCourseId 0. A custom course with CustomCourseId 15 is matched only by
                // the second test.
                if (l.Count(c => vp.CustomCourseId == 0 && c.Action_Data.ToString() == vp.ProductId.ToString()) > 0)
                {
                    l_Available.Remove(vp);
                }
                else if (l.Count(c => vp.CustomCourseId > 0 && c.Action_Data.ToString() == vp.CustomCourseId.ToString()) > 0)
                {
                    l_Available.Remove(vp);
                }
            }

            // The pruned copy is drawn, filtered by the same tab and list that DrawCourses
            // received.
            LoopThroughAndDrawCourses(l_Available, Filter, sl_Current);
        }

        /// <summary>
        /// Builds every row inside a single main-thread callback. A row is skipped when it has no
        /// catalogue match, fails the tab filter, or fails the search. The categories of drawn rows
        /// decide which category tabs appear.
        /// </summary>
        private void LoopThroughAndDrawCourses(List<ValidProduct> l_products, string Filter, StackLayout sl_Current)
        {
            // Starting at -1 guarantees that the first grouped product always gets a header row.
            int CategoryGroup = -1;

            // Collects the non-blank categories of rows that were actually drawn. Rows hidden by
            // the search do not contribute.
            List<string> assignedCategories = new List<string>();

            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (ValidProduct vp in l_products)
                {
                    if (ShowUnlockingCategories)
                    {
                        if (vp.GroupUnlockingOrder != null)
                        {
                            // A header row is inserted whenever GroupUnlockingOrder changes. This
                            // relies on products being sorted by group, and it also hides the
                            // filter bar.
                            if (CategoryGroup != vp.GroupUnlockingOrder)
                            {
                                // While group headers are shown, the tab labels are removed and
                                // the strip is hidden, so there are no tabs to switch.
                                sl_FilterList.Children.Clear();

                                sv_FilterScroller.IsVisible = false;

                                CategoryGroup = (int)vp.GroupUnlockingOrder;

                                // When no group matches, gc_Groups is null and the header label's
                                // text is null.
                                Generic_Configuration gc_Groups = l_UnlockingGroups.FirstOrDefault(f => f.ReferenceId == (int)vp.GroupUnlockingOrder);

                                Grid g_Fav = new Grid
                                {
                                    HeightRequest = 60,
                                    Padding = 0,
                                    ColumnSpacing = 5,
                                    RowSpacing = 0,
                                    BackgroundColor = DataManager.Options.DarkerGrey
                                };

                                g_Fav.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                                g_Fav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(59) });

                                g_Fav.Children.Add(new Label
                                {
                                    Text = gc_Groups?.Value,
                                    TextColor = Color.White,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Center,
                                    Margin = new Thickness(5, 0),
                                    FontFamily = DataManager.Options.TextFamily,
                                    FontSize = DataManager.Options.SecondaryTextSize
                                });

                                sl_Current.Children.Add(g_Fav);
                            }
                        }
                    }

                    // A product must match the catalogue on both ProductId and CustomCourseId.
                    // When there is no match, pu is null and the product gets no row on any tab.
                    ProductsUsed pu = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == vp.ProductId && f.CustomCourseId == vp.CustomCourseId);

                    // The default filter shows every matched product. "Trending" matches by
                    // ProductId for the "Course" type and by CustomCourseId for every other type.
                    // Any other filter must equal the product category exactly.
                    if (Filter != defaultFilter)
                    {
                        // "Trending" is recognised without regard to case, so it cannot be
                        // confused with a category of the same name in different case.
                        if (Filter.ToLower().Equals("trending"))
                        {
                            if (pu == null) continue;

                            // Example: a trending entry of type "Course" with ProductId 15 matches
                            // pu.ProductId 15. An entry of any other type with ProductId 12
                            // matches pu.CustomCourseId 12.
                            if (!l_TrendingCourses.Any(a => a.CourseType == "Course" && a.ProductId == pu?.ProductId)
                                && !l_TrendingCourses.Any(a => a.CourseType != "Course" && a.ProductId == pu?.CustomCourseId)) continue;
                        }
                        else
                        {
                            if (pu == null) continue;

                            // Category matching is exact and case-sensitive.
                            if (pu?.Category != Filter) continue; // do not add
                        }
                    }

                    if (pu != null)
                    {
                        // The search is a case-insensitive substring match on the title. Empty
                        // search text matches everything.
                        if (pu.Title.ToLower().Contains(e_Search.Text?.ToLower() ?? ""))
                        {
                            // Because DrawFilterBar only adds tabs, a category tab shown once
                            // stays even after a later search hides its rows.
                            if (!String.IsNullOrWhiteSpace(pu.Category) && !assignedCategories.Contains(pu.Category))
                            {
                                assignedCategories.Add(pu.Category);
                            }

                            // Each course row has three columns (60, remaining width, 60) and two
                            // rows (59 high for content, then 1 for an optional separator).
                            Grid g_Fav = new Grid
                            {
                                HeightRequest = 60,
                                Padding = 0,
                                ColumnSpacing = 5,
                                RowSpacing = 0,
                                BackgroundColor = Color.White,
                                AutomationId = "crs_CourseNameButton"
                            };

                            g_Fav.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                            g_Fav.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                            g_Fav.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

                            g_Fav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(59) });
                            g_Fav.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                            // Custom courses show ImageUrl and other courses show IconUrl, both
                            // resolved through HelperMethods.GetUrl, in column 0.
                            g_Fav.Children.Add(new CachedImageExtended { DownsampleToViewSize = true, Source = HelperMethods.GetUrl(pu.CustomCourseId > 0 ? pu.ImageUrl : pu.IconUrl), DownsampleWidth = 100, DownsampleHeight = 100 * 0.102 });

                            g_Fav.Children.Add(new Label
                            {
                                Text = pu.Title,
                                TextColor = DataManager.Options.DarkText,
                                HorizontalOptions = LayoutOptions.Start,
                                VerticalOptions = LayoutOptions.Center,
                                FontSize = DataManager.Options.PrimaryTextSize,
                                FontFamily = DataManager.Options.TextFamily
                            }, 1, 0);

                            // The ClassId combines the two ids. ProductId 15 with CustomCourseId 0
                            // gives "15-0".
                            Grid g_Btn = new Grid { Padding = 0, ColumnSpacing = 0, RowSpacing = 0, BackgroundColor = DataManager.Options.Primary, ClassId = vp.ProductId.ToString() + "-" + vp.CustomCourseId.ToString(), AutomationId = "crs_ImageButtonResumeCourse" };

                            g_Btn.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                            // Statuses that the switch does not list, such as "Not Started", keep
                            // this icon and the Primary background.
                            string s_PassedIcon = "resume0.svg";

                            // "Complete" and "Pass" share the passed icon, and "Fail" has its own.
                            // Both use the grey background that the image choice below tests.
                            switch (vp.CurrentStatus)
                            {
                                case "Complete":
                                case "Pass":

                                    s_PassedIcon = "PassedCourseIcon.png";

                                    g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");

                                    break;

                                case "Fail":

                                    s_PassedIcon = "FailedCourseIcon.png";

                                    g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");

                                    break;

                                case "Part Complete":
                                case "Incomplete":

                                    // Example: 50% shows resume50 and 71% shows resume75. A value
                                    // of 0 to 5 keeps resume25 from the assignment above.
                                    s_PassedIcon = "resume25.svg";

                                    // The resume icon thresholds are: at most 35 shows 25, 36–70
                                    // shows 50, and above 70 shows 75. Unknown statuses keep
                                    // resume0.
                                    if (vp.PercentageComplete > 5 && vp.PercentageComplete <= 35) s_PassedIcon = "resume25.svg";

                                    if (vp.PercentageComplete > 35 && vp.PercentageComplete <= 70) s_PassedIcon = "resume50.svg";

                                    if (vp.PercentageComplete > 70) s_PassedIcon = "resume75.svg";

                                    break;
                            }

                            // The grey background marks finished or failed courses. Those use PNG
                            // resources; all others use SVG.
                            if (g_Btn.BackgroundColor == Color.FromHex("#DFDFDF"))
                            {
                                // Grey rows load a PNG resource through CachedImageExtended.
                                g_Btn.Children.Add(new CachedImageExtended
                                {
                                    DownsampleWidth = 100,
                                    DownsampleHeight = 100 * 0.102,
                                    Margin = 15,
                                    Aspect = Aspect.Fill,
                                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + s_PassedIcon),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                });
                            }
                            else
                            {
                                // All other rows load an SVG resource through SvgCachedImage.
                                g_Btn.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage
                                {
                                    DownsampleWidth = 100,
                                    DownsampleHeight = 100 * 0.102,
                                    Margin = 15,
                                    Aspect = Aspect.Fill,
                                    Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + s_PassedIcon),
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                });
                            }

                            // Parent courses open CoursesGrouped. Enabled HTML5 products launch as
                            // non-SCORM, and products with a SCORM launch URL launch as SCORM. Any
                            // other product shows an alert. The first matching branch wins.
                            TapGestureRecognizer tgr_Course = new TapGestureRecognizer
                            {
                                Command = new Command((x) =>
                                {
                                    // A second tap is ignored until the launch chain clears the
                                    // flag.
                                    if (_isNavigating) return;

                                    _isNavigating = true;

                                    // The button and the row dim to half opacity and fade back
                                    // over 250 ms as tap feedback.
                                    g_Btn.Opacity = 0.5;

                                    g_Btn.FadeTo(1, 250);

                                    g_Fav.Opacity = 0.5;

                                    g_Fav.FadeTo(1, 250);

                                    // For parent courses the flag is reset as soon as the push
                                    // starts, not when the page closes.
                                    if (vp.ParentCourse)
                                    {
                                        // NEEDS TO BE LAUNCHED IN INDIVIDUAL PAGE

                                        Navigation.PushAsync(new CoursesGrouped(DataManager, vp));

                                        _isNavigating = false;
                                    }
                                    else if (pu.HTML5Live == 1 && pu.Enabled) // product not disabled
                                    {
                                        // NOT SCORM - HTML5

                                        CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title, false);
                                    }
                                    else if (!String.IsNullOrWhiteSpace(pu.ScormLaunchUrl))
                                    {
                                        // scorm
                                        CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title, true);
                                    }
                                    else
                                    {
                                        // The attempt is logged before the alert. The product's
                                        // DisabledTitle and DisabledReason are used when they are
                                        // not blank, and fixed text is used otherwise.
                                        DataManager.RecordActivity(AnalysisSource.LegacyCourses, "Courses - Attempted Launch ProductId:" + pu.ProductId.ToString());

                                        // Cleared before the alert is shown, because no launch
                                        // follows on this path.
                                        _isNavigating = false;

                                        Application.Current.MainPage.DisplayAlert(string.IsNullOrWhiteSpace(pu.DisabledTitle) ? "This course is not yet available on this platform." : pu.DisabledTitle, string.IsNullOrWhiteSpace(pu.DisabledReason) ? "You need to take this course on a Silverlight enabled computer." : pu.DisabledReason, "OK");
                                    }
                                })
                            };

                            // The same recognizer is attached to the status button and to the
                            // whole row, so a tap on either starts the same launch.
                            g_Btn.GestureRecognizers.Add(tgr_Course);

                            tgr_Course.NumberOfTapsRequired = 1;

                            // The status button fills column 2 of row 0.
                            g_Fav.Children.Add(g_Btn, 2, 0);

                            g_Fav.GestureRecognizers.Add(tgr_Course);

                            // Only one branding name adds a thin line in row 1 that spans all
                            // three columns.
                            if (DataManager.Options.BrandingName == "Loungers")
                            {
                                BoxView bv_Line = new BoxView { BackgroundColor = DataManager.Options.MenuButtonText };

                                g_Fav.Children.Add(bv_Line, 0, 1);

                                Grid.SetColumnSpan(bv_Line, 3);
                            }

                            sl_Current.Children.Add(g_Fav);
                        }
                    }
                }

                // This is queued behind the current callback. The category tabs are those
                // categories, in categoryFilters order, that received a drawn row.
                Device.BeginInvokeOnMainThread(() =>
                {
                    List<string> s_l_Cats = categoryFilters.Where(w => assignedCategories.Contains(w)).ToList();

                    DrawFilterBar(s_l_Cats);
                });

                // The list fades from the 0 opacity set in DrawCourses back to 1 over 250 ms.
                sl_Current.FadeTo(1, 250);

                // "No Courses" is shown when nothing was drawn. Group header rows count as drawn,
                // so headers alone hide this label.
                lbl_NoCourses.IsVisible = sl_Current.Children.Count == 0;

                // Stopping the spinner also allows filter tabs to be tapped again.
                ai_Loading.IsRunning = false;

                ai_Loading.IsVisible = false;
            });
        }

        /// <summary>
        /// Reads the connection status string through ISettingsManager. With no connection it only
        /// alerts. On cellular it may block or ask for confirmation. Any other status goes straight
        /// to CheckCompatibility.
        /// </summary>
        public void CheckConnectionBeforeLaunch(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // Each branch must clear _isNavigating on every path that does not launch. Otherwise,
            // course taps stay ignored.
            if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "no connection")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");

                    _isNavigating = false;
                });
            }
            else if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "cellular")
            {
                // Config key 1273 with value "1" turns the cellular warning into a hard block.
                // Without it, the user may continue after a confirmation.
                if (DataManager.MultiUser != null)
                {
                    // Only multi-user accounts can have the hard block. Single users on cellular
                    // always get the confirmation dialog.
                    if (DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 1273 && c.Value == "1") > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Application.Current.MainPage.DisplayAlert("Warning", "Courses can only be taken on a WiFi connection as they use a large amount of data", "OK");

                            _isNavigating = false;
                        });

                        return;
                    }
                }

                // "Continue" goes on to the compatibility check, and "Cancel" clears the flag so
                // that the next tap is handled.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await Application.Current.MainPage.DisplayAlert("Warning", "We recommend courses are taken on a WiFi connection as they may use a large amount of data", "Continue", "Cancel"))
                    {
                        CheckCompatibility(ProductId, CustomCourseId, Title, Scorm);
                    }
                    else _isNavigating = false;
                });
            }
            else
            {
                // Every status other than "no connection" or "cellular" skips the warnings.
                CheckCompatibility(ProductId, CustomCourseId, Title, Scorm);
            }
        }

        private void CheckCompatibility(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // Compatibility links match product ids under table id 42 and custom course ids under
            // table id 86.
            List<GenericLink> l_Compatible = l_CompatibleCourses.Where(l => (l.Object_Generic_Configuration_Table_Id == 42 && l.Object_Id == ProductId) || (l.Object_Generic_Configuration_Table_Id == 86 && l.Object_Id == CustomCourseId)).ToList();

            // When at least one link matches, the popup is built on the main thread and the launch
            // waits for the user. Otherwise the launch starts at once.
            if (l_Compatible != null && l_Compatible.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    BespokePopUp(ProductId, CustomCourseId, Title, Scorm, l_Compatible);
                });
            }
            else LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
        }

        /// <summary>
        /// Builds a black overlay with three rows. Row 0 holds a scrolling list of messages from
        /// the matching links, row 1 holds CONTINUE and row 2 holds CANCEL. A white rounded box
        /// spans all three rows behind them.
        /// </summary>
        private void BespokePopUp(int ProductId, int CustomCourseId, string s_Title, bool Scorm, List<GenericLink> gc_Compatible)
        {
            Grid g_PopUp = new Grid
            {
                BackgroundColor = Color.Black,
                Padding = 5,
                Margin = new Thickness(0),
            };

            g_PopUp.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_PopUp.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            g_PopUp.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            g_PopUp.Children.Add(new BoxView
            {
                BackgroundColor = Color.White,
                Margin = 2,
                CornerRadius = 15,
            }, 0, 1, 0, 3);

            // This scroll view must be the second child, because the loop below reaches its
            // StackLayout through Children[1].
            g_PopUp.Children.Add(new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = new StackLayout()
            });

            foreach (var gc_Current in gc_Compatible)
            {
                // Links whose description starts with "ios" are hidden on Android, and links
                // starting with "android" are hidden on iOS. Other descriptions show on both.
                if (gc_Current.Link_Description.ToLower().StartsWith("ios") && Device.RuntimePlatform == Device.Android
                    || gc_Current.Link_Description.ToLower().StartsWith("android") && Device.RuntimePlatform == Device.iOS) continue;

                // When the description has more than one part, the first part is dropped and only
                // the next one is used. "ios|Some text" shows "Some text", while a description
                // without a separator is used whole.
                var l_Transmissions = gc_Current.Link_Description.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (l_Transmissions.Count > 1) l_Transmissions.RemoveAt(0);

                // Only the first remaining part is shown. Any parts after it are ignored.
                if (l_Transmissions.Count > 0)
                {
                    // Text starting with "https" is treated as an image URL. Anything else is
                    // shown as a label.
                    if (l_Transmissions[0].StartsWith("https"))
                    {
                        ((StackLayout)((ScrollView)(g_PopUp.Children[1])).Content).Children.Add(new CachedImageExtended { Source = new Uri(l_Transmissions[0]), DownsampleWidth = Application.Current.MainPage.Width - 50, Aspect = Aspect.AspectFit, DownsampleToViewSize = true, Margin = new Thickness(0, 15), });
                    }
                    else
                    {
                        (((StackLayout)((ScrollView)(g_PopUp.Children[1])).Content)).Children .Add(new Label { Text = l_Transmissions[0].ConvertUnicode(), FontSize = DataManager.Options.SecondaryTextSize, TextColor = DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10, 30, 10, 0), FontFamily = DataManager.Options.TextFamily });
                    }
                }
            }

            var b_Continue = new Button()
            {
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                Text = "CONTINUE",
                CornerRadius = 5,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(25, 0),
                FontFamily = DataManager.Options.TextFamily,
                AutomationId = "crs_ContinueButton",
                FontSize = DataManager.Options.PrimaryTextSize
            };

            // CONTINUE goes in row 1, on top of the white background box.
            g_PopUp.Children.Add(b_Continue, 0, 1);

            b_Continue.Clicked += (sender, e) =>
            {
                // LaunchCourse starts the request before the overlay is removed; the popup goes
                // while the request runs.
                LaunchCourse(ProductId, CustomCourseId, s_Title, Scorm);
                g_Body.Children.Remove(g_PopUp);
                // Cleared right away, so another course can be tapped while the launch request is
                // still running.
                _isNavigating = false;
            };

            var b_Cancel = new Button()
            {
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                Text = "CANCEL",
                CornerRadius = 5,
                HeightRequest = 45,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(25, 0, 25, 5),
                FontFamily = DataManager.Options.TextFamily,
                AutomationId = "crs_CancelButton",
                FontSize = DataManager.Options.PrimaryTextSize
            };

            // CANCEL goes in row 2, with a 5-unit bottom margin inside the box.
            g_PopUp.Children.Add(b_Cancel, 0, 2);

            b_Cancel.Clicked += (sender, e) =>
            {
                // Cancelling only removes the overlay and clears the flag. No launch is made.
                g_Body.Children.Remove(g_PopUp);
                _isNavigating = false;
            };

            // The overlay spans every body row so it covers the search bar, filters and list. It
            // is removed by either button.
            g_Body.Children.Add(g_PopUp, 0, 1, 0, g_Body.RowDefinitions.Count);
        }

        /// <summary>
        /// Logs the launch, records the current course id, builds the argument string, and then
        /// requests a launch URL from the product or custom endpoint. A valid URL is opened through
        /// Launcher. Every path clears _isNavigating.
        /// </summary>
        public async void LaunchCourse(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // NOT SCORM - HTML5

            DataManager.RecordActivity(AnalysisSource.LegacyCourses, "Courses - Launch ProductId:" + ProductId.ToString());

            DataManager.CurrentCourseId = CustomCourseId;

            // The default argument list is "{course}-{single}-{multi}", with "0" for a missing
            // user. The custom course id wins when it is above zero. For example, custom course 12
            // for multi user 7 gives "12-0-7".
            string sArgList = ((CustomCourseId > 0) ? CustomCourseId.ToString() : ProductId.ToString()) + "-" + ((DataManager.SingleUser != null) ? DataManager.SingleUser.SingleId.ToString() : "0") + "-" + ((DataManager.MultiUser != null) ? DataManager.MultiUser.MultiUserId.ToString() : "0");

            if (!Scorm)
            {
                if (ProductId > 0)
                {
                    // This overwrites the CustomCourseId stored a few lines above, but only for
                    // non-SCORM launches with a product id.
                    DataManager.CurrentCourseId = ProductId;

                    sArgList = ProductId.ToString() + "~" + ((DataManager.SingleUser != null) ? DataManager.SingleUser.SingleId.ToString() : "0") + "~" + ((DataManager.MultiUser != null) ? DataManager.MultiUser.MultiUserId.ToString() : "0") + "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}" + "~true";
                }
                else
                {
                    // Same shape, but keyed by CustomCourseId, and CurrentCourseId keeps the
                    // custom id set earlier.
                    sArgList = CustomCourseId.ToString() + "~" + ((DataManager.SingleUser != null) ? DataManager.SingleUser.SingleId.ToString() : "0") + "~" + ((DataManager.MultiUser != null) ? DataManager.MultiUser.MultiUserId.ToString() : "0") + "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}"  + "~true";
                }
            }

            s_LaunchedCourseTitle = Title;
            try
            {
                // The custom endpoint replaces the product endpoint whenever CustomCourseId > 0.
                // Either way, the string ends in '?' so the query parameters below can be appended
                // directly.
                string s_Endpoint = $"/v1/courses/launch/product/{ProductId}?";

                if (CustomCourseId > 0)
                {
                     s_Endpoint = $"/v1/courses/launch/custom/{CustomCourseId}?";
                }

                // appendSSOToReturn is "true" only for non-SCORM launches.
                s_Endpoint += $"appendSSOToReturn={(Scorm == false ? "true" : "false")}";

                // The return URL uses the same scheme as the argument string: "cplapps" plus the
                // application id, then the lowercased bundle identifier.
                s_Endpoint += $"&returnUrl=cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}";

                // The launch-URL request is awaited, so the page stays responsive during the call.
                var (valid, url) = await DataManager.api.CallApiAsync<Courses.returnURL>(s_Endpoint);

                // The URL is opened only when the call is valid and returns a non-null result with
                // a non-blank Url.
                if (valid && url != null && !string.IsNullOrWhiteSpace(url.Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // TryOpenAsync is started on the main thread and is not awaited, so its
                        // result is not checked.
                        global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(url.Url));
                    });
                }
                // This is reached even when the URL is empty or invalid. In that case nothing
                // opens, and no message is shown.
                _isNavigating = false;
            }
            catch (Exception ex)
            {
                // The check looks only at the exception's own Message text.
                if (ex.Message.Contains("User has fake passed on this course"))
                {
                    // The fault message is shown with the title "Unable to Navigate" in place of
                    // the generic SSO fault.
                    DataManager.APIFaultMessage("You've already completed this course, so it is no longer accessible. If you need to retake it, please contact your manager.", "Unable to Navigate");
                    _isNavigating = false;
                    return;
                }

                // On this path _isNavigating is cleared, so later course taps are handled.
                _isNavigating = false;
                // Every other exception during the launch request shows the generic "Courses/SSO"
                // fault message.
                DataManager.APIFaultMessage("Courses/SSO");
            }
        }

        #endregion Instantiate
    }

    #endregion Black Box Testing Code
}
