/*
 * Builds a page showing one user's training statistics: a horizontally scrolling row of summary
 * cards with a ring chart, and a vertical list of per-course rows. The constructor lays out the
 * grid and starts GetData on a background task. GetData fetches the shared product list first when
 * it is empty, then LoadStats loads the summary and hands off to CallStatsSingleOrMultiUser, whose
 * results are filtered into CourseStat items and drawn by DrawStats on the main thread. Product
 * names, icons and colours come from DataManager.l_ProductsUsed, which these steps read and may
 * fill. Tapping a course row opens a detail page and is blocked by b_StopSpam until the page
 * appears again, and failed courses of other users offer a Reset button that calls a DELETE
 * endpoint.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Forms;

using SkiaSharp;
using SkiaSharp.Views.Forms;


using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;


namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The whole layout is built in code in the constructor. The only state passed between the
    /// loading steps is held in the fields below, which background tasks write and main-thread
    /// callbacks read.
    /// </summary>
    public class StatsIndividual : MenuContainerPage
    {
        /// <summary>
        /// Shared app state used throughout: options for colours, fonts and sizes, the logged-in
        /// single or multi user, cached product and site lists, and the API client that every load
        /// goes through.
        /// </summary>
        DataManager DataManager;
        /// <summary>
        /// The page that opened this one. Its type decides which nav bar goes into row 0, and
        /// whether the products-loaded notice is sent back to a Stats page.
        /// </summary>
        object p_ParentPage { get; set; }

        /// <summary>
        /// Its Text is passed as the name argument to StatsIndividualDetail when a course row is
        /// tapped.
        /// </summary>
        Label lbl_Name { get; set; }
        Label lbl_Position { get; set; }
        /// <summary>
        /// Sits over the course area in row 2 and is shown when DrawStats receives an empty list.
        /// DrawStats also reads its text before stopping the spinners.
        /// </summary>
        Label lbl_NoStatsMsg { get; set; }

        /// <summary>
        /// Holds one Grid per course. It is cleared when each LoadStats starts and again in
        /// DrawStats before the new rows are added.
        /// </summary>
        StackLayout sl_Courses { get; set; }
        StackLayout sl_Name { get; set; }
        /// <summary>
        /// Holds the four summary cards and is the content of sv_SummaryScroller.
        /// </summary>
        StackLayout sl_Summary { get; set; }

        /// <summary>
        /// Set to true by GetUserImageCompleted after the image source has been assigned.
        /// </summary>
        bool b_ImageLoaded { get; set; }

        /// <summary>
        /// Kept from the constructor because GetProductsUsedCompleted may run later and needs them
        /// to start LoadStats for the same user.
        /// </summary>
        string s_NameToLoad { get; set; } = "";
        string s_PositionToLoad { get; set; } = "";

        /// <summary>
        /// The latest summary row from the API. The card builder reads it, and the ring chart reads
        /// it through l_currentSummaryStatus.
        /// </summary>
        MIRIVONextGenStatsSummary currentSummary { get; set; } = new MIRIVONextGenStatsSummary();
        /// <summary>
        /// Holds one Status per legend entry, in the order Passed, Failed, In Progress, Not
        /// Started. CanvasView_PaintSurface draws one arc per entry in this order, so the list must
        /// be filled before the canvas paints.
        /// </summary>
        List<Status> l_currentSummaryStatus { get; set; } = new List<Status>();

        /// <summary>
        /// Group links from the multi-user stats call. GetMultiUserStatsCompleted hides a product
        /// that appears as a Link_Id unless it also appears as an Object_Id.
        /// </summary>
        List<GenericLink> l_GroupedCourses { get; set; } = new List<GenericLink>();

        /// <summary>
        /// Products this multi user may see. Non-custom records whose ProductId is not in this list
        /// are dropped from the course rows.
        /// </summary>
        List<MultiUserProds> l_UserValidProducts { get; set; } = new List<MultiUserProds>();

        /// <summary>
        /// The last list built for DrawStats. Btn_Reset_Clicked looks up the clicked row here by
        /// ProductId.
        /// </summary>
        List<CourseStat> l_CourseStats { get; set; } = new List<CourseStat>();

        Button btn_ViewProfile { get; set; }
        /// <summary>
        /// Receives the image set by GetUserImageCompleted.
        /// </summary>
        Image img { get; set; }

        ActivityIndicator ai_Loading { get; set; }
        /// <summary>
        /// Spinner over the course area in row 2. RunLoaders always switches it together with
        /// ai_Loading.
        /// </summary>
        ActivityIndicator ai_LoadingCourse { get; set; }

        /// <summary>
        /// Id of the user whose stats are loading. LoadStats sets it, and the summary URL reads it.
        /// </summary>
        int i_CurrentMultiUserId { get; set; }
        /// <summary>
        /// The id given to the constructor; 0 means the logged-in user. GetProductsUsedCompleted
        /// and the Timeline tap both read it.
        /// </summary>
        int i_MultiUserIdToLoad { get; set; }

        /// <summary>
        /// Created only when the incidents button qualifies. The click handler and
        /// NavigateToIncidentsPage turn it back on after navigating.
        /// </summary>
        Button btn_Incidents { get; set; }

        /// <summary>
        /// Scroller for the summary cards in row 1 of g_Main. Sv_CourseScroller_Scrolled fades it
        /// out and back in.
        /// </summary>
        ScrollView sv_SummaryScroller { get; set; }
        /// <summary>
        /// Root layout. Row 0 holds the nav, row 1 the summary, row 2 the course list with its
        /// spinner and empty message, and row 3 the buttons when a multi user is logged in.
        /// </summary>
        Grid g_Main { get; set; }

        /// <summary>
        /// Read once from the main page when this object is created, before the constructor body
        /// runs.
        /// </summary>
        double d_ScreenWidth { get; set; } = Application.Current.MainPage.Width;

        /// <summary>
        /// Set by the first tap on a course row so that further taps are ignored. OnAppearing
        /// clears it when the user comes back to this page.
        /// </summary>
        bool b_StopSpam { get; set; }

        /// <summary>
        /// Clearing b_StopSpam here makes course rows tappable again after a pushed detail page is
        /// popped and this page shows again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            b_StopSpam = false;
        }

        /// <summary>
        /// MultiUserIdToLoad 0 loads the logged-in user. A positive id loads that user, with
        /// NameToLoad and PositionToLoad as the labels.
        /// </summary>
        public StatsIndividual(DataManager dataManager, object ParentPage, int MultiUserIdToLoad = 0, string NameToLoad = "", string PositionToLoad = "", bool UserProfile = false) : base(false)
        {

            this.DataManager = dataManager;
            p_ParentPage = ParentPage;

            BackgroundColor = this.DataManager.Options.PageBackground;
            Padding = 0;

            if (this.DataManager.Options.PageBackgroundImageSource != null)
            {
                BackgroundColor = Color.Transparent;
                BackgroundImageSource = this.DataManager.Options.PageBackgroundImageSource;
            }

            Title = "Individual";

            // The title becomes the viewed person's name when the id differs from the logged-in
            // multi user's id. With no multi user it stays "Individual".
            if (dataManager.MultiUser != null)
            {
                if (MultiUserIdToLoad != dataManager.MultiUser.MultiUserId)
                {
                    Title = NameToLoad;
                }
            }

            

            // Stored in fields so that GetProductsUsedCompleted can resume the load after the
            // products have been fetched.
            i_MultiUserIdToLoad = MultiUserIdToLoad;
            s_NameToLoad = NameToLoad;
            s_PositionToLoad = PositionToLoad;

            // Create the main grid
            g_Main = new Grid() { RowSpacing = 2, ColumnSpacing = 0, Padding = 0, BackgroundColor = this.DataManager.Options.PageBackground }; ;

            // Rows 0 and 1 size to their content (nav and summary), and row 2 takes the remaining
            // height for the course list.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Row 3 exists only when there is a multi user. The button code near the end indexes
            // RowDefinitions[3] under the same condition.
            if (dataManager.MultiUser != null)
            {
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            }

            // Add nav buttons
            if (p_ParentPage is Stats)
            {
                // Add the personal nav buttons
                if (dataManager.MultiUser != null)
                {
                    // Goes into row 0, column 0 by default. ScrollNavButtonIntoView and
                    // ChangeMyStatsLabel find it as the first child of the content grid.
                    g_Main.Children.Add(new StatsNavButtons(DataManager, (Stats)p_ParentPage, StatsPage.MyStats));
                }

            } else if(p_ParentPage is StatsDescendantsV2)
            {
                // For a descendants parent, a scrolling row with the viewed person's name and a
                // Timeline link is built instead of StatsNavButtons.
                if(dataManager.MultiUser != null)
                {
                    // Create scrollview so users can see long names on smaller devices
                    ScrollView t_NavScroller = new ScrollView();

                    // The stack is horizontal, so a long name pushes Timeline past the screen edge
                    // instead of wrapping, and the enclosing ScrollView lets the user reach it.
                    var t_NavBarStack = new StackLayout() { HeightRequest = 50, Orientation = StackOrientation.Horizontal };
                    t_NavScroller.Content = t_NavBarStack;

                    g_Main.Children.Add(t_NavScroller);

                    // Create the nav buttons
                    FontLabel t_NameLabel = new FontLabel() { 
                        HorizontalOptions = LayoutOptions.Center, 
                        VerticalOptions = LayoutOptions.Center, 
                        FontSize = this.DataManager.Options.LargeTextSize, 
                        TextColor = this.DataManager.Options.Primary == dataManager.Options.AltPrimary ? this.DataManager.Options.Primary : this.DataManager.Options.AltPrimary, 
                        Text = NameToLoad + " Stats", 
                        FontFamily = this.DataManager.Options.TextFamilyBold, 
                        Margin = new Thickness(10)};

                    t_NavBarStack.Children.Add(t_NameLabel);

                    FontLabel fl_TimelineLabel = new FontLabel() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, FontSize = this.DataManager.Options.LargeTextSize, TextColor = this.DataManager.Options.Secondary, Text = "Timeline", FontFamily = this.DataManager.Options.TextFamilyBold, Margin = new Thickness(10) };

                    t_NavBarStack.Children.Add(fl_TimelineLabel);

                    // Add the click event on the nav
                    fl_TimelineLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                    {
                        Command = new Command(() => {

                            // Dims the label and fades it back over 250 ms as tap feedback. FadeTo
                            // is not awaited, so the navigation below starts at once.
                            fl_TimelineLabel.Opacity = 0.5;
                            fl_TimelineLabel.FadeTo(1, 250);

                            this.DataManager.RecordActivity(34, "Stats - Nav Button - Timeline");

                            // Opens the timeline for the id given to the constructor, not for
                            // i_CurrentMultiUserId.
                            Navigation.PushAsync(new StatsTimeline(dataManager, null, i_MultiUserIdToLoad));
                        })
                    });
                
                }
                
            }

            sl_Name = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Padding = new Thickness(0), Spacing = 0 };

            lbl_Name = new Label { FontSize = this.DataManager.Options.SecondaryTextSize, TextColor = this.DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, LineBreakMode = LineBreakMode.WordWrap, FontAttributes = FontAttributes.None, FontFamily = this.DataManager.Options.TextFamily };

            sl_Name.Children.Add(lbl_Name);

            lbl_Position = new Label { FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, LineBreakMode = LineBreakMode.WordWrap, FontAttributes = FontAttributes.Italic, FontFamily = this.DataManager.Options.TextFamily };

            sl_Name.Children.Add(lbl_Position);

            // Stats Summary

            sl_Summary = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 20};
            // The fixed height of 150 matches the summary card frames. The scroller is placed in
            // row 1 of g_Main just below.
            sv_SummaryScroller = new ScrollView() { HeightRequest = 150, Content = sl_Summary, Padding = new Thickness(0), Margin = new Thickness(20, 0, 20, 5), Orientation = ScrollOrientation.Horizontal, HorizontalScrollBarVisibility = ScrollBarVisibility.Always, AutomationId = "sts_ind_SummaryScroll" };

            // Setup Courses Scroller
            var g_CourseStats = new Grid { RowSpacing = 5 };
            g_CourseStats.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_CourseStats.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            ai_Loading = new ActivityIndicator { Color = this.DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            g_CourseStats.Children.Add(ai_Loading);

            sl_Courses = new StackLayout() { Orientation = StackOrientation.Vertical, Spacing = 2 };
            g_CourseStats.Children.Add(sv_SummaryScroller, 0, 1);
            // Its Scrolled event, wired a few lines down, hides and restores the summary row.
            var sv_CourseScroller = new ScrollView() { Content = sl_Courses, Padding = new Thickness(0, 5, 0, 5) };

            g_Main.Children.Add(sv_SummaryScroller, 0, 1);
            g_Main.Children.Add(sv_CourseScroller, 0, 2);

            sv_CourseScroller.Scrolled += Sv_CourseScroller_Scrolled;

            // Shares row 2 with the course scroller and lbl_NoStatsMsg. All three overlap in one
            // cell, and their visibility decides what shows.
            ai_LoadingCourse = new ActivityIndicator { Color = this.DataManager.Options.ActivityIndicatorColor, IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

            g_Main.Children.Add(ai_LoadingCourse, 0, 2);

            lbl_NoStatsMsg = new Label { Text = "No Stats", IsVisible = false, FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            g_Main.Children.Add(lbl_NoStatsMsg, 0, 2);

            // Row 0 of this grid takes Documents in column 0 and Incidents in column 1.
            var g_Buttons = new Grid { RowSpacing = 0, Padding = new Thickness(3, 0, 3, 3), Margin = new Thickness(5, 0, 5, 5), HorizontalOptions = LayoutOptions.FillAndExpand };

            var btn_Documents = new Button { Text = "Documents", HeightRequest = 45, CornerRadius = 0, FontFamily = this.DataManager.Options.TextFamily, TextColor = dataManager.Options.ButtonText, BackgroundColor = dataManager.Options.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, AutomationId = "sts_ind_DocsButton" };

            // The Documents button is always created and given its click handler, but it only
            // enters the layout when this option is set.
            if (this.DataManager.Options.ShowStatsDocumentButton)
            {
                g_Buttons.Children.Add(btn_Documents);
            }

            btn_Documents.Clicked += (object sender, EventArgs e) => {

                Navigation.PushAsync(new DocumentsList(this.DataManager, null, 0));
            };

            // True only for a multi user whose PositionId is exactly 100. It is one of the
            // conditions that can qualify the user for the incidents button.
            var lastAdmin = dataManager.MultiUser != null && dataManager.MultiUser.PositionId.HasValue && dataManager.MultiUser.PositionId.Value == 100;

            if (dataManager.MultiUser != null)
            {
                // Counts the user's configuration entries with key id 435 and value "1". Any match
                // enables the incidents feature for this user.
                var t_IncidentSettings = (from t in dataManager.MultiUser.GenericConfigMultiLevel where t.Generic_Configuration_Key_Id == 435 && t.Value == "1" select t).Count();

                if(t_IncidentSettings > 0)
                {
                    // By C# precedence this reads as (HasSiteDescendants | lastAdmin) ||
                    // ShowIncidentsButton || (IncidentAdmin has a value equal to 1). Any one of
                    // these shows the button.
                    if(dataManager.MultiUser.HasSiteDescendants | lastAdmin || dataManager.MultiUser.ShowIncidentsButton  || dataManager.MultiUser.IncidentAdmin.HasValue && dataManager.MultiUser.IncidentAdmin.Value == 1)
                    {
                        btn_Incidents = new Button { Text = "Incidents", HeightRequest = 45, CornerRadius = 0, FontFamily = this.DataManager.Options.TextFamily, TextColor = dataManager.Options.ButtonText, BackgroundColor = dataManager.Options.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, AutomationId = "sts_ind_IncidentsButton" };

                        g_Buttons.Children.Add(btn_Incidents, 1, 0);

                        btn_Incidents.Clicked += (object sender, EventArgs e) =>
                        {
                            // Disabled at once so repeated taps cannot push several pages. Each
                            // navigation path below turns it back on.
                            btn_Incidents.IsEnabled = false;

                            // Users without site descendants go straight to their own site's
                            // incidents when they have a SiteId, and to the site picker when they
                            // do not.
                            if (dataManager.MultiUser.HasSiteDescendants == false)
                            {
                                // Work out which site to navigate to
                                if (dataManager.MultiUser.SiteId.HasValue)
                                {
                                    // When the site list is already cached,
                                    // NavigateToIncidentsPage picks the user's own site from it.
                                    if(dataManager.l_Sites.Count > 0)
                                    {
                                        NavigateToIncidentsPage(); // Reuse existing code
                                    }
                                    else
                                    {
                                        // If we don't have a site list call API and get it - this shouldn't really be happening
                                        try
                                        {
                                            // Task.Run(...).Result blocks this click handler until
                                            // the sites call ends. An exception from the call
                                            // arrives wrapped and lands in the catch below.
                                            var (t_Success, t_Sites) = Task.Run(async () => await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET)).Result;
                                            if (t_Success)
                                            {
                                                // Cached on DataManager so that later taps use the
                                                // list directly.
                                                DataManager.l_Sites = t_Sites;
                                                NavigateToIncidentsPage();
                                            }
                                        }
                                        catch
                                        {
                                            DataManager.APIFaultMessage("Misc/Sites");
                                        }
                                        
                                    }
                                    
                                }
                                else
                                {
                                    // The user has no site, so the site picker is shown.
                                    Navigation.PushAsync(new IncidentsSites(dataManager));
                                    Task.Delay(250);
                                    btn_Incidents.IsEnabled = true;
                                    return;
                                }
                            }
                            else
                            {
                                // Users with site descendants always go to the site picker.
                                Navigation.PushAsync(new IncidentsSites(dataManager));
                                Task.Delay(250);
                                btn_Incidents.IsEnabled = true;
                            }
                        };
                    }
                                       
                }

            }

            // Add the buttons if visible
            if (dataManager.MultiUser != null)
            {
                // When no button qualified, row 3 collapses to zero height so the course list gets
                // that space.
                if (g_Buttons.Children.Count > 0)
                {
                    g_Main.Children.Add(g_Buttons, 0, 3);
                }
                else
                {
                    g_Main.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Absolute);
                }
            }

            // Add background image
            if (this.DataManager.Options.PageBackgroundImageSource != null)
            {
                // The background Image is added first so that g_Main draws on top of it. g_Main is
                // made transparent so the image shows through.
                var page_Content = new Grid();

                g_Main.BackgroundColor = Color.Transparent;

                page_Content.Children.Add(new global::Xamarin.Forms.Image { Source = dataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill });
                page_Content.Children.Add(g_Main);

                Content = page_Content;
            }
            else
            {
                Content = g_Main;
            }

            // Start loading
            Task.Run(() => GetData(MultiUserIdToLoad, NameToLoad, PositionToLoad));
        }

        /// <summary>
        /// Either fetches the product list first or loads stats straight away. The product list
        /// must exist because course icons, colours and names are looked up in it.
        /// </summary>
        private async void GetData(int MultiUserIdToLoad, string NameToLoad, string PositionToLoad)
        {
            if(DataManager.l_ProductsUsed.Count == 0)
            {
                // Load ProductsUsed Data
                try
                {
                    // After a successful fetch, GetProductsUsedCompleted stores the list and
                    // starts the stats load itself.
                    var (t_Success, t_ProductsUsed) = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/courses/AllProducts", RequestMethod.GET);

                    if (t_Success == true)
                    {
                        GetProductsUsedCompleted(t_ProductsUsed);
                    }
                }
                catch (Exception)
                {
                    DataManager.APIFaultMessage("courses/AllProducts");
                }
            }
            else
            {
                // A positive id means someone other than the logged-in user. Otherwise the ids and
                // names come from the session.
                if (MultiUserIdToLoad > 0)
                {
                    // Load data for children
                    LoadStats(0, MultiUserIdToLoad, NameToLoad, PositionToLoad);
                }
                else
                {
                    // Load data for logged in user
                    LoadLoggedInUserStats();
                }
            }
            
        }

        /// <summary>
        /// A ScrollY above 170 hides the summary row, and a ScrollY below 1 (back at the top)
        /// restores it. Between the two nothing changes, so scrolling from 200 back to 100 keeps
        /// the summary hidden until the list reaches the top.
        /// </summary>
        void Sv_CourseScroller_Scrolled(object sender, ScrolledEventArgs e)
        {
            if (e.ScrollY > 170)
            {
                sv_SummaryScroller.FadeTo(0, 500);
                // Collapsing the Auto row to zero hands its height to the course list; the fade
                // alone would leave an empty gap.
                g_Main.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
            }
            else if(e.ScrollY < 1)
            {
                sv_SummaryScroller.FadeTo(1, 500);
                g_Main.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
            }
        }

        /// <summary>
        /// Expects DataManager.MultiUser.SiteId to have a value and l_Sites to be loaded. The click
        /// handler checks the SiteId, and .Value would throw without it. Falls back to the site
        /// picker when the user's site is not in the list.
        /// </summary>
        void NavigateToIncidentsPage()
        {
            var t_SelectedSite = DataManager.l_Sites.FirstOrDefault(f => f.SiteId == DataManager.MultiUser.SiteId.Value);

            if(t_SelectedSite != null)
            {
                Navigation.PushAsync(new IncidentsList(DataManager, t_SelectedSite, false));
                Task.Delay(250);
                btn_Incidents.IsEnabled = true;
                return;
            }

            // If for some reason we don't find the site we should show the site screen - it's all we can do
            Navigation.PushAsync(new IncidentsSites(DataManager));
            Task.Delay(250);
            btn_Incidents.IsEnabled = true;
        }

        /// <summary>
        /// Content is a Grid on both constructor paths, so the cast holds. The call does nothing
        /// unless that grid's first child is a StatsNavButtons.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// SingleUser takes precedence for the display name. A nonzero SingleId later selects the
        /// single-user endpoint in CallStatsSingleOrMultiUser. Example: a SingleUser with SingleId
        /// 5 and a MultiUser with id 42 passes (5, 42, ...), and the single path is taken.
        /// </summary>
        void LoadLoggedInUserStats()
        {
            int SingleId = DataManager.SingleUser != null ? DataManager.SingleUser.SingleId : 0;
            int MultiUserId = DataManager.MultiUser != null ? DataManager.MultiUser.MultiUserId : 0;
            string Name = DataManager.SingleUser != null ? DataManager.SingleUser.Firstname + " " + DataManager.SingleUser.Surname : DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
            // An empty string replaces a missing or whitespace-only position.
            string Position = DataManager.MultiUser != null && !(string.IsNullOrWhiteSpace(DataManager.MultiUser.Position)) ? DataManager.MultiUser.Position : "";

            LoadStats(SingleId, MultiUserId, Name, Position);
        }

        #region API Methods
        /// <summary>
        /// Runs on the task that fetched the products. A null result returns early and leaves
        /// l_ProductsUsed empty, so a later page fetches it again.
        /// </summary>
        void GetProductsUsedCompleted(List<ProductsUsed> result)
        {
            try
            {
                if (result == null)
                    return;
                
                // Products list                
                DataManager.l_ProductsUsed = result;

                // Remove inactive - Course Mixing fix
                DataManager.l_ProductsUsed = (DataManager.l_ProductsUsed.Where(w => w.Active)).ToList();

                // With a Stats parent this page shows the logged-in user, so the parent is told
                // the products are ready and the user's own stats load. A positive constructor id
                // loads that user instead.
                if (p_ParentPage is Stats)
                {
                    ((Stats)p_ParentPage).ProductsUsedLoaded();
                    LoadLoggedInUserStats();
                }
                else if (i_MultiUserIdToLoad > 0) 
                {
                    LoadStats(0, i_MultiUserIdToLoad, s_NameToLoad, s_PositionToLoad);
                }

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        #endregion

        /// <summary>
        /// Content is always a Grid here. The label changes only when the first child of that grid
        /// is a StatsNavButtons. The default text is "MY STATS".
        /// </summary>
        internal void ChangeMyStatsLabel(string Name = "MY STATS")
        {
            if(((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).ChangeMyStatsLabel(Name);
            }
        }

        #region LoadStats

        /// <summary>
        /// Both spinners always move together. LoadStats turns them on through the main thread, and
        /// DrawStats and the reset handler turn them off.
        /// </summary>
        private void RunLoaders(bool On)
        {
            ai_Loading.IsVisible = On;
            ai_Loading.IsRunning = On;

            ai_LoadingCourse.IsVisible = On;
            ai_LoadingCourse.IsRunning = On;
        }

        /// <summary>
        /// Loads one user's summary and then their course list. i_CurrentMultiUserId is set first
        /// because the summary URL reads it. Clearing the course list and showing the loaders are
        /// posted to the main thread before any awaiting.
        /// </summary>
        internal async void LoadStats(int SingleId, int MultiUserId, string Name, string Position)
        {
            i_CurrentMultiUserId = MultiUserId;

            Device.BeginInvokeOnMainThread(() =>
            {
                sl_Courses.Children.Clear();
                RunLoaders(true);
                lbl_NoStatsMsg.IsVisible = false;
            });

            try
            {
                // Summary Stats
                string t_Brand;

                // The branding filter is added only when a BrandingId is set. With BrandingId 7
                // and user 42 the URL becomes
                // /v1/stats/IndividualStatsSummary?CurrentMultiUserId=42&BrandingId=7.
                if (DataManager.Options.BrandingId.HasValue == true)
                {
                    t_Brand = "&BrandingId=" + DataManager.Options.BrandingId.Value.ToString();
                }
                else
                {
                    t_Brand = "";
                }

                var (t_Success, t_SummaryStats) = await DataManager.api.CallApiAsync<List<MIRIVONextGenStatsSummary>>(string.Format("/v1/stats/IndividualStatsSummary?CurrentMultiUserId={0}", i_CurrentMultiUserId) + t_Brand, RequestMethod.GET);
                
                // Only a non-empty reply updates the summary. Otherwise the existing cards stay as
                // they are.
                if (t_SummaryStats != null && t_SummaryStats.Count > 0)
                {
                    // Reset here, before the main-thread block below refills it, so the chart does
                    // not collect entries from an earlier load.
                    l_currentSummaryStatus = new List<Status>();
                    // Only the first row of the reply is used.
                    currentSummary = t_SummaryStats[0];

                    // Push back on to UI thread here
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Cleared inside the main-thread block so the old cards go away in the
                        // same pass that adds the new ones.
                        sl_Summary.Children.Clear();

                        // Add summary sections
                        List<string> l_Summary = new List<string>();

                        // The four titles serve both as the switch keys below and as the visible
                        // card headings, so any change here must match the case labels.
                        l_Summary.Add("Summary");
                        l_Summary.Add("Average course completion time");
                        l_Summary.Add("Last log in");
                        l_Summary.Add("Last course accessed");

                        // Loop through fields
                        foreach (string l in l_Summary)
                        {
                            var t_SummaryBackground = new Frame() { HasShadow = false, HeightRequest = 150, WidthRequest = 250, Padding = 5, BackgroundColor = Color.White, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

                            var g_Content = new Grid();

                            t_SummaryBackground.Content = g_Content;

                            switch (l)
                            {
                                case "Summary":
                                    t_SummaryBackground.BackgroundColor = DataManager.Options.StatsSummaryBackground;

                                    g_Content.ColumnDefinitions.Add(new ColumnDefinition() { });
                                    g_Content.ColumnDefinitions.Add(new ColumnDefinition() { });

                                    // Pie chart legend
                                    var t_PieLegend = new StackLayout() { VerticalOptions = LayoutOptions.Center };

                                    var colours = new List<KeyValuePair<string, Color>>
                                    {
                                        new KeyValuePair<string, Color>("Passed", Color.FromHex("#45C7B3")),
                                        new KeyValuePair<string, Color>("Failed", Color.FromHex("#FE5C6A")),
                                        new KeyValuePair<string, Color>("In Progress", Color.FromHex("#9F85F5")),
                                        new KeyValuePair<string, Color>("Not Started", Color.FromHex("#F0F0F0"))
                                    };

                                    // Sum of the four counts. Each Status carries it as Total so
                                    // that the paint handler can turn a count into a share of the
                                    // ring.
                                    int t_Total = currentSummary.NoPassed + currentSummary.Failed + currentSummary.PartComplete + currentSummary.NotStarted;

                                    foreach (KeyValuePair<string, Color> colour in colours)
                                    {
                                        // A 10x10 Button serves as the coloured legend dot.
                                        var t_Circle = new Button() { HeightRequest = 10, WidthRequest = 10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, BackgroundColor = colour.Value };

                                        var t_Label = new FontLabel() { Text = colour.Key, TextColor = DataManager.Options.StatsSummaryText, FontFamily = DataManager.Options.TextFamilyLight, FontSize = 13 };

                                        t_PieLegend.Children.Add(new StackLayout() { Margin = new Thickness(10, 0, 0, 0), Orientation = StackOrientation.Horizontal, Children = { t_Circle, t_Label } });

                                        // Add to status list
                                        var t_Status = new Status()
                                        {
                                            Title = colour.Key,
                                            Colour = colour.Value,
                                            Total = t_Total
                                        };

                                        // Maps each legend title to its count in the summary. The
                                        // titles must match the keys in the colours list above.
                                        switch (colour.Key)
                                        {
                                            case "Passed":
                                                t_Status.Value = currentSummary.NoPassed;
                                                break;

                                            case "Failed":
                                                t_Status.Value = currentSummary.Failed;
                                                break;

                                            case "In Progress":
                                                t_Status.Value = currentSummary.PartComplete;
                                                break;

                                            case "Not Started":
                                                t_Status.Value = currentSummary.NotStarted;
                                                break;
                                        }

                                        l_currentSummaryStatus.Add(t_Status);
                                    }

                                    // Pie chart
                                    g_Content.Children.Add(t_PieLegend, 1, 0);

                                    // Painting happens later in CanvasView_PaintSurface, which
                                    // reads l_currentSummaryStatus when the canvas draws, after
                                    // this loop has filled it. The canvas shares cell 0,0 with the
                                    // percentage label, which sits in the centre of the ring.
                                    var CanvasView = new SKCanvasView();
                                    CanvasView.PaintSurface += CanvasView_PaintSurface;
                                    CanvasView.IgnorePixelScaling = false;
                                    g_Content.Children.Add(CanvasView);

                                    // Percentage complete
                                    float t_Percent_float = ((float)currentSummary.NoPassed * 100) / t_Total;
                                    int t_Percent_int = 0;
                                    if (t_Total > 0)
                                        t_Percent_int = Convert.ToInt32(t_Percent_float);

                                    g_Content.Children.Add(new FontLabel { TextColor = DataManager.Options.StatsSummaryText, FontFamily = DataManager.Options.TextFamilyLight, FormattedText = new FormattedString { Spans = { new Span { Text = t_Percent_int.ToString() + "%\n", FontSize = DataManager.Options.SecondaryTextSize }, new Span { Text = "complete", FontSize = DataManager.Options.SmallTextSize } } }, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(12, 0, 0, 0) });

                                    break;

                                case "Average course completion time":

                                    g_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(35, GridUnitType.Absolute) });
                                    g_Content.RowDefinitions.Add(new RowDefinition() { });

                                    var t_AverageLabel = new FontLabel { Text = l, TextColor = Color.Black, FontFamily = DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0) };
                                    // All three headed cards use this rule. Titles of up to 26
                                    // characters keep SecondaryTextSize, and "Average course
                                    // completion time", at 30 characters, drops by 2 so it fits on
                                    // one line.
                                    if (l.Length <= 26)
                                    {
                                        t_AverageLabel.FontSize = DataManager.Options.SecondaryTextSize;
                                    }
                                    else
                                    {
                                        t_AverageLabel.FontSize = DataManager.Options.SecondaryTextSize - 2;
                                    }
                                    t_AverageLabel.MaxLines = 1;
                                    g_Content.Children.Add(t_AverageLabel);

                                    g_Content.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // Rounded to whole minutes with halves away from zero, so 12.5
                                    // shows as 13.
                                    double t_Time = System.Math.Round(currentSummary.AverageCompletionTime, 0, MidpointRounding.AwayFromZero);

                                    // The label sits in row 1 under the heading, and its -20 top
                                    // margin pulls it up toward the divider line.
                                    g_Content.Children.Add(new FontLabel { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString { Spans = { new Span { Text = t_Time.ToString() + "\n", FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold }, new Span { Text = "minutes", FontSize = DataManager.Options.SmallTextSize, FontFamily = DataManager.Options.TextFamilyLight } } }, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);
                                    break;

                                case "Last log in":

                                    g_Content.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(35, GridUnitType.Absolute) });
                                    g_Content.RowDefinitions.Add(new RowDefinition() { });

                                    var t_LastLoginLabel = new FontLabel { Text = l, TextColor = Color.Black, FontFamily = DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0) };
                                    if (l.Length <= 26)
                                    {
                                        t_LastLoginLabel.FontSize = DataManager.Options.SecondaryTextSize;
                                    }
                                    else
                                    {
                                        t_LastLoginLabel.FontSize = DataManager.Options.SecondaryTextSize - 2;
                                    }

                                    t_LastLoginLabel.MaxLines = 1;

                                    g_Content.Children.Add(t_LastLoginLabel);

                                    g_Content.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // A null result leaves both spans empty, so the card shows
                                    // only its heading.
                                    DateTime? t_LastLogin = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(currentSummary.LastLogin);
                                   
                                    // The day and short month name go on the first line, with the
                                    // year below in the smaller font.
                                    g_Content.Children.Add(new FontLabel { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, FormattedText = new FormattedString { Spans = { new Span { Text = ((t_LastLogin.HasValue) ? (t_LastLogin.Value.ToString("dd MMM") + "\n") : ("")), FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold }, new Span { Text = ((t_LastLogin.HasValue) ? (t_LastLogin.Value.ToString("yyyy")) : ("")), FontSize = DataManager.Options.SmallTextSize, FontFamily = DataManager.Options.TextFamilyLight } } }, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);

                                    break;

                                case "Last course accessed":

                                    g_Content.RowDefinitions.Add(new RowDefinition(){ Height = new GridLength(35, GridUnitType.Absolute) });
                                    g_Content.RowDefinitions.Add(new RowDefinition() { });

                                    var t_LastCourseLabel = new FontLabel { Text = l, TextColor = Color.Black, FontFamily = DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0) };
                                    if (l.Length <= 26)
                                    {
                                        t_LastCourseLabel.FontSize = DataManager.Options.SecondaryTextSize;
                                    }
                                    else
                                    {
                                        t_LastCourseLabel.FontSize = DataManager.Options.SecondaryTextSize - 2;
                                    }

                                    t_LastCourseLabel.MaxLines = 1;
                                    g_Content.Children.Add(t_LastCourseLabel);

                                    g_Content.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // With a matching product, the card shows the product icon
                                    // beside the course name. Without one it shows the name alone.
                                    // In both cases the name comes from currentSummary.
                                    var t_ProductsUsed = DataManager.l_ProductsUsed;
                                    Bravatec.Xamarin.Forms.ProductsUsed t_Selected = t_ProductsUsed?.FirstOrDefault(f => f.ProductId == currentSummary.ProductId);

                                    if (t_Selected != null)
                                    {
                                        var t_CourseNameGrid = new Grid();

                                        t_CourseNameGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(80, GridUnitType.Absolute) });
                                        t_CourseNameGrid.ColumnDefinitions.Add(new ColumnDefinition() { });

                                        t_CourseNameGrid.Children.Add(new CachedImage { Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(t_Selected.IconUrl), WidthRequest = 60, HeightRequest = 60, DownsampleWidth = 60, DownsampleHeight = 60, DownsampleToViewSize = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(20, 0, 0, 0) });

                                        t_CourseNameGrid.Children.Add(new FontLabel { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, FormattedText = new FormattedString { Spans = { new Span { Text = currentSummary.LastCourseAccessed, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamilyBold } } }, Margin = new Thickness(0, -20, 0, 0) }, 1, 0);

                                        g_Content.Children.Add(t_CourseNameGrid, 0, 1);

                                    }
                                    else
                                    {
                                        g_Content.Children.Add(new FontLabel { TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, FormattedText = new FormattedString { Spans = { new Span { Text = currentSummary.LastCourseAccessed, FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold } } }, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);
                                    }
                                    break;
                            }

                            // Add to scroller
                            sl_Summary.Children.Add(t_SummaryBackground);
                        }

                    });

                }

                // The course list is requested in both the try and the catch path, so a failed
                // summary still loads the per-course rows.
                Task.Run(() =>
                {
                    CallStatsSingleOrMultiUser(SingleId, MultiUserId);
                });
                
            }
            catch
            {
                Task.Run(() =>
                {
                    CallStatsSingleOrMultiUser(SingleId, MultiUserId);
                });
            }
        }

        /// <summary>
        /// Draws the ring chart. Each Status becomes an arc with a 30-pixel stroke, starting at -90
        /// degrees (the top, since Skia measures angles clockwise from the positive x axis), and
        /// each arc continues where the previous one ended.
        /// </summary>
        void CanvasView_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            var t_Info = e.Info;
            SKCanvas t_Canvas = e.Surface.Canvas;

            t_Canvas.Clear();

            float t_Radius;
            SKRect t_ArcRect;
            t_Radius = 45f;
            var t_Offset = 35;
            // The arc rectangle is inset 35 pixels on the left, 25 on the right and 45 at top and
            // bottom, measured in the canvas pixels from e.Info. This leaves room for the thick
            // stroke.
            t_ArcRect = new SKRect(t_Offset, t_Radius, t_Info.Width - (t_Offset - 10), t_Info.Height - t_Radius);

            float startAngle = -90f;

            
            foreach (var status in l_currentSummaryStatus)
            {
                float t_SweepAngle_Start = startAngle;
                // The sweep is the entry's share of 360 degrees. startAngle accumulates, so a
                // first sweep of 108 moves the next arc's start from -90 to 18.
                float t_SweepAngle_Value = 360 * (status.Value / status.Total);
                float t_SweepAngle = t_SweepAngle_Value;

                startAngle = startAngle + t_SweepAngle_Value;

                // The Stroke style draws the outline of each arc, which makes a ring instead of
                // filled wedges.
                SKPaint t_Fill = new SKPaint() { Style = SKPaintStyle.Stroke, Color = status.Colour.ToSKColor(), StrokeWidth = 30 };

                using (SKPath path = new SKPath())
                {
                    path.AddArc(t_ArcRect, t_SweepAngle_Start, t_SweepAngle);

                    t_Canvas.DrawPath(path, t_Fill);
                }
            }

        }

        /// <summary>
        /// A positive SingleId takes priority over MultiUserId. When both are 0, nothing is
        /// requested.
        /// </summary>
        private async void CallStatsSingleOrMultiUser(int SingleId, int MultiUserId)
        {
            if (SingleId > 0)
            {
                // The single-user endpoint takes no id, so the server decides whose stats to
                // return. A null reply makes the loop in GetSingleStatsCompleted throw, and that
                // method reports the exception through GenericFaultHandling.
                var (t_Success, t_SingleStats) = await DataManager.api.CallApiAsync<List<MIRIVOSingleUserStatsResult>>("/v1/stats/SingleStatsSummary", RequestMethod.GET);

                // Push back onto UI thread
                GetSingleStatsCompleted(t_SingleStats);
            }
            else if (MultiUserId > 0)
            {
                try
                {
                    string t_Brand;

                    if (DataManager.Options.BrandingId.HasValue == true)
                    {
                        t_Brand = "&BrandingId=" + DataManager.Options.BrandingId.Value.ToString();
                    }
                    else
                    {
                        t_Brand = "";
                    }

                    // With user 42 and BrandingId 7 this requests
                    // /v1/stats/MultiUserStatsIndividual?MultiUserId=42&BrandingId=7. Without a
                    // BrandingId the suffix is empty.
                    var (t_Success, t_MultiUserStats) = await DataManager.api.CallApiAsync<MultiUserStatsIndividual>(string.Format("/v1/stats/MultiUserStatsIndividual?MultiUserId={0}{1}", MultiUserId, t_Brand), RequestMethod.GET);

                    if (t_MultiUserStats != null)
                    {
                        // Stored before GetMultiUserStatsCompleted runs because its filter reads
                        // both lists.
                        l_UserValidProducts = t_MultiUserStats.l_UserValidProducts;
                        l_GroupedCourses = t_MultiUserStats.l_GroupedCourses;

                        // Push back onto UI thread
                        GetMultiUserStatsCompleted(t_MultiUserStats.l_QueryResult);
                    }

                }
                catch(Exception f)
                {
                    f.ToString();
                }
            }
        }

        /// <summary>
        /// Maps each single-user result to a CourseStat with MultiUserId 0 and CustomCourse false.
        /// The colour and icon come from the matching product, or stay empty strings when there is
        /// none. DrawStats does the main-thread work itself.
        /// </summary>
        void GetSingleStatsCompleted(List<MIRIVOSingleUserStatsResult> l)
        {
            try
            {
                l_CourseStats = new List<CourseStat>();

                foreach (MIRIVOSingleUserStatsResult s in l)
                {
                    string t_Colour = "";
                    string t_IconUrl = "";

                    var t_Selected = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == s.ProductId);
                    if (t_Selected != null)
                    {
                        t_Colour = t_Selected.Colour;
                        t_IconUrl = t_Selected.IconUrl;
                    }

                    l_CourseStats.Add(new CourseStat()
                    {
                        ActionDate = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.ActionDate),
                        TotalAttempts = s.Attempts,
                        PagesComplete = s.PageCount,
                        PercentPagesComplete = s.PercentPagesComplete,
                        PercentQuestionsCorrect = s.PercentQuestionsCorrect,
                        TotalCorrect = s.Correct,
                        DaysSinceOnline = Convert.ToInt32(s.DaysSinceOnline.ToString()),
                        FirstTransaction = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.FirstTransactionDate),
                        MultiUserId = 0,
                        ProductId = s.ProductId,
                        SingleId = s.SingleId,
                        LastQuestion = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.LastQuestionDate),
                        PassPercent = s.PassPercent,
                        Product = s.Description,
                        TotalQuestions = s.TotalQuestions,
                        TotalPages = s.TotalPages,
                        ProductColourHex = t_Colour,
                        ProductIconUrl = t_IconUrl,
                        CourseTime = s.CourseTime,
                        ExamTime = s.ExamTime,
                        CustomCourse = false
                    });

                }

                // Push back onto UI thread
                DrawStats(l_CourseStats);

            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }

        }

        /// <summary>
        /// Builds l_CourseStats from the multi-user results through three filters in turn: a
        /// product entry must exist, the product must be valid for the user unless the course is
        /// custom, and the grouped-course rule must pass. DrawStats then draws whatever survives,
        /// including an empty list.
        /// </summary>
        void GetMultiUserStatsCompleted(List<MIRIVOMultiUserStatsResult> l)
        {
            try
            {
                l_CourseStats = new List<CourseStat>();

                if (l != null && l.Count > 0)
                {
                    foreach (MIRIVOMultiUserStatsResult s in l)
                    {
                        ProductsUsed t_ProductsUsed = null; ;

                        // Custom records are matched on CustomCourseId, because their ProductId is
                        // compared against that field instead of against ProductId.
                        if (s.RecordType == "Custom")
                        {
                            t_ProductsUsed = DataManager.l_ProductsUsed.FirstOrDefault(f => f.CustomCourseId == s.ProductId);
                        }
                        else
                        {
                            t_ProductsUsed = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == s.ProductId);
                        }
                        

                        // Records without a product entry are dropped, since the icon and colour
                        // come from that entry.
                        if (t_ProductsUsed != null)
                        {
                            // Custom courses skip the valid-products check.
                            if (s.RecordType == "Custom" || (l_UserValidProducts != null && l_UserValidProducts.Any(a => a.ProductId == s.ProductId)))
                            {
                                // Example: given a group with Link_Id 5 and Object_Id 9, product 5
                                // is hidden and product 9 is shown. A product that is in no group
                                // is shown.
                                if (!(l_GroupedCourses.Any(a => a.Link_Id == s.ProductId)) || (l_GroupedCourses.Any(a => a.Object_Id == s.ProductId)))
                                {
                                    l_CourseStats.Add(new CourseStat()
                                    {
                                        ActionDate = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.ActionDate),
                                        DaysSinceOnline = Convert.ToInt32(s.DaysSinceOnline.ToString()),
                                        FirstTransaction = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.FirstTransactionDate),
                                        LastQuestion = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(s.LastQuestionDate),
                                        MultiUserId = s.MultiUserId,
                                        PagesComplete = s.PageCount,
                                        PassPercent = s.PassPercent,
                                        PercentPagesComplete = s.PercentPagesComplete,
                                        PercentQuestionsCorrect = s.PercentQuestionsCorrect,
                                        Product = s.Description,
                                        ProductId = s.ProductId,
                                        SingleId = 0,
                                        TotalAttempts = s.Attempts,
                                        TotalCorrect = s.Correct,
                                        TotalPages = s.TotalPages,
                                        TotalQuestions = s.TotalQuestions,
                                        ProductColourHex = t_ProductsUsed != null ? t_ProductsUsed.Colour : "",
                                        ProductIconUrl = t_ProductsUsed != null ? t_ProductsUsed.IconUrl : "",
                                        CourseTime = s.CourseTime,
                                        ExamTime = s.ExamTime,
                                        CustomCourse = (s.RecordType == "Custom" ? true : false),
                                        CurrentStatus = s.CurrentStatus
                                    });
                                }

                            }
                        }

                    }

                }

                // DrawStats posts to the main thread again itself, so this outer post only adds
                // one more hop.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Push back onto UI thread
                    DrawStats(l_CourseStats);
                });

            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }

        }

        /// <summary>
        /// Reads the image bytes from the finished async call. An empty array is stored as null, so
        /// the image is set only when bytes exist.
        /// </summary>
        void GetUserImageCompleted(IAsyncResult result)
        {

            try
            {
                DataManager.MultiUser.RewardCardImage = DataManager.DataAccess.GetList<byte>(result).ToArray();

                if (DataManager.MultiUser.RewardCardImage.Length == 0)
                {

                    DataManager.MultiUser.RewardCardImage = null;

                }

                if (DataManager.MultiUser.RewardCardImage != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The factory builds a new MemoryStream over the same array each time
                        // Xamarin.Forms asks for the stream.
                        img.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DataManager.MultiUser.RewardCardImage));
                        b_ImageLoaded = true;
                    });

                }

            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }

        }

        #endregion

        #region Draw Stats
        /// <summary>
        /// Rebuilds the course list on the main thread, whatever thread calls it. Rows are sorted
        /// by product name. Each row is a four-column grid: a 50-unit icon, the name taking the
        /// remaining width, 60 units for the percentage or Reset button, and 40 units for the
        /// status icon.
        /// </summary>
        void DrawStats(List<CourseStat> StatsList)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                sl_Courses.Children.Clear();

                if (StatsList.Count > 0)
                {
                    lbl_NoStatsMsg.IsVisible = false;

                    // Rows are added while the list is invisible and are faded in together once
                    // all are in place.
                    sl_Courses.Opacity = 0;

                    foreach (var cs in StatsList.OrderBy(o => o.Product))
                    {
                        Grid g_Stat = new Grid() { BackgroundColor = Color.White, HeightRequest = 50, Padding = 0, ColumnSpacing = 3, AutomationId = "sts_ind_Grid" };

                        g_Stat.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });

                        g_Stat.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

                        g_Stat.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });

                        g_Stat.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) });

                        g_Stat.Children.Add(new CachedImage { Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(cs.ProductIconUrl), WidthRequest = 44, HeightRequest = 44, DownsampleWidth = 44, DownsampleHeight = 44, DownsampleToViewSize = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });

                        // <Percentages>
                        double Percent = cs.PercentPagesComplete.HasValue ? cs.PercentPagesComplete.Value : 0;

                        // A pass on the questions overrides page progress. Questions correct at or
                        // above the pass mark show 100% even when pages lag. If either value is
                        // null the override does not apply.
                        if (cs.PercentQuestionsCorrect >= cs.PassPercent && cs.PercentQuestionsCorrect != null && cs.PassPercent != null)
                            Percent = 100;
                        // </Percentages>

                        g_Stat.Children.Add(new FontLabel { Text = cs.Product, FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.DarkText, VerticalOptions = LayoutOptions.Center, FontSize = this.DataManager.Options.PrimaryTextSize, Margin = new Thickness(5, 0, 0, 0) }, 1, 0);

                        // Math.Round with AwayFromZero turns 66.5 into 67. The int round trip
                        // keeps the text free of decimals.
                        Label t_PercentageLabel = new Label { Text = int.Parse(Math.Round(Percent, 0, MidpointRounding.AwayFromZero).ToString()).ToString() + "%", FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = this.DataManager.Options.PrimaryTextSize };

                        // ClassId holds the product id as text so that Btn_Reset_Clicked can find
                        // this row's CourseStat and product.
                        Button t_ResetButton = new Button
                        {
                            ClassId = cs.ProductId.ToString(),
                            Text = "Reset",
                            BackgroundColor = Color.FromHex("F0F0F0"),
                            FontFamily = this.DataManager.Options.TextFamilyBold,
                            TextColor = this.DataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            HeightRequest = 38,
                            WidthRequest = 52,
                            FontSize = ((Device.RuntimePlatform == Device.iOS) ? (13) : (12)), // to allow the iphone 6 to show the text correctly
                            AutomationId = "sts_ind_ResetButton"
                        };

                        // Reset appears only when the viewer is a multi user looking at someone
                        // else's row and that course's status is Fail or Failed. Every other case
                        // shows the percentage.
                        if (DataManager.MultiUser != null)
                        {
                            if (cs.MultiUserId != DataManager.MultiUser.MultiUserId)
                            {
                                if (new string[] { "Fail", "Failed" }.Contains(cs.CurrentStatus) || new string[] { "Fail", "Failed" }.Contains(cs.CourseStatus))
                                {
                                    g_Stat.Children.Add(t_ResetButton, 2, 0);
                                }
                                else
                                {
                                    g_Stat.Children.Add(t_PercentageLabel, 2, 0);
                                }
                            }
                            else
                            {
                                g_Stat.Children.Add(t_PercentageLabel, 2, 0);
                            }
                        }
                        else
                        {
                            g_Stat.Children.Add(t_PercentageLabel, 2, 0);
                        }

                        t_ResetButton.Clicked += Btn_Reset_Clicked;

                        CachedImage t_Completion = new CachedImage { Source = null, WidthRequest = 25, HeightRequest = 25, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center, DownsampleHeight = 25, DownsampleWidth = 25, DownsampleToViewSize = true };
                        // Pass or Complete gets a tick and Fail or Failed gets the failed icon.
                        // Any other status leaves column 3 empty.
                        if (new string[] { "Pass", "Complete" }.Contains(cs.CurrentStatus) || new string[] { "Pass", "Complete" }.Contains(cs.CourseStatus))
                        {
                            t_Completion.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.tick2.png");
                        }
                        else if (new string[] { "Fail", "Failed" }.Contains(cs.CurrentStatus) || new string[] { "Fail", "Failed" }.Contains(cs.CourseStatus))
                        {
                            t_Completion.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FailedCourseIcon.png");
                        }

                        if (t_Completion.Source != null)
                        {
                            Frame t_CompletionFrame = new Frame() { BackgroundColor = this.DataManager.Options.Transparent, Content = t_Completion, HasShadow = false, Padding = new Thickness(0, 0, 10, 0) };
                            g_Stat.Children.Add(t_CompletionFrame, 3, 0);
                        }
                        
                        sl_Courses.Children.Add(g_Stat);

                        // The first tap sets b_StopSpam and opens the detail page. Later taps
                        // return early until OnAppearing clears the flag.
                        g_Stat.GestureRecognizers.Add(new TapGestureRecognizer()
                        {
                            Command = new Command((x) => {
                                if (b_StopSpam == true)
                                    return;

                                b_StopSpam = true;

                                g_Stat.Opacity = 0.5;
                                g_Stat.FadeTo(1, 250);

                                this.DataManager.RecordActivity(34, "Stats - Individual Stats - Selected " + (cs.CustomCourse ? "CustomCourseId:" : "ProductId:") + cs.ProductId.ToString());

                                Navigation.PushAsync(new StatsIndividualDetail(this.DataManager, cs, lbl_Name.Text));

                                    
                            })
                        });

                    }

                    // Fades in all the rows added above at once. The spinners stop only after
                    // every row is in place.
                    sl_Courses.FadeTo(1, 250);

                    RunLoaders(false);

                }
                else
                {
                    // Within this class, lbl_NoStatsMsg's text is set only in the constructor, so
                    // this check passes and the spinners stop.
                    lbl_NoStatsMsg.IsVisible = true;

                    if (lbl_NoStatsMsg.Text == "No Stats")
                    {
                        RunLoaders(false);
                    }
                }

            });

        }

        /// <summary>
        /// Runs on the main thread and blocks it on the API call through Task.Run(...).Result.
        /// Scorm is true when the product has a ScormLaunchUrl. Since bools format as True or
        /// False, an example URL is
        /// /v1/stats/ResetFailedCourse?MultiUserId=42&amp;ProductId=17&amp;Scorm=True&amp;CustomCourse=False.
        /// </summary>
        void Btn_Reset_Clicked(object sender, EventArgs e)
        {
            Button btn_Sender = (Button)sender;

            var pu_Scorm = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId.ToString() == btn_Sender.ClassId && f.ScormLaunchUrl != null);
            var cs_Clicked = l_CourseStats.FirstOrDefault(f => f.ProductId.ToString() == btn_Sender.ClassId);

            RunLoaders(true);

            // Disabled so that the same reset is not sent twice from this row.
            btn_Sender.IsEnabled = false;

            try
            {
                var (t_Success, t_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<bool>(string.Format("/v1/stats/ResetFailedCourse?MultiUserId={0}&ProductId={1}&Scorm={2}&CustomCourse={3}", cs_Clicked.MultiUserId, cs_Clicked.ProductId, pu_Scorm != null, cs_Clicked.CustomCourse), RequestMethod.DELETE)).Result;

                // A transport failure and a false result both show the generic message.
                if (t_Success && t_Result)
                {
                    DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                    RunLoaders(false);
                }
                else
                {
                    DisplayAlert("Oops", "Something went wrong", "OK");
                    RunLoaders(false);
                }
            }
            catch
            {
                // Any exception, including one wrapped by .Result, stops the spinners and shows
                // the API fault message.
                RunLoaders(false);

                DataManager.APIFaultMessage("Stats/ResetFailedCourse");
            }

        }

        /// <summary>
        /// Shows the same success alert as Btn_Reset_Clicked on the main thread and stops the
        /// spinners. The IAsyncResult is not read.
        /// </summary>
        void CourseResetCompleted(IAsyncResult result)
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                    RunLoaders(false);
                });
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }
        #endregion
    }
}
