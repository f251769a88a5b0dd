/*
 * Loads a learner's assigned courses into a filterable list and launches a tapped course by asking
 * the server for a launch URL. Data moves through a chain of asynchronous calls. The constructor
 * or GetProductsUsed fills the catalogue, GetValidCombinedProducts asks for assigned courses, a
 * completion handler merges them into DataManager.l_ValidProducts, and CheckGroupedCoures adds
 * grouped products and compatibility links before DrawCourses orders the list and
 * LoopThroughAndDrawCourses builds the rows. A tap goes through CheckConnectionBeforeLaunch, then
 * CheckCompatibility, then BespokePopUp when notes exist, and ends in LaunchCourse. The flags
 * b_GettingValidProds and _isNavigating are shared across these steps and keep reloads and
 * launches from overlapping.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Lists the learner's assigned courses with search, a filter bar (the default "My ..." tab,
    /// "Trending" and each category) and optional unlock-group headers, then launches a course
    /// through a single-sign-on URL after connection and compatibility checks.
    /// </summary>
    public class Courses : MenuContainerPage
    {
        /// <summary>
        /// Shared app state read and rewritten here: options, API client, the cached catalogue
        /// l_ProductsUsed, the valid-product list and cached pathway items.
        /// </summary>
        private DataManager DataManager;
        private Entry e_Search;
        private StackLayout sl_CourseList, sl_OthersList;
        private ActivityIndicator ai_Loading;
        private Label lbl_NoCourses;
        /// <summary>
        /// Set while an assigned-course request is running, so GetValidCombinedProducts ignores
        /// overlapping calls from refresh taps and OnAppearing.
        /// </summary>
        private bool b_GettingValidProds;
        /// <summary>
        /// Ordered list that DrawCourses rebuilds on each draw; CheckGroupedCoures also assigns the
        /// server's grouped products to it before DrawCourses clears it.
        /// </summary>
        private List<ValidProduct> products;
        private StackLayout sl_FilterList;
        /// <summary>
        /// True from a course tap until the launch flow ends or is abandoned; while set, further
        /// course taps return at once.
        /// </summary>
        private bool _isNavigating;
        /// <summary>
        /// True only when the multi-user reply held at least one unlock group; switches ordering to
        /// per-group and draws a header for each group.
        /// </summary>
        bool ShowUnlockingCategories;
        List<int> l_OnlyShowGroupCourses;
        List<Generic_Configuration> l_UnlockingGroups = new List<Generic_Configuration>();
        /// <summary>
        /// Keeps the search debounce to a single running timer.
        /// </summary>
        private bool b_SearchTimerRunning;
        /// <summary>
        /// Lets the first OnAppearing skip a reload, because the constructor has already started
        /// one.
        /// </summary>
        private bool _intial = true;
        private ScrollView sv_CoursesScroller, sv_FilterScroller;
        /// <summary>
        /// Name of the selected tab: defaultFilter on the default tab, otherwise "Trending" or a
        /// category name taken from ProductsUsed.Category.
        /// </summary>
        private string currentFilter = "";
        /// <summary>
        /// Fixed once set in the constructor; comparing against it decides both which list is drawn
        /// into and whether any filtering applies.
        /// </summary>
        private string defaultFilter = "";
        private Grid g_Body;
        private TapGestureRecognizer tap_Refresh = new TapGestureRecognizer();
        private List<string> categoryFilters = new List<string>();
        /// <summary>
        /// Optional deep-link target. LoopThroughAndDrawCourses launches it once it appears among
        /// the drawn products and then sets it to null; 0 counts as no target.
        /// </summary>
        int? ProductId, CustomCourseId;
        string s_LaunchedCourseTitle = "";
        /// <summary>
        /// Trending entries from the multi-user reply; the "Trending" tab keeps only courses that
        /// match one of them.
        /// </summary>
        List<MIRIVOTrendingCourses> l_TrendingCourses = new List<MIRIVOTrendingCourses>();
        /// <summary>
        /// Last text seen by SearchTimer; together with dt_SearchTime it detects when typing has
        /// paused.
        /// </summary>
        private string s_SearchTerm = "";
        private DateTime dt_SearchTime = DateTime.Now;
        /// <summary>
        /// True on the default tab; selects sl_CourseList, otherwise sl_OthersList, as the list
        /// each redraw goes into.
        /// </summary>
        private bool CoursesTab = true;

        /// <summary>
        /// Product_Id and CustomCourse_Id act as a deep link that is launched after the first draw;
        /// ConfigIds is only stored.
        /// </summary>
        public Courses(DataManager dataManager, List<int> ConfigIds = null, int? Product_Id = null, int? CustomCourse_Id = null) : base(false)
        {
            DataManager = dataManager;
            l_OnlyShowGroupCourses = ConfigIds;
            // The title comes from the "Courses" entry of PageTitles when that dictionary exists
            // and has the key; otherwise it is "Courses", which makes the default tab "My
            // Courses".
            Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Courses") ? DataManager.Options.PageTitles["Courses"] : "Courses";
            ProductId = Product_Id;
            CustomCourseId = CustomCourse_Id;
            // Both tests check "My", so the filter is the title itself when it starts with "My",
            // and otherwise "My " plus the title.
            currentFilter = Title.StartsWith("My") || Title.StartsWith("My") ? Title : "My " + Title;
            defaultFilter = currentFilter;
            BackgroundColor = DataManager.Options.PageBackground;

            // Back button and bar visibility follow the branding options rather than the
            // navigation stack.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            g_Body = new Grid()
            {
                Padding = 0,
                RowSpacing = 0
            };

            // Row 0 holds the search bar and refresh button, row 1 the filter bar, and row 2 the
            // course list, the spinner and the empty label, all in the same cell.
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Search bar

            g_Body.Children.Add(new BoxView()
            {
                BackgroundColor = Color.Transparent
            });

            // Starts disabled; DrawCourses enables it once a list is drawn, so no search can run
            // before data exists.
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
                FontSize = 15,
                AutomationId = "crs_EntrySearch"
            };

            // Each keystroke only makes sure the poll timer is running; the redraw itself happens
            // in SearchTimer after typing pauses.
            e_Search.TextChanged += (sender, e) =>
            {
                // Only one poll timer runs at a time; SearchTimer resets the flag when it stops.
                if (!b_SearchTimerRunning)
                {
                    b_SearchTimerRunning = true;
                    Device.StartTimer(TimeSpan.FromSeconds(.1), SearchTimer);
                }
            };

            // The right margin of 50 leaves room in the same cell for the 40-wide refresh button,
            // which is aligned to the end.
            Frame fr_SearchBar = new Frame()
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0),
                Content = e_Search,
                HasShadow = false,
                HeightRequest = 60,
                Margin = new Thickness(0, 0, 50, 0)
            };
            this.g_Body.Children.Add(fr_SearchBar);

            Frame fr_Refresh = new Frame()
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

            Grid g_InnerRefreshCircle = new Grid()
            {
                Padding = 0,
                Margin = 0
            };

            g_InnerRefreshCircle.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage
            {
                Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.coursesrefresh.svg", null),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                DownsampleHeight = 50,
                Margin = 5
            });

            // Added after the icon, so it sits on top of it in the same grid cell.
            g_InnerRefreshCircle.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30
            });

            fr_Refresh.Content = g_InnerRefreshCircle;
            g_Body.Children.Add(fr_Refresh);

            fr_Refresh.GestureRecognizers.Add(tap_Refresh);
            // Shows the spinner and starts a reload without awaiting it, then plays the press
            // animation. If a load is already running, the reload call returns at once and that
            // load hides the spinner when it finishes.
            tap_Refresh.Tapped += async (sender, e) =>
            {
                ai_Loading.IsVisible = true;
                ai_Loading.IsRunning = true;
                GetValidCombinedProducts();

                await fr_Refresh.ScaleTo(.8, 250);
                await Task.Delay(200);
                await fr_Refresh.ScaleTo(1, 250);
            };

            // Horizontal strip of tab labels; DrawFilterBar appends to it and the unlock-group
            // mode empties and hides it.
            sl_FilterList = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15
            };
            sv_FilterScroller = new ScrollView()
            {
                Orientation = ScrollOrientation.Horizontal,
                Padding = new Thickness(15, 5, 10, 15),
                Content = sl_FilterList
            };
            g_Body.Children.Add(sv_FilterScroller, 0, 1);
            // The initial tabs are the default "My ..." tab and "Trending"; category tabs are
            // added after each draw for categories that actually appear.
            List<string> l_FilterOptions = new List<string>() { currentFilter, "Trending" };
            DrawFilterBar(l_FilterOptions);
            sl_CourseList = new StackLayout()
            {
                Padding = 0,
                Spacing = 5
            };
            // Separate list for non-default tabs, so the scroller can switch between the two lists
            // without losing sl_CourseList.
            sl_OthersList = new StackLayout()
            {
                Padding = 0,
                Spacing = 5
            };
            sv_CoursesScroller = new ScrollView()
            {
                Padding = 0,
                Content = sl_CourseList
            };
            g_Body.Children.Add(sv_CoursesScroller, 0, 2);

            // Visible from the start; it is hidden either by StopLoading or at the end of a draw.
            ai_Loading = new ActivityIndicator()
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            g_Body.Children.Add(ai_Loading, 0, 2);

            // Shown after a draw only when the active list has no children.
            lbl_NoCourses = new Label()
            {
                Text = "No Courses",
                IsVisible = false,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 40, 0, 0)
            };
            g_Body.Children.Add(lbl_NoCourses, 0, 2);
            // With a background image, an outer grid stacks the image and g_Body in the same cell,
            // with the image underneath.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g_Images = new Grid()
                {
                };
                g_Images.Children.Add(new Image()
                {
                    Source = DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                }, 0, 0);
                g_Images.Children.Add(g_Body);
                this.Content = g_Images;
            }
            else
            {
                this.Content = g_Body;
            }
            // With no cached product catalogue, it is fetched first and the valid-product load
            // starts after it arrives.
            if (DataManager.l_ProductsUsed.Count == 0)
            {
                GetProductsUsed();
                return;
            }
            else
            {
                // One category per distinct value, in the order of first appearance.
                categoryFilters = DataManager.l_ProductsUsed.GroupBy(g => g.Category).Select(s => s.First().Category).ToList();
            }

            // With the catalogue already cached on DataManager, assigned courses are requested
            // straight away.
            GetValidCombinedProducts();
        }

        /// <summary>
        /// First step when no catalogue is cached. A successful reply keeps only active products,
        /// derives the category tabs and continues to GetValidCombinedProducts; an unsuccessful
        /// reply starts no further load.
        /// </summary>
        private async void GetProductsUsed()
        {
            try
            {
                var r = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/courses/AllProducts", RequestMethod.GET);

                var success = r.Item1;
                var productsUsed = r.Item2;
                if (success)
                {
                    DataManager.l_ProductsUsed = productsUsed; 
                    // Inactive products are dropped here; a course with no matching ProductsUsed
                    // row is never drawn, so inactive courses stay hidden.
                    DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();
                    // Categories are derived after the Active filter, so a category with only
                    // inactive products gets no tab.
                    categoryFilters = DataManager.l_ProductsUsed.GroupBy(g => g.Category).Select(s => s.First().Category).ToList();
                    GetValidCombinedProducts();
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Courses/AllProducts");
            }
        }

        /// <summary>
        /// Polled every 0.1s while typing; redraws only once the text has stayed the same for more
        /// than 0.4s, then stops the timer.
        /// </summary>
        private bool SearchTimer()
        {
            // Example: with the last key at t=0, the next tick stores the text and time; later
            // ticks see no change and return true until more than 0.4s has passed, so the redraw
            // comes about 0.5s after the last keystroke.
            if (e_Search.Text != s_SearchTerm)
            {
                s_SearchTerm = e_Search.Text;
                dt_SearchTime = DateTime.Now;
                return true;
            }
            else if ((DateTime.Now - dt_SearchTime).TotalSeconds > .4)
            {
                // Logged only once per pause rather than per keystroke.
                DataManager.RecordActivity((int)Forms.Enums.UserActivity.Interaction, "Courses - Search Text Changed - " + e_Search.Text); // only need to record once done typing
                // Redraws the active tab with the new text, because the title match in
                // LoopThroughAndDrawCourses reads e_Search.Text.
                DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);
                // Cleared before stopping, so the next TextChanged starts a fresh timer.
                b_SearchTimerRunning = false;
                return false;
            }
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The constructor already loads the list, so the first appearance skips a second
            // reload.
            if (_intial)
            {
                _intial = false;
                return;
            }
            // Later appearances, such as coming back from a page pushed from here, reload assigned
            // courses and redraw.
            GetValidCombinedProducts();
        }

        /// <summary>
        /// Same catalogue update as GetProductsUsed, with the reply read from an IAsyncResult
        /// through DataAccess.GetList; failures go to GenericFaultHandling.
        /// </summary>
        private void GetProductsUsedCompleted(IAsyncResult result)
        {
            try
            {
                DataManager.l_ProductsUsed = DataManager.DataAccess.GetList<ProductsUsed>(result, true);
                DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();
                categoryFilters = DataManager.l_ProductsUsed.GroupBy(g => g.Category).Select(s => s.First().Category).ToList();
                GetValidCombinedProducts();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Adds one tab per non-blank name that is not already present, matched on ClassId.
        /// Existing tabs keep their colour and position, so repeated calls only add new category
        /// tabs at the end.
        /// </summary>
        private void DrawFilterBar(List<string> filtersList)
        {
            foreach (string s in filtersList.Where(w => !string.IsNullOrWhiteSpace(w)))
            {
                var existing = sl_FilterList.Children.FirstOrDefault(f => f is FontLabel && f.ClassId == s);
                if (existing == null)
                {
                    FontLabel fl_Filter = new FontLabel()
                    {
                        Text = s,
                        TextColor = s == defaultFilter ?
                            DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.AltPrimary : DataManager.Options.Primary :
                            DataManager.Options.Secondary,
                        FontFamily = DataManager.Options.TextFamilyBold,
                        FontSize = DataManager.Options.LargeTextSize,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        ClassId = s,
                        AutomationId = "crs_FiltersButton"
                    };
                    sl_FilterList.Children.Add(fl_Filter);
                    fl_Filter.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(() =>
                        {
                            // Filter taps are ignored while a load is running.
                            if (ai_Loading.IsRunning)
                            {
                                return;
                            }
                            // Only the tapped tab is highlighted; the rest are reset to Secondary.
                            foreach (FontLabel fl_FilterChange in ((StackLayout)fl_Filter.Parent).Children.Where(w => w is FontLabel))
                            {
                                fl_FilterChange.TextColor = DataManager.Options.Secondary;
                            }
                            fl_Filter.TextColor = DataManager.Options.Primary != DataManager.Options.AltPrimary ? DataManager.Options.AltPrimary : DataManager.Options.Primary;
                            // ClassId holds the tab name, which becomes the filter passed to
                            // DrawCourses.
                            currentFilter = fl_Filter.ClassId;
                            CoursesTab = currentFilter == defaultFilter;
                            if (CoursesTab)
                            {
                                // Returning to the default tab hides the empty label at once when
                                // that list already has rows; the redraw below sets it again when
                                // it finishes.
                                if (sl_CourseList.Children.Count > 0)
                                {
                                    lbl_NoCourses.IsVisible = false;
                                }
                                // The scroller swaps between the two lists instead of reusing one,
                                // so each tab draws into its own StackLayout.
                                sv_CoursesScroller.Content = sl_CourseList;
                            }
                            else
                            {
                                sv_CoursesScroller.Content = sl_OthersList;
                            }
                            DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);
                        })
                    });
                    // This adds the same label a second time after the add above.
                    sl_FilterList.Children.Add(fl_Filter);
                }
            }
        }

        /// <summary>
        /// Public entry point for a reload. It uses the multi-user endpoint when
        /// DataManager.MultiUser is set and the single-user one when only SingleUser is set; with
        /// neither set, no request is made.
        /// </summary>
        public async void GetValidCombinedProducts()
        {
            // b_GettingValidProds is cleared in the completion handlers, or by StopLoading when a
            // request fails or is unsuccessful.
            if (!b_GettingValidProds)
            {
                b_GettingValidProds = true;
                // The shared valid-product list is emptied before the request, so other readers
                // see it empty until the reply arrives.
                DataManager.l_ValidProducts.Clear();

                if (DataManager.MultiUser != null)
                {
                    try
                    {
                        // The branding id is sent as a query parameter, so the server answers for
                        // the current branding.
                        var r = await DataManager.api.CallApiAsync<MultiUserAssignedCourses>($"/v1/courses/MultiUserAssignedCourses?BrandingId={DataManager.Options.BrandingId}", RequestMethod.GET);

                        var success = r.Item1;
                        var multiUserAssignedCourses = r.Item2;
                        if (success)
                        {
                            // The merge runs after the await; it chains to CheckGroupedCoures,
                            // which queues the draw to the main thread.
                            GetMultiUserValidProductsCombinedCompleted(multiUserAssignedCourses);
                        }
                        else
                        {
                            // An unsuccessful reply ends the load without a redraw, while
                            // l_ValidProducts stays empty because it was cleared above.
                            StopLoading();
                        }
                    }
                    catch (Exception)
                    {
                        StopLoading();
                        DataManager.APIFaultMessage("No courses found.");
                    }
                }
                else if (DataManager.SingleUser != null)
                {
                    try
                    {
                        var r = await DataManager.api.CallApiAsync<List<SingleUsersValidUsers_View>>("/v1/courses/SingleUserAssignedCourses", RequestMethod.GET);

                        var success = r.Item1;
                        var singleUserValidUsers = r.Item2;
                        if (success)
                        {
                            GetSingleUserValidProductsCompleted(singleUserValidUsers);
                        }
                        else
                        {
                            StopLoading();
                        }
                    }
                    catch
                    {
                        StopLoading();
                        DataManager.APIFaultMessage("Courses/SingleUserAssignedCourses");
                    }
                }
            }
        }

        /// <summary>
        /// Ends a load without drawing: it clears the in-flight flag and hides the spinner, and the
        /// rows already on screen stay as they were.
        /// </summary>
        private void StopLoading()
        {
            b_GettingValidProds = false;
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
        }

        /// <summary>
        /// Merges the multi-user reply into l_ValidProducts and always continues to
        /// CheckGroupedCoures, even when the merge throws, because the catch blocks only swallow
        /// the error.
        /// </summary>
        private void GetMultiUserValidProductsCombinedCompleted(MultiUserAssignedCourses mac_Return)
        {
            // Cleared before merging, so a refresh can start a new request while this one is still
            // being processed.
            b_GettingValidProds = false;
            try
            {
                // A null reply sets the trending list to null and then throws on l_Products; the
                // outer catch absorbs it and the chain still continues.
                l_TrendingCourses = mac_Return?.l_TrendingCourses;
                try
                {
                    l_UnlockingGroups = mac_Return?.l_UnlockingGroups;
                    // An unlock-group list that is null turns grouping off without failing the
                    // rest of the update.
                    ShowUnlockingCategories = mac_Return?.l_UnlockingGroups != null && mac_Return.l_UnlockingGroups.Any();
                }
                catch { }
                // Entries with the same product and custom course pair are kept once; the first
                // one wins.
                foreach (var vp in mac_Return.l_Products)
                {
                    if (!DataManager.l_ValidProducts.Any(t => t.ProductId == vp.ProductId && t.CustomCourseId == vp.CustomCourseId))
                    {
                        // Copies the fields the drawing code needs, including the unlock-group
                        // name and order used for headers and group ordering.
                        DataManager.l_ValidProducts.Add(new ValidProduct()
                        {
                            ProductId = vp.ProductId,
                            CurrentStatus = vp.CurrentStatus,
                            CustomCourseId = vp.CustomCourseId,
                            PercentageComplete = vp.PercentageComplete,
                            Order = vp.Order,
                            GroupUnlockingName = vp.GroupUnlockingName,
                            GroupUnlockingOrder = vp.GroupUnlockingOrder
                        });
                    }
                }
            }
            catch { }
            CheckGroupedCoures();
        }

        /// <summary>
        /// IAsyncResult path that only replaces the trending list; it does not redraw, so the next
        /// draw picks the new list up.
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
        /// Second request in the load chain. It stores the compatibility links used at launch time,
        /// swaps in the server's grouped products and then redraws; an unsuccessful reply draws
        /// nothing.
        /// </summary>
        private async void CheckGroupedCoures()
        {
            try
            {
                var r = await DataManager.api.CallApiAsync<GroupedCourses>("/v1/courses/GroupedCourses", RequestMethod.GET);
                var success = r.Item1;
                var groupedCourses = r.Item2;
                if (success)
                {
                    // Read later by CheckCompatibility; until this reply arrives the list is empty
                    // and launches skip the notes popup.
                    l_CompatibleCourses = groupedCourses.l_Links;
                    products = groupedCourses.l_Products;

                    // Server-provided grouped entries replace the matching valid product by
                    // ProductId, so they carry the grouping fields used when drawing.
                    foreach (ValidProduct p in products)
                    {
                        if (DataManager.l_ValidProducts.Exists(w => w.ProductId == p.ProductId))
                        {
                            // Only one entry is replaced for each grouped product. The replacement
                            // moves to the end of l_ValidProducts, and since the sorts in
                            // DrawCourses are stable, this order matters only among ties.
                            DataManager.l_ValidProducts.Remove(DataManager.l_ValidProducts.Find(w => w.ProductId == p.ProductId));
                            DataManager.l_ValidProducts.Add(p);
                        }
                    }
                    // The draw is queued to the UI thread because it creates views after an
                    // awaited network call.
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            DrawCourses(currentFilter, CoursesTab ? sl_CourseList : sl_OthersList);
                        });
                }
            }
            catch
            {
                DataManager.APIFaultMessage("Courses/GroupedCourses");
            }
        }

        /// <summary>
        /// Adds custom courses with ProductId 0, skipping any custom course id already present,
        /// then continues the chain to CheckGroupedCoures.
        /// </summary>
        private void GetMultiUsersValidCustomCoursesCompleted(IAsyncResult result)
        {
            try
            {
                b_GettingValidProds = false;
                foreach (MultiUsersValidCustomCourses_View vp in DataManager.DataAccess.GetList<MultiUsersValidCustomCourses_View>(result, true))
                {
                    if (DataManager.l_ValidProducts.Where(t => vp.CustomCoursesId == t.CustomCourseId).Count() == 0)
                    {
                        DataManager.l_ValidProducts.Add(new ValidProduct()
                        {
                            ProductId = 0,
                            CustomCourseId = vp.CustomCoursesId,
                            CurrentStatus = vp.CurrentStatus,
                            PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete.HasValue ? vp.PercentageComplete.Value : 0, 0).ToString())
                        });
                    }
                }
                CheckGroupedCoures();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Single-user merge: each product id is added once with CustomCourseId 0, and the chain
        /// then continues to CheckGroupedCoures.
        /// </summary>
        private void GetSingleUserValidProductsCompleted(List<SingleUsersValidUsers_View> l)
        {
            try
            {
                b_GettingValidProds = false;
                foreach (SingleUsersValidUsers_View vp in l)
                {
                    if (DataManager.l_ValidProducts.Where(t => vp.ProductId == t.ProductId).Count() == 0)
                    {
                        DataManager.l_ValidProducts.Add(new ValidProduct()
                        {
                            ProductId = vp.ProductId,
                            CustomCourseId = 0,
                            CurrentStatus = vp.CurrentStatus,
                            PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete, 0).ToString())
                        });
                    }

                }
                CheckGroupedCoures();
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// async void, so callers do not wait for it. It clears and hides the target list, builds
        /// the ordered products list and hands it to the pathway filter or straight to the row
        /// builder.
        /// </summary>
        private async void DrawCourses(string Filter, StackLayout sl_Current)
        {
            // From the first draw on, search is possible.
            e_Search.IsEnabled = true;
            sl_Current.Children.Clear();
            // Kept transparent until LoopThroughAndDrawCourses fades it back in after adding rows.
            sl_Current.Opacity = 0;
            // Clears the list shared with CheckGroupedCoures, so the empty-check below always runs
            // and products is rebuilt from l_ValidProducts.
            products?.Clear();

            // Order within each group: started courses by progress descending, then not started,
            // complete or failed ones by status, then custom courses by status then progress.
            if (products == null || products.Count == 0)
            {
                products = new List<ValidProduct>();
                // Group mode needs both the flag and at least one group; otherwise the flat
                // ordering below is used.
                if (ShowUnlockingCategories && l_UnlockingGroups.Count > 0)
                {
                    // Groups are drawn in ReferenceId order. A course belongs to a group when its
                    // GroupUnlockingOrder equals the group's ReferenceId, and one whose value
                    // matches no group is left out entirely.
                    foreach (Generic_Configuration gc_Groups in l_UnlockingGroups.OrderBy(o => o.ReferenceId))
                    {
                        // Configuration key 1711 set to "1" orders each unlock group by its Order
                        // value instead of by status; this reads MultiUser without a null check.
                        if (DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1711 && a.Value == "1"))
                        {
                            // In this mode products and custom courses are mixed and ordered only
                            // by Order.
                            products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId).OrderBy(o => o.Order));
                        }
                        else
                        {
                            // Only top-level courses (ParentCourseId 0) are listed. Statuses
                            // outside the three names, such as "Pass" or "Incomplete", fall into
                            // this first block, so a passed course at 100 sorts before an
                            // incomplete one at 40.
                            products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId == 0 && !new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.PercentageComplete));
                            // Descending string order puts "Not Started" first, then "Fail", then
                            // "Complete".
                            products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId == 0 && new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.CurrentStatus));
                            // Custom courses come last in each group, by status descending and
                            // then by progress descending.
                            products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.GroupUnlockingOrder == gc_Groups.ReferenceId && w.CustomCourseId > 0).OrderByDescending(o => o.CurrentStatus).ThenByDescending(t => t.PercentageComplete));
                        }
                    }
                    // Courses with no unlock group come after all grouped ones.
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && !w.GroupUnlockingOrder.HasValue && w.CustomCourseId == 0 && !new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.PercentageComplete));
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && !w.GroupUnlockingOrder.HasValue && w.CustomCourseId == 0 && new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.CurrentStatus));
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && !w.GroupUnlockingOrder.HasValue && w.CustomCourseId > 0).OrderByDescending(o => o.CurrentStatus).ThenByDescending(t => t.PercentageComplete));

                }
                else
                {
                    // Flat ordering without groups: the same three blocks of started products,
                    // finished or unstarted products, and custom courses, applied across all
                    // courses.
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.CustomCourseId == 0 && !new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.PercentageComplete));
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.CustomCourseId == 0 && new string[] { "Not Started", "Complete", "Fail" }.Contains(w.CurrentStatus)).OrderByDescending(o => o.CurrentStatus));
                    products.AddRange(DataManager.l_ValidProducts.Where(w => w.ParentCourseId == 0 && w.CustomCourseId > 0).OrderByDescending(o => o.CurrentStatus).ThenByDescending(t => t.PercentageComplete));
                }

                // When this option is set, courses that belong to the configured pathway are
                // removed before drawing.
                if (DataManager.Options.ExcludePathwayCourses)
                {
                    // Pathway items are fetched only once and cached on DataManager; if the
                    // request fails, the list is still drawn with no exclusions.
                    if (DataManager.l_PathwayItems.Count == 0)
                    {
                        try
                        {
                            // The pathway is chosen by the PathwayId option.
                            var r = await DataManager.api.CallApiAsync<List<PathwayItem>>($"/v1/pathway/Items?pathwayId={DataManager.Options.PathwayId}", RequestMethod.GET);

                            var success = r.Item1;
                            var pathwayItems = r.Item2;
                            if (success)
                            {
                                // An unsuccessful reply leaves the cache empty, so nothing is
                                // excluded this time and the next draw requests the items again.
                                DataManager.l_PathwayItems = pathwayItems;
                            }
                            GetPathwayCourses(products, Filter, sl_Current);
                        }
                        catch (Exception)
                        {
                            DataManager.APIFaultMessage("Pathway/Items");
                            LoopThroughAndDrawCourses(products, Filter, sl_Current);
                        }
                    }
                    else
                    {
                        GetPathwayCourses(products, Filter, sl_Current);
                    }
                }
                else
                {
                    LoopThroughAndDrawCourses(products, Filter, sl_Current);
                }
            }
        }

        /// <summary>
        /// Removes from the draw every course that matches an e-learning pathway item, then queues
        /// the row building on the UI thread.
        /// </summary>
        private void GetPathwayCourses(List<ValidProduct> l_products, string Filter, StackLayout sl_Current)
        {
            // Only e-learning pathway items count; products match on ProductId and custom courses
            // on CustomCourseId.
            List<PathwayItem> l_PathwayeLearningItems = DataManager.l_PathwayItems.Where(w => w.Action != null && w.Action.ToLower().Contains("elearning")).ToList();
            // Items with the same Action_Data are kept once, keeping the first.
            l_PathwayeLearningItems = l_PathwayeLearningItems.GroupBy(g => g.Action_Data).Select(s => s.First()).ToList();
            // Copies the page's products field rather than the parameter; both hold the same list
            // at the only call sites.
            List<ValidProduct> productsToDraw = products.ToList();
            foreach (ValidProduct vp in l_products)
            {
                // Ids are compared through ToString, so an Action_Data of 15 matches product 15
                // whatever the underlying types are.
                if (l_PathwayeLearningItems.Count(c => vp.CustomCourseId == 0 && c.Action_Data.ToString() == vp.ProductId.ToString()) > 0)
                {
                    // Removes the matching entry from the copy, so the loop over l_products is not
                    // changed while it runs.
                    productsToDraw.Remove(vp);
                }
                else if (l_PathwayeLearningItems.Count(c => vp.CustomCourseId > 0 && c.Action_Data.ToString() == vp.CustomCourseId.ToString()) > 0)
                {
                    productsToDraw.Remove(vp);
                }
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                LoopThroughAndDrawCourses(productsToDraw, Filter, sl_Current);
            });
        }

        /// <summary>
        /// Builds one row per product that passes the tab filter and the search, adds unlock-group
        /// headers, refreshes the category tabs, and then handles any pending deep link.
        /// </summary>
        private void LoopThroughAndDrawCourses(List<ValidProduct> l_products, string Filter, StackLayout sl_Current)
        {
            // -1 never equals a real group order, so the first grouped course always gets a
            // header.
            int CategoryGroup = -1;
            // Collects the categories of rows actually drawn, so only those categories get tabs.
            List<string> assignedCategories = new List<string>();
            // All drawing is queued to the UI thread while the deep-link launch below runs right
            // away, so it may start before the list is visible.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (ValidProduct vp in l_products)
                {

                    if (ShowUnlockingCategories)
                    {
                        if (vp.GroupUnlockingOrder != null)
                        {
                            // In unlock-group mode, one header is added each time the group order
                            // changes, so the list must arrive sorted by group; the filter bar is
                            // emptied and hidden in that mode.
                            if (CategoryGroup != vp.GroupUnlockingOrder.Value)
                            {
                                sl_FilterList.Children.Clear();
                                sv_FilterScroller.IsVisible = false;
                                CategoryGroup = vp.GroupUnlockingOrder.Value;

                                Generic_Configuration gc_Groups = l_UnlockingGroups.FirstOrDefault(f => f.ReferenceId == vp.GroupUnlockingOrder.Value);
                                Grid g_cat = new Grid()
                                {
                                    HeightRequest = 60,
                                    Padding = 0,
                                    ColumnSpacing = 5,
                                    RowSpacing = 0,
                                    BackgroundColor = DataManager.Options.DarkerGrey,
                                };
                                g_cat.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                                g_cat.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(59, GridUnitType.Absolute) });
                                g_cat.Children.Add(new Label()
                                {
                                    Text = gc_Groups?.Value,
                                    TextColor = Color.White,
                                    HorizontalOptions = LayoutOptions.Start,
                                    VerticalOptions = LayoutOptions.Center,
                                    FontFamily = DataManager.Options.TextFamily,
                                    Margin = new Thickness(5, 0),
                                    FontSize = DataManager.Options.SecondaryTextSize
                                });
                                sl_Current.Children.Add(g_cat);
                            }
                        }

                    }
                    // Catalogue row matched on the product and custom course pair; it supplies
                    // title, images, category and launch details.
                    ProductsUsed pu = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == vp.ProductId && f.CustomCourseId == vp.CustomCourseId);
                    // Outside the default tab, "Trending" keeps courses in the trending list
                    // (matched by product id for "Course" entries, else by custom course id) and
                    // other filters keep only that category.
                    if (Filter != defaultFilter)
                    {
                        if (Filter.ToLower() == "trending")
                        {
                            if (pu == null || (!l_TrendingCourses.Any(a => a.CourseType == "Course" && a.ProductId == pu?.ProductId) && !l_TrendingCourses.Any(a => a.CourseType != "Course" && a.ProductId == pu?.CustomCourseId)))
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (pu == null || pu?.Category != Filter)
                            {
                                continue;
                            }
                        }
                    }
                    // Courses with no ProductsUsed row are never drawn; an empty search keeps
                    // every title.
                    if (pu != null && pu.Title.ToLower().Contains(e_Search.Text != null ? e_Search.Text.ToLower() : ""))
                    {
                        if (!string.IsNullOrWhiteSpace(pu.Category) && !assignedCategories.Contains(pu.Category))
                            assignedCategories.Add(pu.Category);

                        // Three columns of 60, remaining width and 60 hold the icon, the title and
                        // the status button, with a 59-high content row and a 1-high separator
                        // row.
                        Grid g = new Grid()
                        {
                            HeightRequest = 60,
                            Padding = 0,
                            ColumnSpacing = 5,
                            RowSpacing = 0,
                            BackgroundColor = Color.White,
                            AutomationId = "crs_CourseNameButton"
                        };
                        g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Absolute) });
                        g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(60, GridUnitType.Absolute) });
                        g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(59, GridUnitType.Absolute) });
                        g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Absolute) });

                        // Custom courses show ImageUrl and products show IconUrl, in column 0.
                        g.Children.Add(new CachedImageExtended()
                        {
                            DownsampleToViewSize = true,
                            Source = HelperMethods.GetUrl(pu.CustomCourseId > 0 ? pu.ImageUrl : pu.IconUrl),
                            DownsampleWidth = 100,
                            DownsampleHeight = 10.2,
                        });
                        g.Children.Add(new Label
                        {
                            Text = pu.Title,
                            TextColor = DataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = DataManager.Options.PrimaryTextSize,
                            FontFamily = DataManager.Options.TextFamily,
                        }, 1, 0);

                        Grid g_Btn = new Grid()
                        {
                            ClassId = vp.ProductId + "-" + vp.CustomCourseId,
                            Padding = 0,
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            BackgroundColor = DataManager.Options.Primary,
                            AutomationId = "crs_ImageButtonResumeCourse"
                        };
                        g_Btn.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                        // The default icon for statuses not listed below, such as "Not Started".
                        string icon = "resume0.svg";
                        switch (vp.CurrentStatus)
                        {
                            case "Complete":
                            case "Pass":
                                icon = "PassedCourseIcon.png";
                                // This grey background also marks the icon as a PNG in the check
                                // below.
                                g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");
                                break;
                            case "Fail":
                                icon = "FailedCourseIcon.png";
                                g_Btn.BackgroundColor = Color.FromHex("#DFDFDF");
                                break;
                            case "Part Complete":
                            case "Incomplete":
                                icon = "resume25.svg";
                                // Progress 35 or less shows the 25% icon, up to 70 the 50% icon
                                // and above 70 the 75% icon; for example 50 shows resume50.svg.
                                if (vp.PercentageComplete > 5 && vp.PercentageComplete <= 35)
                                {
                                    icon = "resume25.svg";
                                }
                                if (vp.PercentageComplete > 35 && vp.PercentageComplete <= 70)
                                {
                                    icon = "resume50.svg";
                                }
                                if (vp.PercentageComplete > 70)
                                {
                                    icon = "resume75.svg";
                                }
                                break;

                        }

                        // Passed and failed rows are detected by the grey background set above and
                        // use PNG icons; all other states use SVG icons.
                        if (g_Btn.BackgroundColor == Color.FromHex("#DFDFDF"))
                        {
                            g_Btn.Children.Add(new CachedImageExtended()
                            {
                                DownsampleWidth = 100,
                                DownsampleHeight = 10.2,
                                Margin = 15,
                                Aspect = Aspect.Fill,
                                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + icon, (System.Reflection.Assembly)null),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                            });
                        }
                        else
                        {
                            g_Btn.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage()
                            {
                                DownsampleWidth = 100,
                                DownsampleHeight = 10.2,
                                Margin = 15,
                                Aspect = Aspect.Fill,
                                Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images." + icon, null),
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand,
                            });
                        }

                        TapGestureRecognizer tap = new TapGestureRecognizer
                        {
                            Command = new Command((x) =>
                            {
                                // Guards against double launches; every exit path of the launch
                                // flow must clear _isNavigating or the list stops responding to
                                // taps.
                                if (_isNavigating)
                                    return;

                                _isNavigating = true;
                                // Dims the button and row and fades them back in as feedback for
                                // the tap.
                                g_Btn.Opacity = 0.5;
                                g_Btn.FadeTo(1, 250);
                                g.Opacity = 0.5;
                                g.FadeTo(1, 250);

                                // Parent courses open CoursesGrouped for their children instead of
                                // launching. The push is not awaited, so the flag is cleared right
                                // away.
                                if (vp.ParentCourse)
                                {
                                    Navigation.PushAsync(new CoursesGrouped(DataManager, vp));
                                    _isNavigating = false;
                                    return;
                                }

                                // Live HTML5 courses launch as non-SCORM, a SCORM launch URL
                                // launches as SCORM, and anything else shows the disabled message.
                                if (pu.HTML5Live == 1 && pu.Enabled)
                                {
                                    CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title, false);
                                }
                                else if (!string.IsNullOrWhiteSpace(pu.ScormLaunchUrl))
                                {
                                    CheckConnectionBeforeLaunch(vp.ProductId, pu.CustomCourseId, pu.Title, true);
                                }
                                else
                                {
                                    // Activity code 34 is also recorded by LaunchCourse, with the
                                    // attempt marked in the text.
                                    DataManager.RecordActivity(34, "Courses - Attempted Launch ProductId:" + pu.ProductId);
                                    _isNavigating = false;
                                    // Falls back to built-in wording when the catalogue has no
                                    // disabled title or reason.
                                    DisplayAlert(string.IsNullOrWhiteSpace(pu.DisabledTitle) ? "This course is not yet available on this platform." : pu.DisabledTitle, string.IsNullOrWhiteSpace(pu.DisabledReason) ? "You need to take this course on a Silverlight enabled computer." : pu.DisabledReason, "OK");
                                }
                            })
                        };

                        // The same recognizer is attached to the button and to the whole row, so a
                        // tap anywhere on the row launches the course.
                        g_Btn.GestureRecognizers.Add(tap);
                        tap.NumberOfTapsRequired = 1;
                        g.Children.Add(g_Btn, 2, 0);
                        g.GestureRecognizers.Add(tap);

                        // For one branding name, a separator line is added in the 1-high bottom
                        // row, spanning all three columns.
                        if (DataManager.Options.BrandingName == "Loungers")
                        {
                            BoxView b = new BoxView()
                            {
                                BackgroundColor = DataManager.Options.MenuButtonText
                            };
                            g.Children.Add(b, 0, 1);
                            Grid.SetColumnSpan(b, 3);
                        }


                        sl_Current.Children.Add(g);
                    }
                }
                // Queued again, so the tab bar updates after this batch of rows has been added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Only categories that appear among the drawn courses are added to the filter
                    // bar, kept in categoryFilters order; tabs already present are not re-added.
                    var assigned = categoryFilters.Where(w => assignedCategories.Contains(w)).ToList();
                    DrawFilterBar(assigned);
                });

                // Fades the list in from the opacity 0 set in DrawCourses.
                sl_Current.FadeTo(1, 250);
                // Group headers count as children, so a tab whose rows were all filtered out still
                // hides the empty label if a header was drawn.
                lbl_NoCourses.IsVisible = sl_Current.Children.Count == 0;
                // This is where a successful load ends and the spinner started by the constructor
                // or a refresh tap is hidden.
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
            });

            // A deep-linked course is launched once after the list first draws, then its id is
            // cleared so redraws do not relaunch it; if it is not assigned, the alert repeats on
            // every redraw.
            if (CustomCourseId != null && CustomCourseId != 0)
            {
                if (l_products.Any(a => a.CustomCourseId == CustomCourseId))
                {
                    // A deep-linked custom course launches directly, skipping the connection and
                    // compatibility checks, with an empty title and as non-SCORM.
                    LaunchCourse(0, CustomCourseId.Value, "", false);
                    CustomCourseId = null;
                }
                else
                {
                    DisplayAlert("Oops", "Custom course not assigned", "OK");
                }
            }
            else if (ProductId != null && ProductId != 0)
            {
                if (l_products.Any(a => a.ProductId == ProductId))
                {
                    // Scorm is chosen from the catalogue's ScormLaunchUrl for the product row with
                    // CustomCourseId 0.
                    ProductsUsed pu = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == ProductId && f.CustomCourseId == 0);
                    // Without a ProductsUsed row for this product the launch is treated as
                    // non-SCORM.
                    LaunchCourse(ProductId.Value, 0, "", string.IsNullOrWhiteSpace(pu?.ScormLaunchUrl) ? false : true);
                    ProductId = null;
                }
                else
                {
                    DisplayAlert("Oops", "Course not assigned", "OK");
                }
            }
        }

        /// <summary>
        /// Gates a launch on the connection type reported by ISettingsManager. "no connection"
        /// stops, "cellular" warns or blocks, and any other value goes straight to
        /// CheckCompatibility.
        /// </summary>
        public void CheckConnectionBeforeLaunch(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // The status string is read twice, so a change between reads can skip both the offline
            // and the cellular branch.
            if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "no connection")
            {
                // Alerts are raised on the UI thread, and the flag is cleared there so the list
                // accepts taps again.
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("No internet connection", "You must have an internet connection to use this app", "OK");
                    _isNavigating = false;
                });
                return;
            }
            if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "cellular")
            {
                // Only multi-users can be blocked by configuration; single users on cellular
                // always get the warning with a choice.
                if (DataManager.MultiUser != null)
                {
                    // Configuration key 1273 with value "1" blocks launches on cellular entirely;
                    // without it the user may continue after a warning.
                    if (DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 1273 && c.Value == "1") > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Warning", "Courses can only be taken on a WiFi connection as they use a large amount of data", "OK");
                            _isNavigating = false;
                        });
                        return;
                    }
                }
                // Continue moves on to the compatibility check; Cancel releases the tap guard.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (await DisplayAlert("Warning", "We recommend courses are taken on a WiFi connection as they may use a large amount of data", "Continue", "Cancel"))
                    {
                        CheckCompatibility(ProductId, CustomCourseId, Title, Scorm);
                    }
                    else
                    {
                        _isNavigating = false;
                    }
                });
                return;
            }
            CheckCompatibility(ProductId, CustomCourseId, Title, Scorm);
        }
        private List<GenericLink> l_GroupedCourses = new List<GenericLink>();
        private List<GenericLink> l_GroupedDependencies = new List<GenericLink>();
        /// <summary>
        /// Filled by CheckGroupedCoures; empty until that reply arrives.
        /// </summary>
        private List<GenericLink> l_CompatibleCourses = new List<GenericLink>();
        /// <summary>
        /// Shows the notes popup when compatibility links exist for the course; otherwise it
        /// launches immediately.
        /// </summary>
        private void CheckCompatibility(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            // Table id 42 matches the product id and 86 the custom course id; any link found means
            // the notes popup is shown before launch.
            List<GenericLink> l_Compatible = l_CompatibleCourses.Where(l => (l.Object_Generic_Configuration_Table_Id == 42 && l.Object_Id == ProductId) || (l.Object_Generic_Configuration_Table_Id == 86 && l.Object_Id == CustomCourseId)).ToList();
            if (l_Compatible != null && l_Compatible.Count > 0)
            {
                // The popup is built on the UI thread because it adds views to g_Body.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    BespokePopUp(ProductId, CustomCourseId, Title, Scorm, l_Compatible);
                });
            }
            else
            {
                LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
            }
        }

        /// <summary>
        /// Builds an overlay with the course's compatibility notes and Continue and Cancel buttons.
        /// The white rounded box behind spans all three rows, with notes in the star row and a
        /// button in each of the two 50-high rows.
        /// </summary>
        private void BespokePopUp(int ProductId, int CustomCourseId, string s_Title, bool Scorm, List<GenericLink> gc_Compatible)
        {
            Grid g_PopUp = new Grid()
            {
                BackgroundColor = Color.Black,
                Padding = 5,
                Margin = 0
            };
            g_PopUp.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            g_PopUp.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
            g_PopUp.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });
            BoxView b = new BoxView()
            {
                BackgroundColor = Color.White,
                Margin = 2,
                CornerRadius = 15
            };
            // Spans column 0 to 1 and rows 0 to 3, so the background covers the whole popup.
            g_PopUp.Children.Add(b, 0, 1, 0, 3);
            ScrollView sv_Scroller = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = new StackLayout()
            };
            g_PopUp.Children.Add(sv_Scroller);

            StackLayout sl = (StackLayout)sv_Scroller.Content;
            foreach (var g in gc_Compatible)
            {
                // A description starting with "ios" is hidden on Android and one starting with
                // "android" is hidden on iOS; any other prefix shows on both.
                if (!(g.Link_Description.ToLower().StartsWith("ios") && Device.RuntimePlatform == "Android"))
                {
                    if (!(g.Link_Description.ToLower().StartsWith("android") && Device.RuntimePlatform == "iOS"))
                    {
                        // The description is split on '|' and, when there is more than one part,
                        // the first part is dropped. For example "android|Tap Continue" shows "Tap
                        // Continue", while "Notes" stays as it is; only the first remaining part
                        // is shown.
                        List<string> l_Split = g.Link_Description.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        if (l_Split.Count > 1)
                        {
                            l_Split.RemoveAt(0);
                        }
                        if (l_Split.Count > 0)
                        {
                            // Parts starting with "https" become an image sized to the page width
                            // less 50; anything else is shown as text.
                            if (l_Split[0].StartsWith("https"))
                            {
                                sl.Children.Add(new CachedImageExtended()
                                {
                                    Source = new Uri(l_Split[0]),
                                    DownsampleWidth = Application.Current.MainPage.Width - 50,
                                    Aspect = Aspect.AspectFit,
                                    DownsampleToViewSize = true,
                                    Margin = new Thickness(0, 15)
                                });
                            }
                            else
                            {
                                sl.Children.Add(new Label()
                                {
                                    Text = StringExtentions.ConvertUnicode(l_Split[0]),
                                    FontSize = DataManager.Options.SecondaryTextSize,
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Start,
                                    TextColor = DataManager.Options.DarkText,
                                    Margin = new Thickness(10, 30, 10, 0),
                                    FontFamily = DataManager.Options.TextFamily
                                });
                            }
                        }
                    }
                }
            }
            Button b_Continue = new Button()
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
            g_PopUp.Children.Add(b_Continue, 0, 1);

            Button b_Cancel = new Button()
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
            g_PopUp.Children.Add(b_Cancel, 0, 2);

            // Continue starts the launch without awaiting it and removes the popup at once;
            // LaunchCourse clears _isNavigating again when it finishes.
            b_Continue.Clicked += (sender, e2) =>
            {
                // Title here is the page's Title property, not s_Title, so the launched title
                // recorded is the page title.
                LaunchCourse(ProductId, CustomCourseId, Title, Scorm);
                g_Body.Children.Remove(g_PopUp);
                _isNavigating = false;
            };

            b_Cancel.Clicked += (sender, e2) =>
            {
                // Cancel only removes the overlay and releases the tap guard; nothing is launched.
                g_Body.Children.Remove(g_PopUp);
                _isNavigating = false;
            };

            // Spans every row of g_Body so the popup covers the search bar, filter bar and list
            // until Continue or Cancel removes it.
            g_Body.Children.Add(g_PopUp, 0, 1, 0, g_Body.RowDefinitions.Count);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning false leaves the default back navigation in place.
            return false;
        }
        /// <summary>
        /// Records the launch, builds the server launch endpoint for a product or custom course,
        /// awaits the reply and opens the returned URL outside the app. Every path ends with
        /// _isNavigating cleared.
        /// </summary>
        public async void LaunchCourse(int ProductId, int CustomCourseId, string Title, bool Scorm)
        {
            DataManager.RecordActivity(34, "Courses - Launch ProductId:" + ProductId);
            // Starts as the custom course id; non-SCORM product launches replace it with
            // ProductId, while SCORM product launches leave the custom id, usually 0.
            DataManager.CurrentCourseId = CustomCourseId;
            // The key defaults to "course-single-multi" with a dash, but every branch below
            // overwrites it with a "~"-separated form, so this value is never sent.
            string s_Key = (CustomCourseId > 0 ?
                            CustomCourseId :
                            ProductId) + "-" + (DataManager.SingleUser != null ? DataManager.SingleUser.SingleId : 0) + "-" + (DataManager.MultiUser != null ? DataManager.MultiUser.MultiUserId : 0);
            if (!Scorm)
            {
                if (ProductId > 0)
                {
                    DataManager.CurrentCourseId = ProductId;
                    // Non-SCORM keys end in "~true" after the return scheme; SCORM keys have no
                    // flag, matching appendSSOToReturn=false below. Example: product 12, single
                    // user 0, multi user 7 gives "12~0~7~cplapps<AppId>://<bundle>~true".
                    s_Key = ProductId + "~" + (DataManager.SingleUser != null ?
                                        DataManager.SingleUser.SingleId : 0) + "~" + (DataManager.MultiUser != null ?
                                           DataManager.MultiUser.MultiUserId : 0) + "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}" + "~true";
                }
                else
                {
                    // Custom non-SCORM launches use the custom course id as the first part of the
                    // key.
                    s_Key = CustomCourseId + "~" + (DataManager.SingleUser != null ?
                                    DataManager.SingleUser.SingleId : 0) + "~" + (DataManager.MultiUser != null ?
                                       DataManager.MultiUser.MultiUserId : 0) + "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}" + "~true";
                }
            }
            else
            {
                // SCORM keys always start with ProductId, even for a custom course.
                s_Key = ProductId + "~" + (DataManager.SingleUser != null ?
                                        DataManager.SingleUser.SingleId : 0) + "~" + (DataManager.MultiUser != null ?
                                           DataManager.MultiUser.MultiUserId : 0) + "~" + $"cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}";
            }
            // Keeps the title passed in, which is empty for deep-linked launches.
            s_LaunchedCourseTitle = Title;
            // s_Data is built but not sent by the request below.
            string s_Data = "ClientGuid=" +
                "Launch " + (CustomCourseId > 0 ? "Custom " : (Scorm ? "Scorm " : (DataManager.Options.BrandingName == "MIRIVOSystems" ? "MIRIVOSystems" : ""))) + "Course inside app - " + Device.RuntimePlatform.ToString() +
                "&Key=" + s_Key;

            try
            {
                // Example: product 12 launched as SCORM gives
                // "/v1/courses/launch/product/12?appendSSOToReturn=false&returnUrl=cplapps<AppId>://<bundle>";
                // any CustomCourseId above 0 uses the custom path instead.
                string s_Endpoint = "/v1/courses/launch/product/" + ProductId + "?";
                if (CustomCourseId > 0)
                {
                    s_Endpoint = "/v1/courses/launch/custom/" + CustomCourseId + "?";
                }

                // SCORM launches ask the server not to append the SSO token to the return URL; the
                // other launches ask for it.
                s_Endpoint += $"appendSSOToReturn={(Scorm ? "false" : "true")}";
                // The return URL is the app's own scheme with the lowercased bundle identifier.
                s_Endpoint += $"&returnUrl=cplapps{DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}";

                // The launch request is awaited, so the page stays responsive during the call.
                var result = await DataManager.api.CallApiAsync<returnURL>(s_Endpoint, RequestMethod.GET);
                var success = result.Item1;
                var returnUrl = result.Item2;
                // A failed reply or an empty Url opens nothing and shows no message; the tap guard
                // is still cleared below.
                if (success && returnUrl != null && !string.IsNullOrWhiteSpace(returnUrl.Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Opens the URL through Xamarin.Essentials on the UI thread; the returned
                        // task is not awaited.
                        global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(returnUrl.Url));
                    });
                }
                _isNavigating = false;
            }
            catch (Exception ex)
            {
                // The server's refusal for an already-passed course is recognised only by this
                // message text, so changing the server wording sends it to the generic fault
                // branch instead.
                if (ex.Message.Contains("User has fake passed on this course"))
                {
                    DataManager.APIFaultMessage("You've already completed this course, so it is no longer accessible. If you need to retake it, please contact your manager.", "Unable to Navigate");
                    _isNavigating = false;
                }
                else
                {
                    // _isNavigating is reset on this path too, so later course taps still work.
                    DataManager.APIFaultMessage("Courses/SSO");
                    _isNavigating = false;
                }
            }
        }

        /// <summary>
        /// Reply body of the launch endpoint; only Url is read.
        /// </summary>
        public class returnURL
        {
            public String Url { get; set; }
        }
    }
}
