/*
 * Builds a statistics screen for the signed-in user, or for another multi user chosen by id, as
 * one Grid. The constructor lays out a horizontally scrolling row of summary cards, a vertical
 * list of per-course rows and an optional button bar, then starts GetData. GetData fills the
 * shared product cache on DataManager if it is empty, and then calls LoadStats. LoadStats fetches
 * the summary, which feeds the Skia pie chart through l_currentSummaryStatus, and then fetches
 * either single-user or multi-user course results. Those results are turned into CourseStat items,
 * and DrawStats renders them on the main thread. Tapping a row opens the detail page, and the
 * Reset button sends a PUT request for a failed course.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using SkiaSharp;
using static SkiaSharp.Views.Forms.Extensions;


namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    /// <summary>
    /// A Grid that is also its own root layout (g_Main refers to this). It has three rows: summary
    /// cards in row 1, the course list plus its spinner and empty message in row 2, and a 50-unit
    /// button bar in row 3 that exists only when a multi user is logged in.
    /// </summary>
    public class DrawMyStats : Grid
    {
        private DataManager DataManager;
        private object p_ParentPage;
        Label lbl_Name;
        Label lbl_Position;
        Label lbl_NoStatsMsg;

        StackLayout sl_Courses;
        StackLayout sl_Name;
        StackLayout sl_Summary;

        string s_NameToLoad = "";
        String s_PositionToLoad = "";
        /// <summary>
        /// Set only by GetUserImageCompleted, after img has been given the reward card image.
        /// </summary>
        bool b_ImageLoaded;

        Button btn_ViewProfile;
        Image img;

        ActivityIndicator ai_Loading;
        ActivityIndicator ai_LoadingCourse;

        int i_CurrentMultiUserId;
        int i_MultiUserIdToLoad;
        /// <summary>
        /// Used with Interlocked.Exchange as a 0/1 flag so that two overlapping taps on course rows
        /// cannot both navigate to the detail page.
        /// </summary>
        private int _isBusy;

        Button btn_Incidents;
        ScrollView sv_SummaryScroller;

        Grid g_Main;
        /// <summary>
        /// Holds the first summary record returned by the most recent successful summary request.
        /// </summary>
        MIRIVONextGenStatsSummary currentSummary = new MIRIVONextGenStatsSummary();
        /// <summary>
        /// Pie slices drawn by CanvasView_PaintSurface. LoadStats replaces the list and then fills
        /// it with four entries, in the order Passed, Failed, In Progress, Not Started.
        /// </summary>
        List<Status> l_currentSummaryStatus = new List<Status>();


        /// <summary>
        /// Group links from the multi-user stats response. A course whose id appears only as a
        /// Link_Id here is left out of the list.
        /// </summary>
        List<GenericLink> l_GroupedCourses = new List<GenericLink>();
        /// <summary>
        /// Products the multi user is allowed to see. Only these, plus custom courses, become rows
        /// in GetMultiUserStatsCompleted.
        /// </summary>
        List<MultiUserProds> l_UserValidProducts = new List<MultiUserProds>();

        /// <summary>
        /// Field initializers run before the constructor body, so this reads the main page width at
        /// the moment the control is created.
        /// </summary>
        double d_ScreenWidth = Application.Current.MainPage.Width;

        /// <summary>
        /// The most recently built course rows. Btn_Reset_Clicked looks up the clicked course in
        /// this list by product id.
        /// </summary>
        List<CourseStat> l_CourseStats = new List<CourseStat>();


        /// <summary>
        /// Create draws a grid of the courses stats for the user on their phone.
        /// </summary>
        /// <param name="dataManager">reference to dataManager object</param>
        public DrawMyStats(DataManager dataManager, object ParentPage, int MultiUserIdToLoad = 0, string NameToLoad = "", string PositionToLoad = "", bool UserProfile = false)
        {
            // Stored before anything else because every later step reads Options, MultiUser and
            // the api from it.
            DataManager = dataManager;
            p_ParentPage = ParentPage;
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;

            // The id, name and position are stored in fields so GetProductsUsedCompleted can still
            // load the requested user once the products fetch completes.
            i_MultiUserIdToLoad = MultiUserIdToLoad;
            s_NameToLoad = NameToLoad;
            s_PositionToLoad = PositionToLoad;

            // Aliases the control itself, so every g_Main row and child belongs to this Grid.
            g_Main = this;
            g_Main.RowSpacing = 2;
            g_Main.ColumnSpacing = 0;
            g_Main.Padding = 0;
            g_Main.BackgroundColor = DataManager.Options.PageBackground;

            // Rows 0 and 1 size to their content, and row 2 (the course list) takes the remaining
            // height.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // Row 3 is created only here. Everything that later reads RowDefinitions[3] sits
            // behind the same MultiUser check, so that index exists whenever it is used.
            if (dataManager.MultiUser != null)
            {
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            }

            // sl_Name groups the name label above the italic position label.
            sl_Name = new StackLayout { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Orientation = StackOrientation.Vertical, Padding = 0, Spacing = 0 };
            lbl_Name = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamily, LineBreakMode = LineBreakMode.WordWrap, TextColor = this.DataManager.Options.DarkText, FontAttributes = FontAttributes.None };
            sl_Name.Children.Add(lbl_Name);

            lbl_Position = new Label { HorizontalOptions = LayoutOptions.Start, FontSize = this.DataManager.Options.PrimaryTextSize, TextColor = this.DataManager.Options.DarkText, LineBreakMode = LineBreakMode.WordWrap, FontAttributes = FontAttributes.Italic, FontFamily = this.DataManager.Options.TextFamily };
            sl_Name.Children.Add(lbl_Position);

            // The summary cards are laid out side by side, 20 units apart, inside the horizontal
            // scroller below.
            sl_Summary = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 20 };

            // A fixed height of 150 matches the 150-high card frames that LoadStats puts in
            // sl_Summary.
            sv_SummaryScroller = new ScrollView
            {
                Content = sl_Summary,
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                HeightRequest = 150,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(20, 0, 20, 5),
                AutomationId = "sts_ind_SummaryScroll"
            };

            // A two-row helper grid that holds ai_Loading and the summary scroller. The scroller
            // is then placed again in g_Main row 1 below.
            Grid g_Top = new Grid { RowSpacing = 5 };
            g_Top.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Top.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            ai_Loading = new ActivityIndicator { IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = this.DataManager.Options.ActivityIndicatorColor };

            g_Top.Children.Add(ai_Loading);
            sl_Courses = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 2 };
            g_Top.Children.Add(sv_SummaryScroller, 0, 1);
            // The course list scrolls vertically, and its Scrolled handler collapses or restores
            // the summary row.
            var sv_CourseScroller = new ScrollView { Content = sl_Courses, Padding = new Thickness(0, 5, 0, 5) };
            g_Main.Children.Add(sv_SummaryScroller, 0, 1);
            g_Main.Children.Add(sv_CourseScroller, 0, 2);
            sv_CourseScroller.Scrolled += Sv_CourseScroller_Scrolled;

            // This spinner and lbl_NoStatsMsg share row 2 with the course scroller, overlaying the
            // list while it loads or when it is empty.
            ai_LoadingCourse = new ActivityIndicator { IsVisible = true, IsRunning = true, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Color = this.DataManager.Options.ActivityIndicatorColor };
            g_Main.Children.Add(ai_LoadingCourse, 0, 2);
            
            // DrawStats tests this exact text before it stops the loaders for an empty result.
            lbl_NoStatsMsg = new Label { Text = "No Stats", IsVisible = false, FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamily, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, TextColor = this.DataManager.Options.AlternativeTextOnDarkBackground };

            g_Main.Children.Add(lbl_NoStatsMsg, 0, 2);
            // Button bar for row 3. No column definitions are declared, so adding children at
            // columns 0 and 1 creates the columns implicitly.
            Grid gDocs = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(3, 0, 3, 3),
                Margin = new Thickness(5, 0, 5, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var btnDocs = new Button
            {
                Text = "Documents",
                HeightRequest = 45,
                CornerRadius = 0,
                FontSize = dataManager.Options.PrimaryTextSize,
                TextColor = dataManager.Options.ButtonText,
                BackgroundColor = dataManager.Options.Primary,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "sts_ind_DocsButton"
            };
            // Pushes the documents list without awaiting it, passing null and 0 as its extra
            // arguments.
            btnDocs.Clicked += (sender, e2) => { Navigation.PushAsync(new DocumentsList(DataManager, null, 0)); };

            // True only when a multi user is logged in and their PositionId has the value 100.
            bool b_MultiUserPositionId = (dataManager.MultiUser != null) && (dataManager.MultiUser.PositionId.HasValue && dataManager.MultiUser.PositionId.Value == 100);

            if (dataManager.MultiUser != null)
            {
                // The Incidents button is considered only when a multi-level generic configuration
                // entry with key id 435 has the value "1".
                if (dataManager.MultiUser.GenericConfigMultiLevel.Where(t => t.Generic_Configuration_Key_Id == 435 && t.Value == "1").Count() > 0)
                {
                    // Any one of these is enough: the user has site descendants, the position
                    // check above passed, the user's ShowIncidentsButton flag is set, or
                    // IncidentAdmin equals 1.
                    if (dataManager.MultiUser.HasSiteDescendants || b_MultiUserPositionId || dataManager.MultiUser.ShowIncidentsButton || (dataManager.MultiUser.IncidentAdmin.HasValue && dataManager.MultiUser.IncidentAdmin.Value == 1))
                    {
                        btn_Incidents = new Button { Text = "Incidents", HeightRequest = 45, CornerRadius = 0, FontSize = dataManager.Options.PrimaryTextSize, TextColor = dataManager.Options.ButtonText, BackgroundColor = dataManager.Options.Primary, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, AutomationId = "sts_ind_IncidentsButton" };

                        btn_Incidents.Clicked += (sender, e) =>
                        {
                            // Disabled first so that repeated taps cannot stack navigations. Each
                            // navigation branch below enables it again.
                            btn_Incidents.IsEnabled = false;

                            // If not manager we ahve to find or get the site
                            if (!dataManager.MultiUser.HasSiteDescendants)
                            {
                                // A user without site descendants goes straight to their own
                                // site's incidents when a SiteId is set. The site list is loaded
                                // first if the shared cache is empty.
                                if (dataManager.MultiUser.SiteId.HasValue)
                                {
                                    if (dataManager.l_Sites.Count > 0)
                                    {
                                        NavigateToIncidentsPage();
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Runs the async call on the thread pool and blocks on
                                            // Result until it finishes. Any exception surfaces
                                            // through Result and is handled by the catch below.
                                            var result = Task.Run(async () =>
                                            {
                                                return await DataManager.api.CallApiAsync<List<Site_View>>("/v1/misc/Sites", RequestMethod.GET);
                                            }).Result;
                                            var success = result.Item1;
                                            var sites = result.Item2;

                                            // The shared site cache is filled and navigation
                                            // happens only when the call reports success.
                                            if (success) { DataManager.l_Sites = sites; NavigateToIncidentsPage(); }
                                        }
                                        catch
                                        {
                                            // Reports the failure using the endpoint name.
                                            DataManager.APIFaultMessage("Misc/Sites");
                                        }
                                    }
                                }
                                else
                                {
                                    // With no SiteId, the user is sent to the site picker page.
                                    Navigation.PushAsync(new IncidentsSites(dataManager));
                                    Task.Delay(250);
                                    btn_Incidents.IsEnabled = true;
                                }
                            }
                            else
                            {
                                // Users with site descendants always get the site picker so they
                                // can choose among several sites.
                                Navigation.PushAsync(new IncidentsSites(dataManager));
                                Task.Delay(250);
                                btn_Incidents.IsEnabled = true;
                            }
                        };
                    }
                }
            }

            // Adds the bar only for multi users: Documents in column 0 when the option allows it,
            // and Incidents in column 1 when the checks above created the button.
            if (dataManager.MultiUser != null)
            {
                if (dataManager.Options.ShowStatsDocumentButton)
                {
                    gDocs.Children.Add(btnDocs, 0, 0);
                }
                if (btn_Incidents != null)
                {
                    gDocs.Children.Add(btn_Incidents, 1, 0);
                }

                if (gDocs.Children.Count > 0)
                {
                    g_Main.Children.Add(gDocs, 0, 3);
                }
                else
                {
                    // With neither button present, row 3 is collapsed to zero height, so no empty
                    // 50-unit strip remains.
                    g_Main.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Absolute);
                }
            }

            // Get the data
            GetData(MultiUserIdToLoad, NameToLoad, PositionToLoad);


        }

        /// <summary>
        /// Called from the constructor as async void. When l_ProductsUsed is empty, the products
        /// are fetched first because the course rows and summary card take their icons and colours
        /// from that cache; otherwise stats are loaded at once.
        /// </summary>
        private async void GetData(int MultiUserIdToLoad, string NameToLoad, string PositionToLoad)
        {
            // An empty shared product cache triggers a fresh fetch. Once the cache has been
            // filled, later instances skip the fetch.
            if (DataManager.l_ProductsUsed.Count == 0)
            {
               
                // After a fresh product fetch, GetProductsUsedCompleted loads stats for the given
                // multi user id, or for the logged-in user when none was given.
                var result = await DataManager.api.CallApiAsync<List<ProductsUsed>>("/v1/courses/AllProducts", RequestMethod.GET);
                var success = result.Item1;
                var productsUsed = result.Item2;
                // If the call fails, GetProductsUsedCompleted is not reached and no stats load is
                // started from here.
                if (success)
                {
                    GetProductsUsedCompleted(productsUsed);
                }

                 
            }
            else
            {
                // A positive id means another multi user's stats were requested. These are loaded
                // with SingleId 0, so CallStatsSingleOrMultiUser takes the multi-user path.
                if (MultiUserIdToLoad > 0)
                {
                    LoadStats(0, MultiUserIdToLoad, NameToLoad, PositionToLoad);
                }
                else
                {
                    LoadLoggedInUserStats();                    
                } 
            }

        }

        /// <summary>
        /// Hides the summary cards once the course list has scrolled far enough, and shows them
        /// again only at the very top. Positions from 1 to 170 leave the current state unchanged,
        /// so small scrolls do not make the cards flicker.
        /// </summary>
        private void Sv_CourseScroller_Scrolled(object sender, ScrolledEventArgs e)
        {
            // Fades the scroller out over 500 ms. The row height is set to zero right away,
            // because FadeTo is not awaited.
            if (e.ScrollY > 170)
            {
                sv_SummaryScroller.FadeTo(0, 500);
                g_Main.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Absolute);
            }

            else if (e.ScrollY < 1)
            {
                sv_SummaryScroller.FadeTo(1, 500);
                g_Main.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Auto);
            }
        }

        /// <summary>
        /// Opens the incidents list for the logged-in user's own site when it is in l_Sites;
        /// otherwise it falls back to the site picker. It reads SiteId.Value, so callers reach it
        /// only after checking SiteId.HasValue.
        /// </summary>
        private void NavigateToIncidentsPage()
        {
            // Matches the site by the user's SiteId; FirstOrDefault returns null when there is no
            // match.
            var site = DataManager.l_Sites.FirstOrDefault(f => f.SiteId == DataManager.MultiUser.SiteId.Value);

            if (site != null)
            {
                Navigation.PushAsync(new IncidentsList(DataManager, site));
                Task.Delay(250);
                btn_Incidents.IsEnabled = true;
            }
            else
            {
                Navigation.PushAsync(new IncidentsSites(DataManager));
                Task.Delay(250);
                btn_Incidents.IsEnabled = true;
            }
        }

        /// <summary>
        /// Passes the device width to the StatsNavButtons control when it is this grid's first
        /// child; otherwise it does nothing.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// Builds the arguments for LoadStats from whichever session object is set. A single user
        /// takes priority for the name, and an unset user contributes id 0.
        /// </summary>
        private void LoadLoggedInUserStats()
        {
            // Get the stats of the currently logged in user. 
            int SingleId = DataManager.SingleUser != null ? DataManager.SingleUser.SingleId : 0;
            int MultiUserId = DataManager.MultiUser != null ? DataManager.MultiUser.MultiUserId : 0;
            
            // The name is the first name and surname joined by one space, taken from SingleUser
            // when present and otherwise from MultiUser.
            string Name = DataManager.SingleUser != null ? DataManager.SingleUser.Firstname + " " + DataManager.SingleUser.Surname : DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
            // The position is empty unless a multi user with a non-blank Position is logged in.
            string Position = DataManager.MultiUser != null && !String.IsNullOrWhiteSpace(DataManager.MultiUser.Position) ? DataManager.MultiUser.Position : "";
            LoadStats(SingleId, MultiUserId, Name, Position);
        }

        /// <summary>
        /// Caches the fetched products, keeping only active ones, and then loads stats for the
        /// requested user or the logged-in user. A null result leaves the cache untouched and loads
        /// nothing.
        /// </summary>
        private void GetProductsUsedCompleted(List<ProductsUsed> result)
        {
            try
            {
                if (result == null) return;

                DataManager.l_ProductsUsed = result;
                // Inactive products are dropped, so later icon and colour lookups match only
                // active products.
                DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();

                // The load is queued on the main thread because LoadStats clears and rebuilds
                // views.
                if (i_MultiUserIdToLoad > 0)
                {
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        LoadStats(0, i_MultiUserIdToLoad, s_NameToLoad, s_PositionToLoad);
                    });
                    
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadLoggedInUserStats();
                    });
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Shows and runs both spinners together, or hides and stops them together.
        /// </summary>
        private void RunLoaders(bool On)
        {
            ai_Loading.IsVisible = On;
            ai_Loading.IsRunning = On;

            ai_LoadingCourse.IsVisible = On;
            ai_LoadingCourse.IsRunning = On;
        }
        /// <summary>
        /// Load the uses stats based on an individual or multi user
        /// </summary>
        /// <param name="SingleId">individual ID</param>
        /// <param name="MultiUserId">multi user ID</param>
        /// <param name="Name">the name of the person</param>
        /// <param name="Position">the position of the person</param>
        internal async void LoadStats(int SingleId, int MultiUserId, string Name, string Position)
        {
            // Records which multi user is displayed, clears the previous course rows, and starts
            // the spinners before any request goes out.
            i_CurrentMultiUserId = MultiUserId;
            sl_Courses.Children.Clear();

            RunLoaders(true);

            lbl_NoStatsMsg.IsVisible = false;

            try
            {
                // Adds an optional query fragment; for example, BrandingId 4 gives
                // "&BrandingId=4", and no BrandingId gives an empty string.
                string Branding = DataManager.Options.BrandingId.HasValue ? $"&BrandingId={DataManager.Options.BrandingId.Value.ToString()}" : "";

                // The summary request passes the logged-in MultiUser's id as CurrentMultiUserId,
                // not the MultiUserId argument, so it expects DataManager.MultiUser to be set.
                var result = await DataManager.api.CallApiAsync<List<MIRIVONextGenStatsSummary>>($"/v1/stats/IndividualStatsSummary?CurrentMultiUserId={DataManager.MultiUser.MultiUserId}" + Branding, RequestMethod.GET);
                var l = result.Item2;

                // A null or empty response leaves the existing summary cards and chart data as
                // they are. Only the first record is used.
                if (l?.Count > 0)
                {
                    l_currentSummaryStatus = new List<Status>();
                    // The new list is assigned here but filled inside the main-thread block below,
                    // and the pie chart reads it when it paints.
                    currentSummary = l[0];

                    // The cards are rebuilt on the main thread, and sl_Summary is cleared first so
                    // that repeated loads do not add duplicate cards.
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        sl_Summary.Children.Clear();
                        List<string> summaryStat = new List<string>();
                        summaryStat.Add("Summary");
                        summaryStat.Add("Average course completion time");
                        summaryStat.Add("Last log in");
                        summaryStat.Add("Last course accessed");

                        // One 250 by 150 frame is built for each title, in list order; the switch
                        // below fills each frame's grid according to the title.
                        foreach (var s in summaryStat)
                        {
                            // White by default. The Summary case overrides the colour with the
                            // configured summary background.
                            var frame = new Frame { WidthRequest = 250, HeightRequest = 150, Padding = 5, BackgroundColor = Color.White, HasShadow = false, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

                            var grid = new Grid();
                            frame.Content = grid;

                            switch (s)
                            {
                                case "Summary":
                                    frame.BackgroundColor = this.DataManager.Options.StatsSummaryBackground;
                                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                                    var statsCollection = new StackLayout { VerticalOptions = LayoutOptions.Center };

                                    var statColours = new List<KeyValuePair<string, Color>>();
                                    statColours.Add(new KeyValuePair<string, Color>("Passed", Color.FromHex("#45C7B3")));
                                    statColours.Add(new KeyValuePair<string, Color>("Failed", Color.FromHex("#FE5C6A")));
                                    statColours.Add(new KeyValuePair<string, Color>("In Progress", Color.FromHex("#9F85F5")));
                                    statColours.Add(new KeyValuePair<string, Color>("Not Started", Color.FromHex("#F0F0F0")));
                                    // The total of all four counts becomes the denominator for
                                    // every pie slice and for the percentage label.
                                    var total = l[0].NoPassed + l[0].Failed + l[0].PartComplete + l[0].NotStarted;

                                    foreach (var colour in statColours)
                                    {
                                        var colourbox = new Button { HeightRequest = 10, WidthRequest = 10, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, BackgroundColor = colour.Value };
                                        var labelStat = new FontLabel { Text = colour.Key, TextColor = this.DataManager.Options.StatsSummaryText, FontFamily = this.DataManager.Options.TextFamilyLight, FontSize = this.DataManager.Options.PrimaryTextSize };
                                        statsCollection.Children.Add(new StackLayout { Margin = new Thickness(10, 0, 0, 0), Orientation = StackOrientation.Horizontal, Children = { colourbox, labelStat } });
                                        // Each legend entry also becomes a pie slice with the same
                                        // title and colour. The switch below picks that slice's
                                        // count from the summary record.
                                        var statStatus = new Status { Title = colour.Key, Colour = colour.Value, Total = total };

                                        switch (colour.Key)
                                        {
                                            case ("Passed"):
                                                {
                                                    statStatus.Value = l[0].NoPassed;
                                                    break;
                                                }
                                            case ("Failed"):
                                                {
                                                    statStatus.Value = l[0].Failed;
                                                    break;
                                                }
                                            case ("In Progress"):
                                                {
                                                    statStatus.Value = l[0].PartComplete;
                                                    break;
                                                }
                                            case ("Not Started"):
                                                {
                                                    statStatus.Value = l[0].NotStarted;
                                                    break;
                                                }
                                        }

                                        // Four slices are added in total, one per legend colour,
                                        // in the order the canvas draws them.
                                        l_currentSummaryStatus.Add(statStatus);
                                    }

                                    grid.Children.Add(statsCollection, 1, 0);
                                    // The pie chart goes in column 0 (the default) with the legend
                                    // in column 1. It draws from l_currentSummaryStatus whenever
                                    // its surface is painted.
                                    var canvasView = new SkiaSharp.Views.Forms.SKCanvasView();
                                    canvasView.PaintSurface += CanvasView_PaintSurface;
                                    canvasView.IgnorePixelScaling = false;

                                    grid.Children.Add(canvasView);
                                    // For example, 13 passed out of a total of 40 gives 32.5. A
                                    // total of 0 gives NaN, which is why the conversion below is
                                    // guarded.
                                    var passedPercent = (float)(l[0].NoPassed * 100) / total;
                                    var stat = 0;
                                    // Convert.ToInt32 rounds halves to even, so 32.5 shows as 32.
                                    // Skipping the conversion when the total is zero avoids
                                    // converting NaN, which would throw, and leaves the label at
                                    // 0%.
                                    if (total > 0)
                                    {
                                        stat = System.Convert.ToInt32(passedPercent);
                                    }


                                    var statPercent = new FontLabel { TextColor = this.DataManager.Options.StatsSummaryText, FontFamily = this.DataManager.Options.TextFamilyLight, FormattedText = new FormattedString { Spans = { new Span { Text = stat.ToString() + "%" + "\n", FontSize = this.DataManager.Options.SecondaryTextSize }, new Span { Text = "complete", FontSize = this.DataManager.Options.SmallTextSize } } }, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(12, 0, 0, 0) };

                                    grid.Children.Add(statPercent);

                                    break;
                                case "Average course completion time":

                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Absolute) });
                                    grid.RowDefinitions.Add(new RowDefinition { });
                                    // Each of the other three cards uses the same layout: a
                                    // 35-unit title row with a one-unit grey rule at its bottom
                                    // edge, and the value in row 1.
                                    grid.Children.Add(new FontLabel { Text = s, TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0), FontSize = this.DataManager.Options.SecondaryTextSize, MaxLines = 1 });
                                    grid.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // Set avg time
                                    var avgTime = Math.Round(l[0].AverageCompletionTime, 0, MidpointRounding.AwayFromZero);

                                    // The average is rounded with halves away from zero, so 12.5
                                    // shows as "13" with "minutes" beneath it.
                                    grid.Children.Add(new FontLabel { FormattedText = new FormattedString { Spans = { new Span { Text = avgTime.ToString() + "\n", FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamilyBold }, new Span { Text = "minutes", FontSize = this.DataManager.Options.SmallTextSize, FontFamily = this.DataManager.Options.TextFamilyLight } } }, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);

                                    break;
                                case "Last log in":

                                    // This returns a nullable value. When it has no value, both
                                    // spans below are empty, so the card shows only its title.
                                    var ll = Bravatec.Xamarin.Forms.HelperMethods.GetMirivoDateTime(l[0].LastLogin);

                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Absolute) });
                                    grid.RowDefinitions.Add(new RowDefinition { });
                                    grid.Children.Add(new FontLabel { Text = s, TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0), FontSize = this.DataManager.Options.SecondaryTextSize, MaxLines = 1 });
                                    grid.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // Set Last Login
                                    grid.Children.Add(new FontLabel { FormattedText = new FormattedString { Spans = { new Span { Text = ll.HasValue ? ll.Value.ToString("dd MMM") + "\n" : "", FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamilyBold }, new Span { Text = ll.HasValue ? ll.Value.ToString("yyyy") : "", FontSize = this.DataManager.Options.SmallTextSize, FontFamily = this.DataManager.Options.TextFamilyLight } } }, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);

                                    break;
                                case "Last course accessed":

                                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Absolute) });
                                    grid.RowDefinitions.Add(new RowDefinition { });
                                    grid.Children.Add(new FontLabel { Text = s, TextColor = Color.Black, FontFamily = this.DataManager.Options.TextFamilyBold, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = new Thickness(12, 0, 0, 0), FontSize = this.DataManager.Options.SecondaryTextSize, MaxLines = 1 });
                                    grid.Children.Add(new BoxView { BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(0, 0, 0, 0), HeightRequest = 1 });

                                    // Get image if exists
                                    var matchedProduct = this.DataManager.l_ProductsUsed?.FirstOrDefault(f => f.ProductId == l[0].ProductId);

                                    // The icon appears only when the summary's ProductId matches a
                                    // product in the active-product cache. Otherwise the course
                                    // name is shown alone in a larger font.
                                    if (matchedProduct != null)
                                    {
                                        var imageGrid = new Grid();
                                        // An 80-unit column holds the 60 by 60 icon, and the rest
                                        // of the width holds the course name.
                                        imageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
                                        imageGrid.ColumnDefinitions.Add(new ColumnDefinition());

                                        // The icon is downsampled to 60 by 60 on load, which keeps
                                        // the cached bitmap small.
                                        var iconImage = new FFImageLoading.Forms.CachedImage();
                                        iconImage.Source = Bravatec.Xamarin.Forms.HelperMethods.GetUrl(matchedProduct.IconUrl);
                                        iconImage.WidthRequest = 60;
                                        iconImage.HeightRequest = 60;
                                        iconImage.DownsampleWidth = 60;
                                        iconImage.DownsampleHeight = 60;
                                        iconImage.DownsampleToViewSize = true;
                                        iconImage.HorizontalOptions = LayoutOptions.Center;
                                        iconImage.VerticalOptions = LayoutOptions.Center;
                                        iconImage.Margin = new Thickness(20, 0, 0, 0);

                                        imageGrid.Children.Add(iconImage);

                                        imageGrid.Children.Add(new FontLabel { FormattedText = new FormattedString { Spans = { new Span { Text = l[0].LastCourseAccessed, FontSize = this.DataManager.Options.PrimaryTextSize, FontFamily = this.DataManager.Options.TextFamilyBold } } }, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, -20, 0, 0) }, 1, 0);

                                        grid.Children.Add(imageGrid, 0, 1);
                                    }
                                    else
                                    {
                                        grid.Children.Add(new FontLabel { FormattedText = new FormattedString { Spans = { new Span { Text = l[0].LastCourseAccessed, FontSize = this.DataManager.Options.SecondaryTextSize, FontFamily = this.DataManager.Options.TextFamilyBold } } }, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, Margin = new Thickness(0, -20, 0, 0) }, 0, 1);
                                    }

                                    break;
                            }

                            // Each finished card is appended in turn, so the cards appear left to
                            // right in summaryStat order.
                            sl_Summary.Children.Add(frame);

                        }
                    });
                }

                // The course list is requested whether or not a summary came back. The catch below
                // makes the same call, so a failed summary still loads the list.
                CallStatsSingleOrMultiUser(SingleId, MultiUserId);
            }
            catch
            {
                CallStatsSingleOrMultiUser(SingleId, MultiUserId);
            }

        }

        /// <summary>
        /// Draws the summary as a ring of arcs. Each slice's sweep is 360 degrees times its Value
        /// over Total, starting at -90 degrees (the top), and each arc begins where the previous
        /// one ended.
        /// </summary>
        private void CanvasView_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
            var canvas = e.Surface.Canvas;

            // Clearing first erases the previous ring, so a repaint does not draw over old arcs.
            canvas.Clear();
            SKRect rect;
            var paddingVertical = 45f;
            var paddingLeft = 35f;
            // The ring sits 45 units from the top and bottom, 35 from the left and 25 from the
            // right. For example, a 300 by 150 surface gives a rectangle from (35, 45) to (275,
            // 105). Because IgnorePixelScaling is false, Info reports pixels.
            rect = new SKRect(paddingLeft, paddingVertical, e.Info.Width - (paddingLeft - 10), e.Info.Height - paddingVertical);
            float startAngle = -90;

            foreach (var point in l_currentSummaryStatus)
            {
                var sweepAngleStart = startAngle;
                // The sweep is the slice's share of Total. A slice with Value 0 adds no arc and
                // does not move the start of the next one.
                var sweepAngle = 360 * (float)(point.Value / point.Total);
                var sweepAngleFinish = sweepAngle;

                // Advances the running start angle so the next slice begins where this one ends.
                startAngle = startAngle + sweepAngle;
                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = point.Colour.ToSKColor(),
                    StrokeWidth = 30
                };
                using (SKPath path = new SKPath())
                {
                    // AddArc takes a start angle and a sweep length. The 30-unit stroke turns each
                    // arc into a band of the ring.
                    path.AddArc(rect, sweepAngleStart, sweepAngleFinish);
                    canvas.DrawPath(path, paint);
                }

            }
        }

        /// <summary>
        /// Chooses the course stats request. A positive SingleId wins and loads the signed-in
        /// individual's stats; otherwise a positive MultiUserId loads that user's stats. With both
        /// at zero, no request is made.
        /// </summary>
        private async void CallStatsSingleOrMultiUser(int SingleId, int MultiUserId)
        {
            // The single-user endpoint takes no id in its path, so it returns stats for the
            // session making the call.
            if (SingleId > 0)
            {
                var result = await DataManager.api.CallApiAsync<List<MIRIVOSingleUserStatsResult>>("/v1/stats/SingleStatsSummary", RequestMethod.GET);
                var statsResult = result.Item2;
                GetSingleStatsCompleted(statsResult);
            }
            else if (MultiUserId > 0)
            {
                try
                {
                    // Uses the same optional BrandingId fragment as the summary request.
                    var Branding = DataManager.Options.BrandingId.HasValue ? $"&BrandingId={DataManager.Options.BrandingId.Value.ToString()}" : "";
                    // Blocks on the thread pool call until the result arrives. Any exception comes
                    // out through Result into the catch below, which ignores it.
                    var result = Task.Run(async () => {
                        return await DataManager.api.CallApiAsync<MultiUserStatsIndividual>($"/v1/stats/MultiUserStatsIndividual?MultiUserId={MultiUserId}{Branding}", RequestMethod.GET);
                    }).Result;

                    var stats = result.Item2;
                    // A null payload leaves the previous filter lists and rows unchanged.
                    if (stats != null) 
                    {
                        // Both filter lists must be stored before GetMultiUserStatsCompleted runs,
                        // because it reads them while choosing rows.
                        l_UserValidProducts = stats.l_UserValidProducts;
                        l_GroupedCourses = stats.l_GroupedCourses;
                        GetMultiUserStatsCompleted(stats.l_QueryResult);
                    }

                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
            }
        }

        /// <summary>
        /// This is callback method when getting MIRIVO stats.
        /// This method draws the grid list of the users stats and adds them to the sl_Courses stack
        /// </summary>
        /// <param name="l"></param>
        private void GetSingleStatsCompleted(List<MIRIVOSingleUserStatsResult> l)
        {
            // The previous rows are discarded, so Btn_Reset_Clicked only finds courses from the
            // latest load.
            l_CourseStats = new List<CourseStat>();
            try
            {
                // Every single-user result becomes a row. Unlike the multi-user path, there is no
                // product or group filtering here.
                foreach (var q in l)
                {
                    // A course with no matching active product still gets a row, with an empty
                    // colour and icon URL.
                    var image = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == q.ProductId);

                    l_CourseStats.Add(new CourseStat
                    {
                        ActionDate = HelperMethods.GetMirivoDateTime(q.ActionDate),
                        TotalAttempts = q.Attempts,
                        PagesComplete = q.PageCount,
                        PercentPagesComplete = q.PercentPagesComplete,
                        PercentQuestionsCorrect = q.PercentQuestionsCorrect,
                        TotalCorrect = q.Correct,
                        DaysSinceOnline = int.Parse(q.DaysSinceOnline.ToString()),
                        FirstTransaction = HelperMethods.GetMirivoDateTime(q.FirstTransactionDate),
                        MultiUserId = 0,
                        ProductId = q.ProductId,
                        SingleId = q.SingleId,
                        LastQuestion = HelperMethods.GetMirivoDateTime(q.LastQuestionDate),
                        PassPercent = q.PassPercent,
                        Product = q.Description,
                        TotalQuestions = q.TotalQuestions,
                        TotalPages = q.TotalPages,
                        ProductColourHex = image != null ? image.Colour : "",
                        ProductIconUrl = image != null ? image.IconUrl : "",
                        CourseTime = q.CourseTime,
                        ExamTime = q.ExamTime,
                        CustomCourse = false,
                    });
                }

                // DrawStats marshals to the main thread itself, so this callback can run from any
                // thread.
                DrawStats(l_CourseStats);

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }       
        
        /// <summary>
        /// Converts multi-user results into course rows, keeping a result only when it passes three
        /// filters in order: a matching product exists, the course is custom or among
        /// l_UserValidProducts, and it is not hidden by grouping. An empty or null list draws an
        /// empty list, which shows the "No Stats" message.
        /// </summary>
        private void GetMultiUserStatsCompleted(List<MIRIVOMultiUserStatsResult> l)
        {
            try
            {
                // The previous rows are discarded, so the reset lookup and the drawn list stay in
                // step.
                l_CourseStats = new List<CourseStat>();


                if (l != null && l.Count > 0)
                {
                    foreach (var q in l)
                    {


                        // Get image.

                        var image = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == q.ProductId);

                        // Custom courses are matched by CustomCourseId instead, because for them
                        // ProductId holds the custom course id.
                        if (q.RecordType == "Custom")
                        {
                            image = DataManager.l_ProductsUsed.FirstOrDefault(f => f.CustomCourseId == q.ProductId);
                        }


                        // Results with no matching active product are dropped entirely.
                        if (image != null)
                        {
                            // Course stat            
                            if (q.RecordType == "Custom" || (l_UserValidProducts != null && l_UserValidProducts.Any(a => a.ProductId == q.ProductId)))
                            {
                                // A course is kept unless it appears as a Link_Id in some group
                                // and never as an Object_Id. For example, with one link whose
                                // Object_Id is 5 and Link_Id is 7, course 5 is shown and course 7
                                // is hidden.
                                if (!l_GroupedCourses.Any(a => a.Link_Id == q.ProductId) || l_GroupedCourses.Any(a => a.Object_Id == q.ProductId))
                                {
                                    // MultiUserId comes from the result; DrawStats compares it
                                    // with the logged-in user to decide whether to offer Reset.
                                    l_CourseStats.Add(new CourseStat
                                    {
                                        ActionDate = HelperMethods.GetMirivoDateTime(q.ActionDate),
                                        DaysSinceOnline = int.Parse(q.DaysSinceOnline.ToString()),
                                        FirstTransaction = HelperMethods.GetMirivoDateTime(q.FirstTransactionDate),
                                        LastQuestion = HelperMethods.GetMirivoDateTime(q.LastQuestionDate),
                                        MultiUserId = q.MultiUserId,
                                        PagesComplete = q.PageCount,
                                        PassPercent = q.PassPercent,
                                        PercentPagesComplete = q.PercentPagesComplete,
                                        PercentQuestionsCorrect = q.PercentQuestionsCorrect,
                                        Product = q.Description,
                                        ProductId = q.ProductId,
                                        SingleId = 0,
                                        TotalAttempts = q.Attempts,
                                        TotalCorrect = q.Correct,
                                        TotalPages = q.TotalPages,
                                        TotalQuestions = q.TotalQuestions,
                                        ProductColourHex = image != null ? image.Colour : "",
                                        ProductIconUrl = image != null ? image.IconUrl : "",
                                        CourseTime = q.CourseTime,
                                        ExamTime = q.ExamTime,
                                        CustomCourse = q.RecordType == "Custom",
                                        CurrentStatus = q.CurrentStatus
                                    });
                                }

                            }
                        }


                    }

                }
                // Called even when nothing passed the filters, so the list is cleared and the
                // empty message shown.
                DrawStats(l_CourseStats);

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }


        /// <summary>
        /// Reads the reward card image bytes from an asynchronous data-access result and shows them
        /// in img on the main thread.
        /// </summary>
        private void GetUserImageCompleted(System.IAsyncResult result)
        {
            try
            {
                // The bytes are stored on the shared MultiUser, so the image stays available after
                // this control is gone.
                DataManager.MultiUser.RewardCardImage = DataManager.DataAccess.GetList<byte>(result, false, null).ToArray();

                // Test if there was no image    
                if (DataManager.MultiUser.RewardCardImage.Length == 0)
                {
                    // An empty array is stored as null, so later code only has to test for null to
                    // know there is no image.
                    DataManager.MultiUser.RewardCardImage = null;

                }

                if (DataManager.MultiUser.RewardCardImage != null)
                {
                    // img is a view, so its source is set on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The stream factory creates a new MemoryStream each time the image source
                        // opens it.
                        img.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DataManager.MultiUser.RewardCardImage));
                        b_ImageLoaded = true;
                    });
                }
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }

        }

        /// <summary>
        /// Rebuilds the course list on the main thread, one row per CourseStat sorted by product
        /// name. With no rows, it shows the empty message instead.
        /// </summary>
        private void DrawStats(List<CourseStat> StatsList)
        {
            // All view changes go through the main thread because callers may run on thread pool
            // threads.
            Device.BeginInvokeOnMainThread(() =>
            {
                sl_Courses.Children.Clear();
                // With rows to show, the message is hidden and the list starts fully transparent,
                // then fades in once every row has been added.
                if (StatsList.Count > 0)
                {
                    lbl_NoStatsMsg.IsVisible = false;
                    sl_Courses.Opacity = 0;
                    // Display them                
                    foreach (var cs in StatsList.OrderBy(o => o.Product))
                    {
                        // Each row has four columns: 50 units for the icon, a star column for the
                        // name, 60 units for the percentage or Reset button, and 40 units for the
                        // status icon.
                        Grid g_Stat = new Grid
                        {
                            ColumnDefinitions =
                                {
                                    new ColumnDefinition{Width = new GridLength(50, GridUnitType.Absolute)},
                                    new ColumnDefinition{ Width = new GridLength(2, GridUnitType.Star)},
                                    new ColumnDefinition{ Width = new GridLength(60, GridUnitType.Absolute)},
                                    new ColumnDefinition{Width = new GridLength(40, GridUnitType.Absolute) }
                                },
                            BackgroundColor = Color.White,
                            HeightRequest = 50,
                            Padding = 0,
                            ColumnSpacing = 3,
                            AutomationId = "sts_ind_Grid"
                        };

                        // The product icon is downsampled to 44 by 44. An empty ProductIconUrl is
                        // still passed to GetUrl.
                        FFImageLoading.Forms.CachedImage iconImage = new FFImageLoading.Forms.CachedImage
                        {
                            Source = HelperMethods.GetUrl(cs.ProductIconUrl),
                            WidthRequest = 44,
                            HeightRequest = 44,
                            DownsampleWidth = 44,
                            DownsampleHeight = 44,
                            DownsampleToViewSize = true,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        };

                        g_Stat.Children.Add(iconImage);

                        // A missing page percentage counts as 0.
                        double percentComplete = cs.PercentPagesComplete.HasValue ? cs.PercentPagesComplete.Value : 0;

                        // Reaching the pass mark overrides page progress. For example, pages at 40
                        // with 85 percent correct against a pass mark of 80 shows 100%.
                        if (cs.PercentQuestionsCorrect >= cs.PassPercent)
                        {
                            percentComplete = 100;
                        }

                        g_Stat.Children.Add(new FontLabel { Text = cs.Product, FontFamily = this.DataManager.Options.TextFamily, TextColor = this.DataManager.Options.DarkText, VerticalOptions = LayoutOptions.Center, FontSize = this.DataManager.Options.PrimaryTextSize, Margin = new Thickness(5, 0, 0, 0) }, 1, 0);
                        // Rounds halves away from zero, so 66.5 shows as "67%".
                        Label statPercent = new Label { Text = (int.Parse(Math.Round(percentComplete, 0, MidpointRounding.AwayFromZero).ToString())).ToString() + "%", TextColor = this.DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, FontSize = this.DataManager.Options.PrimaryTextSize };

                        // ClassId holds the product id as text. This is how Btn_Reset_Clicked
                        // finds the course for the button that was clicked.
                        var btnReset = new Button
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
                            FontSize = Device.RuntimePlatform == Device.iOS ? 13 : 12,
                            AutomationId = "sts_ind_ResetButton"
                        };

                        // Reset appears in place of the percentage only when a multi user is
                        // logged in, the row belongs to a different multi user, and either status
                        // field reads "Fail" or "Failed".
                        if (this.DataManager.MultiUser != null &&
                            cs.MultiUserId != this.DataManager.MultiUser.MultiUserId &&
                            (new string[] { "Fail", "Failed" }.Contains(cs.CurrentStatus) || new string[] { "Fail", "Failed" }.Contains(cs.CourseStatus)))
                        {
                            g_Stat.Children.Add(btnReset, 2, 0);
                        }
                        else
                        {
                            g_Stat.Children.Add(statPercent, 2, 0);
                        }

                        // The handler is attached on every row, but only fires for rows where the
                        // button was actually added to the grid.
                        btnReset.Clicked += Btn_Reset_Clicked;

                        FFImageLoading.Forms.CachedImage assessmentImage = new FFImageLoading.Forms.CachedImage
                        {
                            Source = null,
                            WidthRequest = 25,
                            HeightRequest = 25,
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            DownsampleHeight = 25,
                            DownsampleWidth = 25,
                            DownsampleToViewSize = true,

                        };

                        // A tick is shown for "Pass" or "Complete" in either status field, and the
                        // failed icon for "Fail" or "Failed". Any other status leaves the fourth
                        // column empty.
                        if (new string[] { "Pass", "Complete" }.Contains(cs.CurrentStatus) || new string[] { "Pass", "Complete" }.Contains(cs.CourseStatus))
                        {
                            assessmentImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.tick2.png");
                        }
                        else if (new string[] { "Fail", "Failed" }.Contains(cs.CurrentStatus) || new string[] { "Fail", "Failed" }.Contains(cs.CourseStatus))
                        {
                            assessmentImage.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.FailedCourseIcon.png");
                        }

                        // The frame is added only when an icon was chosen; its right padding of 10
                        // keeps the icon off the row edge.
                        if (assessmentImage.Source != null)
                        {
                            var iconFrame = new Frame { BackgroundColor = this.DataManager.Options.Transparent, Content = assessmentImage, Padding = new Thickness(0, 0, 10, 0), HasShadow = false };
                            g_Stat.Children.Add(iconFrame, 3, 0);
                        }

                        sl_Courses.Children.Add(g_Stat);

                        // Tapping a row records the activity and opens the detail page for that
                        // course, passing the current text of lbl_Name.
                        g_Stat.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = new Command(x =>
                            {
                                // If another tap already holds the flag, this tap is ignored.
                                if (Interlocked.Exchange(ref _isBusy, 1) != 0)
                                    return;

                                try
                                {
                                    // Dimming the row and fading it back over 250 ms gives visible
                                    // feedback for the tap.
                                    g_Stat.Opacity = 0.5;
                                    g_Stat.FadeTo(1, 250);
                                    //Log - Record Activity
                                    DataManager.RecordActivity((int)Bravatec.Xamarin.Forms.ActivityLog.StatsIndSelect, "Stats - Individual Stats - Selected " + (cs.CustomCourse ? "CustomCourseId:" : "ProductId:") + cs.ProductId.ToString());

                                    // The detail page receives this row's CourseStat, captured by
                                    // the lambda.
                                    Navigation.PushAsync(new StatsIndividualDetail(DataManager, cs, lbl_Name.Text));
                                }
                                finally
                                {
                                    // The flag is cleared in finally, so an exception while
                                    // navigating does not block later taps.
                                    Interlocked.Exchange(ref _isBusy, 0);
                                }

                                return;
                            })
                        });
                    }

                    // The list fades in and the spinners stop only after every row is in place.
                    sl_Courses.FadeTo(1, 250);
                    RunLoaders(false);
                }
                else
                {
                    // For an empty result, the message is shown over the course area.
                    lbl_NoStatsMsg.IsVisible = true;
                    // The spinners are stopped only while the label still reads "No Stats".
                    if (lbl_NoStatsMsg.Text == "No Stats")
                    {
                        RunLoaders(false);
                    }
                }
            });
        }

        /// <summary>
        /// Asks the server to reset a failed course for the row's multi user, then shows the
        /// outcome as an alert on the parent page. p_ParentPage must be a Page for the cast to
        /// work.
        /// </summary>
        private void Btn_Reset_Clicked(object sender, EventArgs e)
        {
            Button btn_Sender = (Button)sender;

            // The request is flagged as SCORM when an active product with this id has a
            // ScormLaunchUrl.
            var pu_Scorm = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId.ToString() == btn_Sender.ClassId && f.ScormLaunchUrl != null);
            //- if pu_scorm is null or false then it's not an scorm

            var cs_Clicked = l_CourseStats.FirstOrDefault(f => f.ProductId.ToString() == btn_Sender.ClassId);

            // Run the loader now so it shows.
            RunLoaders(true);
            // The button is disabled for the rest of this call and is not re-enabled here; a new
            // DrawStats creates fresh buttons.
            btn_Sender.IsEnabled = false;

            try
            {
                // Blocks until the PUT request returns. Any exception reaches the catch below
                // through Result.
                var result = Task.Run(async () => 
                {
                    // Sends the row's multi user id, product id, the SCORM flag and the
                    // custom-course flag as query values.
                    return await DataManager.api.CallApiAsync<bool>($"/v1/stats/ResetFailedCourse?MultiUserId={cs_Clicked.MultiUserId}&ProductId={cs_Clicked.ProductId}&Scorm={Convert.ToString(pu_Scorm != null)}&CustomCourse={cs_Clicked.CustomCourse}", RequestMethod.PUT);
                }).Result;

                var success = result.Item1;
                var value = result.Item2;

                // Success needs both a successful call and a true value in the response; anything
                // else shows the generic error alert.
                if(success && value)
                {
                    ((Page)p_ParentPage).DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                    RunLoaders(false);
                }
                else
                {
                    ((Page)p_ParentPage).DisplayAlert("Oops", "Something went wrong", "OK");
                    RunLoaders(false);
                }
            }
            catch
            {
                // The spinners are stopped before the fault message, so they do not keep running
                // after a failed call.
                RunLoaders(false);
                DataManager.APIFaultMessage("Stats/ResetFailedCourse");
            }
        }

        /// <summary>
        /// Asynchronous-completion callback that shows the reset success alert and stops the
        /// spinners on the main thread, reporting any exception through the generic fault handler.
        /// </summary>
        private void CourseResetCompleted(System.IAsyncResult result)
        {
            try
            {
                // The alert and spinner changes touch views, so they are queued on the main
                // thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ((Page)p_ParentPage).DisplayAlert("Success", "This course has been reset. NB. Stats can take approx 2 hours to update", "OK");
                    RunLoaders(false);
                });

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }

    }
}
