/*
 * Shows a quiz leaderboard page with tabs for individuals, teams and, unless a configuration value
 * hides it, sites, and draws each tab as a ranked list built from quiz API endpoints. The
 * constructor lays out the tab strip and list, then CallUserPoints loads every user's points and
 * opens the individual view or the team view, depending on the flag in the quiz-and-round pair
 * passed in. Tab taps go through SwitchLeaderboard, which swaps the picker rows under the tabs and
 * starts that tab's fetch-and-draw chain; the tournament and round pickers fetch points again for
 * the chosen sections. Every draw method appends rows to the shared l_Charts list, and SetListView
 * binds it, hides the loader and sets b_DataReturned, which gates further tab taps.
 */
using System;
using Bravatec.Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using Multi = Bravatec.Core.Models.Sql.Tables.Multi;

namespace Bravatec.Xamarin.Shell
{

    public class QuizLeaderboard : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {

        private DataManager dm;

        private readonly BoxView bv_Rec;

        /// <summary>
        /// One list control serves every tab, with rows from the ListViewTeamMembers template. Its
        /// source is a plain List, which raises no change notifications, so redraws null and then
        /// reassign ItemsSource rather than relying on the list to refresh itself.
        /// </summary>
        private ListView lv_Leaders = new ListView();

        /// <summary>
        /// Cached point lists, each sorted by Total_Points descending when fetched: all users,
        /// teams from the TableId=17 call, sites from the TableId=50 call, and the section-filtered
        /// team and individual results below.
        /// </summary>
        private List<PointsTotal> l_UserPoints = new List<PointsTotal>();
        private List<PointsTotal> l_TeamPoints = new List<PointsTotal>();
        private List<PointsTotal> l_SitePoints = new List<PointsTotal>();
        private List<PointsTotal> l_TeamBreakdown = new List<PointsTotal>();
        private List<PointsTotal> l_IndividualBreakdown = new List<PointsTotal>();

        /// <summary>
        /// Public rank and points of the last tapped individual row, set by LeaderboardUserSelected
        /// just before the profile page is pushed; both stay "0" until a row is tapped.
        /// </summary>
        public string UserRank = "0";

        public string UserPoints = "0";


        /// <summary>
        /// Rows currently shown. Draw methods only append to it, so every path that redraws clears
        /// it first; SetListView binds this same instance to lv_Leaders.
        /// </summary>
        private List<TeamMembers> l_Charts = new List<TeamMembers>();

        /// <summary>
        /// Maps a team tournament picker index to its survey, starting at 1 because index 0 is "All
        /// Tournaments"; l_RoundNames does the same for the rounds picker, where index 0 is "All
        /// Rounds".
        /// </summary>
        private List<KeyValuePair<int, SurveyDescriptions>> l_TournamentNames = new List<KeyValuePair<int, SurveyDescriptions>>();
        private List<KeyValuePair<int, Generic_SurveySection>> l_RoundNames = new List<KeyValuePair<int, Generic_SurveySection>>();


        /// <summary>
        /// Individual counterparts of the two maps above, keyed by index in the individual
        /// tournament and individual rounds pickers.
        /// </summary>
        private List<KeyValuePair<int, SurveyDescriptions>> l_IndividualTournamentNames = new List<KeyValuePair<int, SurveyDescriptions>>();
        private List<KeyValuePair<int, Generic_SurveySection>> l_IndividualRoundNames = new List<KeyValuePair<int, Generic_SurveySection>>();

        private ActivityIndicator ai_Loader;

        private Grid g_Types;

        private Grid g_Team;
        private Grid g_Individual;
        private Grid g_Site;
        private Grid g_Body;

        private TapGestureRecognizer tap_LeaderTypes = new TapGestureRecognizer();

        /// <summary>
        /// True when the user's multi-level configuration has key 1085 set to "1"; the Site tab,
        /// its grid column and its cell are then left out, and the spans below cover two columns
        /// instead of three.
        /// </summary>
        private bool HideSiteLeaderboard;

        private List<SurveyDescriptions> l_AllTeamSurveys = new List<SurveyDescriptions>();
        private List<SurveyDescriptions> l_AllIndividualSurveys = new List<SurveyDescriptions>();
        private List<SurveyDescriptions> l_AllSurveys = new List<SurveyDescriptions>();
        private List<Generic_Configuration> l_AllTeams = new List<Generic_Configuration>();

        private List<Generic_SurveySection> l_SurveySections = new List<Generic_SurveySection>();
        private List<Generic_SurveySection> l_IndividualSurveySections = new List<Generic_SurveySection>();

        private List<GenericLeaguePointTable> l_PointsTallys = new List<GenericLeaguePointTable>();

        /// <summary>
        /// Start records. In the average calculations Link_Id is matched to a team id and Object_Id
        /// to a section id, and each matching record counts as one start.
        /// </summary>
        private List<GenericLink> l_AlHistoricStarts = new List<GenericLink>();

        /// <summary>
        /// Site-level Multi records from the SiteDetails call. The list is empty until the first
        /// Team or Site tab visit, and that emptiness is what triggers the TeamSiteInformation then
        /// SiteDetails chain.
        /// </summary>
        private List<Multi> l_AllSiteDetails = new List<Multi>();

        /// <summary>
        /// Users returned by TeamSiteInformation; DrawGlobalTeamList matches a team's Create_Id to
        /// one of these to find the site shown under the team.
        /// </summary>
        private List<MultiUser> l_TeamSiteLeaderInfo = new List<MultiUser>();

        private PickerExtended cp_Tournament, cp_Rounds;

        private PickerExtended cp_IndividualTournament, cp_IndividualRounds;

        private CustomPickerRenderer cpr_Tournament, cpr_Rounds;

        private CustomPickerRenderer cpr_IndividualTournament, cpr_IndividualRounds;

        private SurveyDescriptions sd_Current;

        public SurveyDescriptions sd_CurrentIndividual;

        /// <summary>
        /// Set true by SetListView and at the end of DrawTeamLeaderboard, and cleared by
        /// SwitchLeaderboard. While it is false, tab taps are ignored, so a second tab can't start
        /// filling l_Charts while a list is still loading.
        /// </summary>
        private bool b_DataReturned = false;

        private bool ShowIndividualFilter;

        /// <summary>
        /// Key selects the team view (true) or the individual view (false) on load, and Value holds
        /// a tournament title and a round title used to preselect pickers. The picker handlers
        /// overwrite it, then reset it to (false, null, null) once a tournament's rounds are
        /// loaded.
        /// </summary>
        public KeyValuePair<bool, KeyValuePair<string, string>> currentQuizAndRound;

        private Label EmptyListLabel;

        /// <summary>
        /// ClassId of the active tab ("Individual", "Team" or "Site"). It decides which picker rows
        /// SwitchLeaderboard removes and whether tapping a row opens a profile.
        /// </summary>
        private string LeaderboardType = "Individual";

        /// <summary>
        /// True only when the quiz name and the round name passed in are both non-blank; the first
        /// individual draw then builds just the user summary list, without rows.
        /// </summary>
        private bool ActiveRound;

        /// <summary>
        /// Per-user summaries taken from the all-users points and rebuilt by each
        /// DrawIndividualLeaderboardAllQuizes call. DrawIndividualLeaderboard shows only users
        /// found here and takes their name and site from this list.
        /// </summary>
        private List<MultiUserSummary> l_TempMuIdList = new List<MultiUserSummary>();

        /// <summary>
        /// Label for the current filter. Each all-quizzes draw resets it to "Quiz performance", and
        /// tapping an individual row rebuilds it from the individual pickers.
        /// </summary>
        public string QuizAndRoundString { get; private set; } = "Quiz performance";

        /// <summary>
        /// Read once when the page is created; a main page narrower than 325 units picks the
        /// smaller name font sizes in every list.
        /// </summary>
        private bool smallScreen = Application.Current.MainPage.Width < 325;

        private Frame fr_Tournament, fr_Rounds;

        private Frame fr_IndividualTournament, fr_IndividualRounds;

        /// <summary>
        /// Copies the survey, team and start lists, builds the tab strip and the list layout, and
        /// starts the first data load. The layout must exist before CallUserPoints runs, because
        /// its main-thread callback adds picker rows to g_Types and binds lv_Leaders.
        /// </summary>
        public QuizLeaderboard(DataManager dataManager, List<SurveyDescriptions> l_ASurveys, List<Generic_Configuration> l_Teams, List<GenericLink> l_AllHistoric, List<SurveyDescriptions> l_IndivSurveys, KeyValuePair<bool, KeyValuePair<string, string>> defaultQuizRound) : base(false)
        {
            dm = dataManager;

            EmptyListLabel = new Label() { Text = "Nothing found here", IsVisible = false, Margin = new Thickness(10, 0), FontFamily = dm.Options.QuizFontFamilyBold, TextColor = dm.Options.LandingPageLoginTextColor };

            ai_Loader = new ActivityIndicator
            {
                Color = dm.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            currentQuizAndRound = defaultQuizRound;

            // Example: ("Quiz A", "Round 1") sets ActiveRound, while ("Quiz A", "") or a blank
            // quiz name leaves it false.
            if (!string.IsNullOrWhiteSpace(defaultQuizRound.Value.Key))
            {
                if (!string.IsNullOrWhiteSpace(defaultQuizRound.Value.Value))
                {
                    ActiveRound = true;
                }
            }
            l_AllTeams = l_Teams.ToList();

            // Uses the "Leaderboard" entry of PageTitles when that dictionary exists and has the
            // key, and the literal "Leaderboard" otherwise.
            Title = dm.Options.PageTitles != null && dm.Options.PageTitles.Keys.Contains("Leaderboard") ? dm.Options.PageTitles["Leaderboard"] : "Leaderboard";

            HideSiteLeaderboard = dm.MultiUser.GenericConfigMultiLevel.Any(c => c.Generic_Configuration_Key_Id == 1085 && c.Value == "1");

            l_AlHistoricStarts = l_AllHistoric.ToList();

            BackgroundColor = dm.Options.PageBackground;

            l_AllTeamSurveys = l_ASurveys.ToList();
            l_AllIndividualSurveys = l_IndivSurveys.ToList();

            // Individual surveys come first, then team surveys. Only the count is read, so the
            // individual pickers appear when either list has a survey, even though those pickers
            // list only individual surveys.
            l_AllSurveys = l_IndivSurveys.ToList();
            l_AllSurveys.AddRange(l_AllTeamSurveys.ToList());

            if (l_AllSurveys != null && l_AllSurveys.Count > 0)
                ShowIndividualFilter = true;
            else
                ShowIndividualFilter = false;

            // The navigation bar is shown only on iOS; the back button follows the
            // ShowNavbarButtons option.
            NavigationPage.SetHasNavigationBar(this, Device.RuntimePlatform == Device.iOS);
            NavigationPage.SetHasBackButton(this,dm.Options.ShowNavbarButtons);

            g_Body = new Grid()
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                Margin = new Thickness(0)
            };

            // Row 0 sizes to the tab strip. Row 1 takes the remaining height and holds the list,
            // the empty label and the loader stacked in the same cell.
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // Tab strip. Row 0 holds the tab cells; rows 1 and 2 are added and removed at the end
            // of RowDefinitions by the Show and Hide option methods.
            g_Types = new Grid
            {
                RowSpacing = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 10, 5),
                ColumnSpacing = 0,
                BackgroundColor = dataManager.Options.QuizPrimaryBGColor,
                Margin = new Thickness(0)
            };

            //row for buttons
            g_Types.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            //col
            g_Types.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            g_Types.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


            // A third equal column is added only when the Site tab is shown.
            if (!HideSiteLeaderboard) g_Types.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // The Individual tab starts highlighted in the secondary colour. SwitchLeaderboard
            // later paints all three tabs white and highlights the tapped one, using ClassId to
            // tell the tabs apart.
            g_Individual = new Grid
            {
                ClassId = "Individual",
                BackgroundColor = dataManager.Options.QuizSecondaryColor,
                Margin = 0,
                Padding = 0,
                HeightRequest = 55
            };

            g_Individual.Children.Add(new Image
            {
                Source = dm.Options.QuizLBIndividual,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 0, 0)
            });



            g_Individual.GestureRecognizers.Add(tap_LeaderTypes);

            g_Team = new Grid
            {
                ClassId = "Team",
                BackgroundColor = Color.White,
                Margin = 0,
                Padding = 0,
            };


            g_Team.Children.Add(new Image
            {
                Source = dm.Options.QuizLBTeam,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 26,
                Margin = new Thickness(0, 0, 0, 0)
            });



            g_Team.GestureRecognizers.Add(tap_LeaderTypes);

            g_Site = new Grid()
            {
                ClassId = "Site",
                BackgroundColor = Color.White,
                Margin = 0,
                Padding = 0,
            };

            g_Site.Children.Add(new Image
            {
                Source = dm.Options.QuizLBSite,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                Margin = new Thickness(0, 0, 0, 0)
            });



            g_Site.GestureRecognizers.Add(tap_LeaderTypes);

            // One recognizer is shared by all three tab grids; the handler tells them apart
            // through the sender's ClassId.
            tap_LeaderTypes.Tapped += SwitchLeaderboard;

            g_Types.Children.Add(g_Individual);
            // Individual sits in column 0, Team in column 1 and Site in column 2 when shown.
            // Below, a disabled transparent button spanning all tab columns draws the strip's
            // border, and two 1-unit BoxViews at the end of columns 0 and 1 draw the dividers.
            g_Types.Children.Add(g_Team, 1, 0);

            if (!HideSiteLeaderboard)
                g_Types.Children.Add(g_Site, 2, 0);

            //line1
            g_Types.Children.Add(new Button()
            {
                IsEnabled = false,
                BackgroundColor = Color.Transparent,
                BorderWidth = 1,
                CornerRadius = 0,
                BorderColor = dm.Options.QuizSecondaryColor
            }, 0, HideSiteLeaderboard ? 2 : 3, 0, 1);

            //line1
            g_Types.Children.Add(new BoxView()
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dm.Options.QuizSecondaryColor,
                HorizontalOptions = LayoutOptions.End
            });

            //line2
            g_Types.Children.Add(new BoxView()
            {
                WidthRequest = 1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = dm.Options.QuizSecondaryColor,
                HorizontalOptions = LayoutOptions.End
            }, 1, 0);

            g_Body.Children.Add(g_Types);
            // The list, the empty label and the loader share row 1; the visibility flags set in
            // SetListView decide which of them shows.
            g_Body.Children.Add(lv_Leaders, 0, 1);
            g_Body.Children.Add(EmptyListLabel, 0, 1);


            lv_Leaders.SeparatorVisibility = SeparatorVisibility.None;
            lv_Leaders.RowHeight = 60;
            lv_Leaders.ItemTemplate = new DataTemplate(typeof(ListViewTeamMembers));
            lv_Leaders.ItemSelected += LeaderboardUserSelected;
            lv_Leaders.HasUnevenRows = true;

            lv_Leaders.BackgroundColor = this.BackgroundColor;

            // The loader is added last so it draws above the list while data loads.
            g_Body.Children.Add(ai_Loader, 0, 1);

            Content = g_Body;

            // The async void load returns at its first await, so the constructor finishes before
            // any data arrives.
            CallUserPoints();

        }


        /// <summary>
        /// Loads all users' points off the UI thread and, on success, chooses the first view on the
        /// main thread: individual (with pickers when ShowIndividualFilter is set) or team. A
        /// failed status code draws nothing and leaves the loader running; an exception shows the
        /// API fault message.
        /// </summary>
        private async void CallUserPoints()
        {

            try
            {
                await Task.Run(async () =>
                {

                    // Result waits on the request inside the background task, so the UI thread is
                    // not held. Item1 is the success flag and Item2 the decoded list.
                    var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<PointsTotal>>(string.Format("/v1/Quiz/AllUsersPoints"), RequestMethod.GET); }).Result;

                    bool WasSuccessStatusCode = Response.Item1;
                    List<PointsTotal> l_Points = Response.Item2;

                    if (WasSuccessStatusCode)
                    {
                        // Later code depends on this descending order: ties are detected only
                        // between neighbouring entries, and profile pictures for the other views
                        // are looked up in this list.
                        l_UserPoints = l_Points.OrderByDescending(o => o.Total_Points).ToList();

                        Device.BeginInvokeOnMainThread(() =>
                        {

                            // With Key false the individual view loads. When ActiveRound is true,
                            // DrawList is false, so only l_TempMuIdList is built here; the rows
                            // come later, when the preselected tournament's rounds are drawn.
                            if (!currentQuizAndRound.Key)
                            {
                                if (ShowIndividualFilter)
                                    ShowIndividualOptions();

                                DrawIndividualLeaderboardAllQuizes(!ActiveRound);
                            }
                            else
                            {
                                // The Team tab is highlighted by hand here because
                                // SwitchLeaderboard, which normally repaints the tabs, is not
                                // involved. ShowTeamOptions then preselects the tournament from
                                // currentQuizAndRound.
                                g_Team.BackgroundColor = dm.Options.QuizSecondaryColor;
                                g_Individual.BackgroundColor = Color.White;
                                g_Site.BackgroundColor = Color.White;

                                LeaderboardType = "Team";
                                ShowTeamOptions();
                            }
                        });
                    }

                });
            }
            catch (Exception ex)
            {

                dm.APIFaultMessage("Quiz/AllUsersPoints");
            }
        }

        /// <summary>
        /// Opens the tapped user's profile only on the Individual tab. On the Team and Site tabs
        /// the selection is cleared at once and nothing opens.
        /// </summary>
        private void LeaderboardUserSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (LeaderboardType != "Individual")
            {
                ((ListView)sender).SelectedItem = null;
                return;
            }


            // Clearing the selection raises ItemSelected again with a null item, so the cast
            // result is checked before it is used.
            TeamMembers tm = e.SelectedItem as TeamMembers;
            if (tm != null)
            {
                UserRank = tm.RankingOrder;
                UserPoints = tm.UserPoints;

                // Example: tournament "Spring Cup" with the round at index 2 titled "Round 2"
                // gives "Spring Cup - Round 2". Index 0 ("All Rounds") adds nothing, and with no
                // tournament picker or no selection the text is "Quiz performance".
                QuizAndRoundString = cp_IndividualTournament?.SelectedItem?.ToString() ?? "Quiz performance";

                if (cp_IndividualRounds != null && cp_IndividualRounds.SelectedIndex > 0)
                    QuizAndRoundString += " - " + cp_IndividualRounds.SelectedItem.ToString();

                Navigation.PushAsync(new UserProfile(dm, tm.MultiUserId, false));
            }

            // Clears the highlight 250 ms later. ItemSelected fires only when the selection
            // changes, so clearing it lets the same row be tapped again.
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () => { ((ListView)sender).SelectedItem = null; return false; });
        }


        /// <summary>
        /// Switches tabs: clears the list, shows the loader, removes the picker rows of the tab
        /// being left, highlights the tapped tab and starts that tab's draw.
        /// </summary>
        private void SwitchLeaderboard(object sender, EventArgs e)
        {
            Grid g = (Grid)sender;

            // Taps are ignored until the previous draw has finished, so two loads never append to
            // l_Charts at the same time.
            if (!b_DataReturned) return;

            l_Charts.Clear();

            lv_Leaders.ItemsSource = null;

            ai_Loader.IsVisible = true;

            b_DataReturned = false;

            // Picker rows must be removed while LeaderboardType still names the old tab, because
            // both Hide methods drop the last two rows and only the old tab's pickers are in those
            // rows. The Site tab adds no rows, so nothing is removed when leaving it.
            if (LeaderboardType == "Team")
                HideTeamOptions();

            if (LeaderboardType == "Individual" && ShowIndividualFilter)
                HideIndividualOptions();

            LeaderboardType = g.ClassId;

            g_Team.BackgroundColor = g_Individual.BackgroundColor = g_Site.BackgroundColor = Color.White;


            switch (g.ClassId)
            {
                case "Individual":

                    g_Individual.BackgroundColor = dm.Options.QuizSecondaryColor;

                    if (ShowIndividualFilter)
                        ShowIndividualOptions();

                    DrawIndividualLeaderboardAllQuizes();

                    break;

                case "Team":

                    g_Team.BackgroundColor = dm.Options.QuizSecondaryColor;

                    ShowTeamOptions();

                    // The first visit to Team or Site runs GetTeamSiteInfo and then
                    // GetAllSiteDetails, which draws the tab; later visits draw at once. A null
                    // survey makes the team draw use all-time averages.
                    if (!l_AllSiteDetails.Any())
                        GetTeamSiteInfo();
                    else
                        DrawTeamLeaderboard(null, null);

                    break;

                case "Site":

                    g_Site.BackgroundColor = dm.Options.QuizSecondaryColor;

                    if (!l_AllSiteDetails.Any())
                        GetTeamSiteInfo("Site");
                    else
                        DrawSiteLeaderboard();

                    break;

            }
        }

        /// <summary>
        /// Binds l_Charts, shows the list or the empty label depending on whether any row was
        /// added, hides the loader and lets tab switching resume.
        /// </summary>
        private void SetListView()
        {
            var SuccessfullyRetrieved = l_Charts.Any();

            lv_Leaders.ItemsSource = l_Charts;

            lv_Leaders.IsVisible = SuccessfullyRetrieved;
            EmptyListLabel.IsVisible = !SuccessfullyRetrieved;

            ai_Loader.IsVisible = false;

            b_DataReturned = true;
        }

        /// <summary>
        /// Ranks all users from l_UserPoints, which is already sorted by total descending, and
        /// rebuilds l_TempMuIdList. With DrawList false only that list is built: no rows are added
        /// and SetListView isn't called, so the loader stays and tab taps stay ignored.
        /// </summary>
        private void DrawIndividualLeaderboardAllQuizes(bool DrawList = true)
        {
            QuizAndRoundString = "Quiz performance";

            int i_UserTotal = 0, i_DrawRank = 0, i_Rank = 0;

            l_TempMuIdList.Clear();

            foreach (var points in l_UserPoints)
            {
                // Tied users share the rank of the first tied entry. Totals 30, 30, 20 give ranks
                // 1, 1 (2 - 1) and 3: i_Rank counts every row, and i_DrawRank drops by one for
                // each repeat of the previous total.
                if (points.Total_Points == i_UserTotal)
                    i_DrawRank--;
                else
                    i_DrawRank = 0;

                // NameSize: names longer than 20 characters use 14, or 12 on a small screen;
                // shorter names use 15, or 13.
                if (DrawList)
                    l_Charts.Add(new TeamMembers()
                    {
                        MultiUserId = points.Parent_Id,
                        UserPosition = points.Site_Name ?? "No Site",
                        ProfilePic = !string.IsNullOrWhiteSpace(points.ProfilePic) ? points.ProfilePic : ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                        FullName = points.FullName,
                        UserPoints = points.Total_Points.ToString(),
                        TeamMember = true,
                        StaffList = false,
                        ShowRank = true,
                        RankWidth = 48,
                        RankingOrder = (++i_Rank + i_DrawRank).ToString(),
                        NameSize = points.FullName.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15, //user with long fullnames are drawn so much smaller from other
                        TitleFont = dm.Options.QuizFontFamilyBold,
                        NormalFont = dm.Options.QuizFontFamily
                    });

                // The summary stores the full name in both name fields, along with the current
                // user's MultiId; the site falls back to "No Site".
                l_TempMuIdList.Add(new MultiUserSummary()
                {
                    MultiUserId = points.Parent_Id,
                    MultiId = dm.MultiUser.MultiId,
                    Firstname = points.FullName,
                    Surname = points.FullName,
                    SiteName = points.Site_Name ?? "No Site"
                });

                i_UserTotal = points.Total_Points;
            }
            if (DrawList)
                SetListView();
        }

        /// <summary>
        /// Fetches individual points for the given sections and ranks them, showing only users
        /// present in l_TempMuIdList. It is called on the UI thread by the round picker handler,
        /// and the Result wait holds that thread until the request returns; the rows are then added
        /// in a main-thread callback.
        /// </summary>
        private void DrawIndividualLeaderboard(List<Generic_SurveySection> surveySections)
        {

            int i_UserTotal = 0, i_DrawRank = 0, i_Rank = 0;

            // Query example: sections 4 and 7 give "SectionId=4&SectionId=7&Team=false"; an empty
            // list gives just "Team=false".
            var s_Query = "";
            for (int i = 0; i < surveySections.Count; i++)
            {
                s_Query += $"SectionId={surveySections[i].Id}&";
            }
            s_Query += "Team=false";

            try
            {
                var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<PointsTotal>>(string.Format("/v1/Quiz/Points?{0}", s_Query), RequestMethod.GET); }).Result;

                bool WasSuccessStatusCode = Response.Item1;
                List<PointsTotal> l_Points = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    // Kept sorted by total descending so the tie check below compares neighbouring
                    // totals.
                    l_IndividualBreakdown = l_Points.OrderByDescending(o => o.Total_Points).ToList();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var points in l_IndividualBreakdown)
                        {
                            if (points.Total_Points == i_UserTotal)
                                i_DrawRank--;
                            else
                                i_DrawRank = 0;

                            // Users missing from the all-users summary get no row and take no rank
                            // number, though their total still feeds the tie check.
                            var t = l_TempMuIdList.FirstOrDefault(f => f.MultiUserId == points.Parent_Id);

                            // The picture comes from the matching all-users entry; a null picture
                            // falls back to the placeholder resource below.
                            points.ProfilePic = l_UserPoints.FirstOrDefault(f => f.Parent_Id == points.Parent_Id)?.ProfilePic ?? null;

                            i_UserTotal = points.Total_Points;

                            if (t != null)
                                l_Charts.Add(new TeamMembers()
                                {
                                    MultiUserId = points.Parent_Id,
                                    UserPosition = t.SiteName,
                                    ProfilePic = points.ProfilePic != null ? points.ProfilePic : ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                                    FullName = t.Firstname,
                                    UserPoints = points.Total_Points.ToString(),
                                    TeamMember = true,
                                    StaffList = false,
                                    ShowRank = true,
                                    RankWidth = 48,
                                    RankingOrder = (++i_Rank + i_DrawRank).ToString(),
                                    NameSize = t.Firstname.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15,
                                    TitleFont = dm.Options.QuizFontFamilyBold,
                                    NormalFont = dm.Options.QuizFontFamily
                                });
                        }
                        SetListView();
                    });
                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/Points");
            }
        }

        /// <summary>
        /// Loads the site list and the site Multi records and stores them, keeping the sites on the
        /// DataManager. It then draws the Site tab when s_Type is "Site" and the all-time team list
        /// otherwise.
        /// </summary>
        private void GetAllSiteDetails(string s_Type = "")
        {
            try
            {

                var Response = Task.Run(async () => { return await dm.api.CallApiAsync<SiteDetails>(string.Format("/v1/Quiz/SiteDetails"), RequestMethod.GET); }).Result;

                bool WasSuccessStatusCode = Response.Item1;
                SiteDetails siteDetails = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    dm.l_Sites = siteDetails.l_Sites;

                    l_AllSiteDetails = siteDetails.l_Multi;

                    if (s_Type == "Site")
                        DrawSiteLeaderboard();
                    else
                        DrawTeamLeaderboard(null, null);
                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/SiteDetails");
            }

        }

        /// <summary>
        /// Loads all team points, then hands off to CalculateRoundScores: a null survey gives the
        /// all-time list, and any other survey gives points for the given sections. Because it is
        /// async void, callers continue at the first await and can't observe completion; failures
        /// are reported through the fault message.
        /// </summary>
        private async void DrawTeamLeaderboard(SurveyDescriptions survey, List<Generic_SurveySection> sections)
        {

            try
            {

                var Response = await dm.api.CallApiAsync<List<PointsTotal>>(string.Format("/v1/Quiz/TeamPoints?TableId=17"), RequestMethod.GET);

                bool WasSuccessStatusCode = Response.Item1;
                List<PointsTotal> l_Points = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    l_TeamPoints = l_Points.OrderByDescending(o => o.Total_Points).ToList();

                    await CalculateRoundScores(survey, sections);

                }

                // This is set even when the status code fails, so tab switching resumes although
                // nothing was drawn.
                b_DataReturned = true;
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/TeamPoints");
            }

        }

        /// <summary>
        /// Fetches team points for the chosen sections and gives each team an average per start,
        /// rounded to two decimal places, before drawing the filtered list. A null survey skips the
        /// request and draws the all-time list from l_TeamPoints.
        /// </summary>
        private async Task CalculateRoundScores(SurveyDescriptions survey, List<Generic_SurveySection> sections)
        {
            if (survey == null)
            {
                DrawGlobalTeamList();
                return;
            }

            // Same query shape as the individual one but ending in Team=true, e.g.
            // "SectionId=12&Team=true".
            var s_Query = "";
            for (int i = 0; i < sections.Count; i++)
            {
                s_Query += $"SectionId={sections[i].Id}&";
            }
            s_Query += "Team=true";

            try
            {
                var Response = await dm.api.CallApiAsync<List<PointsTotal>>(string.Format("/v1/Quiz/Points?{0}", s_Query), RequestMethod.GET);

                bool WasSuccessStatusCode = Response.Item1;
                List<PointsTotal> l_Points = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    l_TeamBreakdown = l_Points.OrderByDescending(o => o.Total_Points).ToList();

                    foreach (var pt in l_TeamBreakdown)
                    {

                        // With one section the total is divided by the team's starts in that
                        // section. Example: 45 points over 3 starts gives 15, and 10 points over 3
                        // starts gives 3.333…, rounded to 3.33; with no starts the total itself is
                        // used.
                        if (sections.Count == 1)
                        {
                            int i_StartCount = l_AlHistoricStarts.Count(c => c.Link_Id == pt.Parent_Id && c.Object_Id == sections[0].Id);

                            if (i_StartCount > 0)
                            {
                                pt.AvgPoints = pt.Total_Points / (double)i_StartCount;
                            }
                            else
                            {
                                pt.AvgPoints = pt.Total_Points / 1;
                            }
                        }
                        else
                        {
                            // With several sections the total is divided by the team's start
                            // records in any of them; 40 points with 4 matching records gives 10.
                            var l_SectionIds = sections.Select(s => s.Id).ToList();

                            if (l_AlHistoricStarts.Any(c => c.Link_Id == pt.Parent_Id && l_SectionIds.Contains(c.Object_Id)))
                            {
                                pt.AvgPoints = pt.Total_Points / (double)l_AlHistoricStarts.Count(c => c.Link_Id == pt.Parent_Id && l_SectionIds.Contains(c.Object_Id));

                            }
                            else
                            {
                                pt.AvgPoints = pt.Total_Points / 1;
                            }
                        }

                        // AwayFromZero rounds a midpoint up in magnitude: 0.125 becomes 0.13,
                        // where banker's rounding would give 0.12.
                        pt.AvgPoints = System.Math.Round(pt.AvgPoints, 2,MidpointRounding.AwayFromZero);
                    }

                    DrawFilteredTeamList();

                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/Points");
            }
        }

        /// <summary>
        /// Sites are drawn only when the site list has entries; with an empty dm.l_Sites no request
        /// is made and SetListView is not reached.
        /// </summary>
        private void DrawSiteLeaderboard()
        {
            if (dm.l_Sites.Count > 0)
                GetSiteData();
        }

        /// <summary>
        /// Site points are fetched once, and later visits redraw from l_SitePoints. A failed
        /// request leaves that list empty, so the next visit tries again.
        /// </summary>
        private void GetSiteData()
        {

            if (l_SitePoints.Count > 0)
            {
                DrawSiteList();
                return;
            }


            try
            {
                var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<PointsTotal>>(string.Format("/v1/Quiz/TeamPoints?TableId=50"), RequestMethod.GET); }).Result;

                bool WasSuccessStatusCode = Response.Item1;
                List<PointsTotal> l_Points = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    l_SitePoints = l_Points.OrderByDescending(o => o.Total_Points).ToList();
                    DrawSiteList();
                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/TeamPoints");
            }
        }

        /// <summary>
        /// First step of the Team/Site chain. It stores the team creators' site information, then
        /// continues with GetAllSiteDetails, passing s_Type on so the right tab is drawn; a failed
        /// status stops the chain with nothing drawn.
        /// </summary>
        private void GetTeamSiteInfo(string s_Type = "")
        {


            try
            {
                var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<MultiUser>>(string.Format("/v1/Quiz/TeamSiteInformation"), RequestMethod.GET); }).Result;

                bool WasSuccessStatusCode = Response.Item1;
                List<MultiUser> l_TeamLeaders = Response.Item2;

                if (WasSuccessStatusCode)
                {
                    l_TeamSiteLeaderInfo = l_TeamLeaders;

                    GetAllSiteDetails(s_Type);
                }
            }
            catch (Exception ex)
            {
                dm.APIFaultMessage("Quiz/TeamSiteInformation");
            }
        }

        /// <summary>
        /// All-time team ranking: averages each team's total over all its start records, orders the
        /// teams by that average, and resolves each team's name and site before adding rows.
        /// </summary>
        private void DrawGlobalTeamList()
        {
            int i_Rank = 0, i_RepTie = 0;
            double temp = 0;

            foreach (var pt in l_TeamPoints)
            {
                // A team with 30 points and 4 start records gets 7.5; a team without any record
                // keeps its total unchanged.
                if (l_AlHistoricStarts.Any(c => c.Link_Id == pt.Parent_Id))
                {
                    pt.AvgPoints = Convert.ToDouble(pt.Total_Points / (double)l_AlHistoricStarts.Count(c => c.Link_Id == pt.Parent_Id));
                }
                else
                {
                    pt.AvgPoints = pt.Total_Points / 1;
                }

                pt.AvgPoints = System.Math.Round(pt.AvgPoints, 2, MidpointRounding.AwayFromZero);
            }

            // Teams missing from l_AllTeams are skipped and take no rank.
            foreach (var pt in l_TeamPoints.OrderByDescending(o => o.AvgPoints))
            {

                var team = l_AllTeams.FirstOrDefault
                    (f => f.Id == pt.Parent_Id);

                if (team != null)
                {
                    // The site comes from the user who created the team; no such user, no SiteId
                    // or no matching site gives "Head Office".
                    var mus = l_TeamSiteLeaderInfo.FirstOrDefault(f => f.MultiUserId == team.Create_Id);

                    Site_View s = null;

                    if (mus != null && mus.SiteId.HasValue)
                    {
                        s = dm.l_Sites.FirstOrDefault(f => f.SiteId == mus.SiteId);
                    }

                    pt.Site_Name = s?.SiteName ?? "Head Office";


                    // Equal averages share a rank, as in the individual list: averages 8, 8, 5
                    // give ranks 1, 1, 3. temp carries the average of the previous row shown.
                    if (pt.AvgPoints == temp)
                        i_RepTie--;
                    else
                        i_RepTie = 0;

                    l_Charts.Add(new TeamMembers()
                    {
                        MultiUserId = pt.Parent_Id,
                        UserPosition = pt.Site_Name,
                        ProfilePic = pt.ProfilePic != null ? pt.ProfilePic : ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                        FullName = team.Value,
                        UserPoints = pt.AvgPoints.ToString(),
                        TeamMember = true,
                        StaffList = false,
                        ShowRank = true,
                        RankWidth = 48,
                        RankingOrder = (++i_Rank + i_RepTie).ToString(),
                        NameSize = team.Value.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15, //user with long fullnames are drawn so much smaller from other
                        TitleFont = dm.Options.QuizFontFamilyBold,
                        NormalFont = dm.Options.QuizFontFamily
                    });
                    temp = pt.AvgPoints;
                }
            }

            SetListView();
        }

        /// <summary>
        /// Draws teams for the chosen sections by their per-start averages, highest first. It
        /// resolves site names and fills any missing pictures from the all-time team list.
        /// </summary>
        private void DrawFilteredTeamList()
        {
            int i_Rank = 0, i_RepTie = 0;


            // The list is stored in ascending order and the loop walks it in descending order; the
            // tie counts below look at the whole list.
            l_TeamBreakdown = l_TeamBreakdown.OrderBy(o => o.AvgPoints).ToList();

            foreach (var pt in l_TeamBreakdown.OrderByDescending(o => o.AvgPoints))
            {

                var team = l_AllTeams.FirstOrDefault
                    (f => f.Id == pt.Parent_Id);

                if (team != null)
                {

                    // The site is found by matching the team's id against SiteId; no match gives
                    // "Head Office".
                    var mus = dm.l_Sites.FirstOrDefault(f => f.SiteId == pt.Parent_Id);

                    if (mus != null)
                    {
                        pt.Site_Name = mus.SiteName;
                    }
                    else
                    {
                        pt.Site_Name = "Head Office";
                    }

                    // i_RepTie stays 0, so this compares the total with zero. For a non-zero
                    // total, i_Rank is advanced first; for a zero total, RankOrder takes the
                    // current value and i_Rank advances afterwards. RankOrder gets a trailing "="
                    // when more than one team shares this average, while the row's RankingOrder
                    // uses i_Rank as it stands after this step.
                    if (pt.Total_Points != i_RepTie)
                    {
                        i_Rank++;
                        if (l_TeamBreakdown.Count(c => c.AvgPoints == pt.AvgPoints) > 1)
                        {
                            pt.RankOrder = i_Rank.ToString() + "=";
                        }
                        else
                        {
                            pt.RankOrder = i_Rank.ToString();

                        }
                    }
                    else
                    {
                        if (l_TeamBreakdown.Count(c => c.AvgPoints == pt.AvgPoints) > 1)
                        {
                            pt.RankOrder = i_Rank.ToString() + "=";
                        }
                        else
                        {
                            pt.RankOrder = i_Rank.ToString();

                        }
                        i_Rank++;
                    }

                    // Any exception from this lookup is swallowed, so a missing picture doesn't
                    // stop the list.
                    try
                    {
                        if (string.IsNullOrWhiteSpace(pt.ProfilePic))
                            pt.ProfilePic = l_TeamPoints.FirstOrDefault(f => f.Parent_Id == pt.Parent_Id)?.ProfilePic ?? null;
                    }
                    catch { }

                    l_Charts.Add(new TeamMembers()
                    {
                        MultiUserId = pt.Parent_Id,
                        UserPosition = pt.Site_Name,
                        ProfilePic = pt.ProfilePic != null ? pt.ProfilePic : ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                        FullName = team.Value,
                        UserPoints = pt.AvgPoints.ToString(),
                        TeamMember = true,
                        StaffList = false,
                        ShowRank = true,
                        RankWidth = 48,
                        RankingOrder = i_Rank.ToString(),
                        NameSize = team.Value.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15, //user with long fullnames are drawn so much smaller from other
                        TitleFont = dm.Options.QuizFontFamilyBold,
                        NormalFont = dm.Options.QuizFontFamily
                    });
                }
            }

            SetListView();
        }

        /// <summary>
        /// Ranks sites from l_SitePoints with the same tie rule as the individual list. Each site
        /// is named from its Multi record, with CompanyName as the title and Address1 as the
        /// subtitle, or "Head Office" and "--" when there is no match.
        /// </summary>
        private void DrawSiteList()
        {
            int i_Rank = 0, i_UserTotal = 0, i_DrawRank = 0;

            foreach (var pt in l_SitePoints)
            {


                var t = l_AllSiteDetails.FirstOrDefault(f => f.MultiId == pt.Parent_Id);

                pt.Firstname = t?.CompanyName ?? "Head Office";
                pt.Site_Name = t?.Address1 ?? "--";

                // i_Rank is advanced before the tie check, so totals 12, 12, 9 give ranks 1, 1, 3.
                i_Rank++;

                if (pt.Total_Points == i_UserTotal)
                    i_DrawRank--;
                else
                    i_DrawRank = 0;

                l_Charts.Add(new TeamMembers()
                {
                    MultiUserId = pt.Parent_Id,
                    UserPosition = pt.Site_Name,
                    ProfilePic = !string.IsNullOrWhiteSpace(pt.ProfilePic) ? pt.ProfilePic : ImageSource.FromResource(@"Bravatec.Xamarin.Shell.Images.PersonPlaceholder.png"),
                    FullName = pt.Firstname,
                    UserPoints = pt.Total_Points.ToString(),
                    TeamMember = true,
                    StaffList = false,
                    ShowRank = true,
                    RankWidth = 48,
                    RankingOrder = (i_Rank + i_DrawRank).ToString(),
                    NameSize = pt.Firstname.Length > 20 ? smallScreen ? 12 : 14 : smallScreen ? 13 : 15, //user with long fullnames are drawn so much smaller from other
                    TitleFont = dm.Options.QuizFontFamilyBold,
                    NormalFont = dm.Options.QuizFontFamily
                });

                i_UserTotal = pt.Total_Points;
            }

            SetListView();
        }


        /// <summary>
        /// Adds rows 1 and 2 to the tab strip, holding the tournament and round pickers; each
        /// picker is wrapped in a CustomPickerRenderer inside a Frame that spans all tab columns.
        /// New pickers are built on each call, and HideTeamOptions removes their frames and the two
        /// rows.
        /// </summary>
        private void ShowTeamOptions()
        {
            g_Types.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            g_Types.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            cp_Tournament = new PickerExtended
            {
                HeightRequest = 45,
                BackgroundColor = Color.Transparent,
                TextColor = dm.Options.QuizButtonText,
                Title = "--All Tournaments--",
                PlaceholderTextColor = dm.Options.QuizPrimaryColor,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "qz_Ldbd_QuizPicker"
            };

            cpr_Tournament = new CustomPickerRenderer(cp_Tournament);

            fr_Tournament = new Frame
            {
                BackgroundColor = dm.Options.QuizButtonBG,
                CornerRadius = 5,
                Content = cpr_Tournament,
                HasShadow = false
            };

            g_Types.Children.Add(fr_Tournament, 0, HideSiteLeaderboard ? 2 : 3, 1, 2);

            cp_Rounds = new PickerExtended
            {
                IsEnabled = false,
                HeightRequest = 45,
                BackgroundColor = Color.Transparent,
                TextColor = dm.Options.QuizButtonText,
                Title = "--Select Round--",
                PlaceholderTextColor = dm.Options.QuizPrimaryColor,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "qz_Ldbd_RoundPicker"
            };

            // Index 0 is "All Tournaments", followed by surveys with the newest LiveStartDate
            // first, so survey n sits at picker index n and under key n in l_TournamentNames.
            int i_Count = 1;

            cp_Tournament.Items.Add("All Tournaments");

            foreach (var surv in l_AllTeamSurveys.OrderByDescending(o => o.LiveStartDate))
            {
                l_TournamentNames.Add(new KeyValuePair<int, SurveyDescriptions>(i_Count, surv));
                cp_Tournament.Items.Add(surv.Title);
                i_Count++;
            }


            // Index 0 draws the all-time team list. Any other index loads that survey's rounds,
            // fills the rounds picker and draws the team list for all of its rounds.
            cp_Tournament.SelectedIndexChanged += (sender, e) =>
            {
                cp_Rounds.IsEnabled = false;

                // Records the chosen tournament, with the team flag and an empty round, before the
                // branch below.
                currentQuizAndRound = new KeyValuePair<bool, KeyValuePair<string, string>>(true, new KeyValuePair<string, string>(cp_Tournament.SelectedItem.ToString(), ""));

                if (cp_Tournament.SelectedIndex == 0)
                {
                    l_Charts.Clear();
                    lv_Leaders.ItemsSource = null;

                    cp_Rounds.Items.Clear();
                    cp_Rounds.Items.Add("All Rounds");

                    DrawGlobalTeamList();

                    return;
                }


                // The picker index is the key in l_TournamentNames, which gives the survey; its Id
                // then selects sd_Current from the team surveys.
                var kvp = l_TournamentNames.FirstOrDefault(f => f.Key == cp_Tournament.SelectedIndex);

                sd_Current = l_AllTeamSurveys.FirstOrDefault(f => f.Id == kvp.Value.Id);


                try
                {
                    // Result waits on the Rounds request inside this UI event handler, holding the
                    // UI thread until the request returns.
                    var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<Generic_SurveySection>>(string.Format("/v1/Quiz/Rounds?SurveyId={0}", sd_Current.Id), RequestMethod.GET); }).Result;

                    bool WasSuccessStatusCode = Response.Item1;
                    List<Generic_SurveySection> l_Sections = Response.Item2;

                    if (WasSuccessStatusCode)
                    {

                        l_SurveySections = l_Sections;

                        int i_Cnt = 1;

                        // Detaching before the clear and reattaching after keeps exactly one
                        // subscription however often tournaments change, and keeps any index
                        // change caused by clearing from reaching the handler.
                        cp_Rounds.SelectedIndexChanged -= Cp_Rounds_SelectedIndexChanged;
                        cp_Rounds.Items.Clear();


                        l_RoundNames.Clear();

                        cp_Rounds.Items.Add("All Rounds");

                        cp_Rounds.SelectedIndexChanged += Cp_Rounds_SelectedIndexChanged;

                        // Rounds keep the order the API returned, numbered from 1 after "All
                        // Rounds".
                        foreach (var r in l_SurveySections)
                        {
                            l_RoundNames.Add(new KeyValuePair<int, Generic_SurveySection>(i_Cnt, r));
                            cp_Rounds.Items.Add(r.Title);
                            i_Cnt++;
                        }

                        cp_Rounds.IsEnabled = true;

                        l_Charts.Clear();
                        lv_Leaders.ItemsSource = null;

                        ai_Loader.IsVisible = true;

                        if (currentQuizAndRound.Key)
                        {
                            if (currentQuizAndRound.Value.Value != null)
                                cp_Rounds.SelectedIndex = cp_Rounds.Items.IndexOf(currentQuizAndRound.Value.Value);
                        }

                        // DrawTeamLeaderboard is async void, so the reset below runs right after
                        // the request starts, not after the list is drawn.
                        DrawTeamLeaderboard(sd_Current, l_SurveySections);

                        currentQuizAndRound = new KeyValuePair<bool, KeyValuePair<string, string>>(false, new KeyValuePair<string, string>(null, null));
                    }


                }
                catch (Exception er)
                {

                    dm.APIFaultMessage("Quiz/Rounds");
                }

            };

            // Preselects the tournament named in currentQuizAndRound once, 200 ms later; returning
            // false stops the timer. A name missing from the list makes IndexOf return -1.
            if (currentQuizAndRound.Key)
            {
                if (currentQuizAndRound.Value.Key != null)
                    Device.StartTimer(TimeSpan.FromMilliseconds(200), () => { cp_Tournament.SelectedIndex = cp_Tournament.Items.IndexOf(currentQuizAndRound.Value.Key); return false; });
            }



            cpr_Rounds = new CustomPickerRenderer(cp_Rounds);

            fr_Rounds = new Frame
            {
                BackgroundColor = dm.Options.QuizButtonBG,
                CornerRadius = 5,
                Content = cpr_Rounds,
                HasShadow = false

            };

            // The rounds frame goes in row 2, under the tournament frame in row 1.
            g_Types.Children.Add(fr_Rounds, 0, HideSiteLeaderboard ? 2 : 3, 2, 3);
        }

        /// <summary>
        /// Key 0 (the "All Rounds" entry, or no match) draws all rounds of sd_Current; any other
        /// entry draws just that section. Nothing happens while "All Tournaments" is selected.
        /// </summary>
        private void Cp_Rounds_SelectedIndexChanged(object sender, EventArgs e)
        {
            //if all tourney dont bother
            if (cp_Tournament.SelectedIndex == 0)
                return;

            // A cleared picker drops both the round and the team flag.
            if (cp_Rounds.SelectedItem != null)
            {
                currentQuizAndRound = new KeyValuePair<bool, KeyValuePair<string, string>>(true, new KeyValuePair<string, string>(currentQuizAndRound.Value.Key, cp_Rounds.SelectedItem.ToString()));
            }
            else
            {
                currentQuizAndRound = new KeyValuePair<bool, KeyValuePair<string, string>>(false, new KeyValuePair<string, string>(null, null));
            }

            var kvp = l_RoundNames.FirstOrDefault(f => f.Key == cp_Rounds.SelectedIndex);


            if (kvp.Key != 0)
            {

                // The Where filter yields a one-element list holding the chosen section, which is
                // the list shape the draw methods take.
                var section = l_SurveySections.Where(f => f.Id == kvp.Value?.Id).ToList();

                if (section != null)
                {
                    l_Charts.Clear();
                    lv_Leaders.ItemsSource = null;
                    ai_Loader.IsVisible = true;

                    DrawTeamLeaderboard(sd_Current, section);
                }
            }
            else
            {
                l_Charts.Clear();
                lv_Leaders.ItemsSource = null;
                ai_Loader.IsVisible = true;

                DrawTeamLeaderboard(sd_Current, l_SurveySections);
            }

        }

        /// <summary>
        /// Drops the last two strip rows and the team picker frames. This is valid only while those
        /// rows are the ones ShowTeamOptions added, which SwitchLeaderboard ensures by calling this
        /// before the tab changes.
        /// </summary>
        private void HideTeamOptions()
        {
            g_Types.RowDefinitions.RemoveAt(g_Types.RowDefinitions.Count - 1);
            g_Types.RowDefinitions.RemoveAt(g_Types.RowDefinitions.Count - 1);

            g_Types.Children.Remove(fr_Tournament);
            g_Types.Children.Remove(fr_Rounds);
        }

        /// <summary>
        /// Individual counterpart of HideTeamOptions, with the same rule that the last two rows
        /// must be the picker rows.
        /// </summary>
        private void HideIndividualOptions()
        {
            g_Types.RowDefinitions.RemoveAt(g_Types.RowDefinitions.Count - 1);
            g_Types.RowDefinitions.RemoveAt(g_Types.RowDefinitions.Count - 1);

            g_Types.Children.Remove(fr_IndividualTournament);
            g_Types.Children.Remove(fr_IndividualRounds);
        }

        /// <summary>
        /// Individual counterpart of ShowTeamOptions: "All Points" at index 0, individual surveys
        /// newest first after it, and a rounds picker that stays disabled until a tournament is
        /// chosen. Any exception while building is caught and not rethrown.
        /// </summary>
        private void ShowIndividualOptions()
        {
            try
            {

                g_Types.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
                g_Types.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

                cp_IndividualTournament = new PickerExtended
                {
                    HeightRequest = 45,
                    BackgroundColor = Color.Transparent,
                    TextColor = dm.Options.QuizButtonText,
                    Title = "--All Points--",
                    PlaceholderTextColor = dm.Options.QuizPrimaryColor,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "qz_Ldbd_QuizPicker"
                };

                cpr_IndividualTournament = new CustomPickerRenderer(cp_IndividualTournament);

                fr_IndividualTournament = new Frame
                {
                    BackgroundColor = dm.Options.QuizButtonBG,
                    CornerRadius = 5,
                    Content = cpr_IndividualTournament,
                    HasShadow = false

                };

                g_Types.Children.Add(fr_IndividualTournament, 0, HideSiteLeaderboard ? 2 : 3, 1, 2);

                cp_IndividualRounds = new PickerExtended
                {
                    IsEnabled = false,
                    HeightRequest = 45,
                    BackgroundColor = Color.Transparent,
                    TextColor = dm.Options.QuizButtonText,
                    Title = "--Select Round--",
                    PlaceholderTextColor = dm.Options.QuizPrimaryColor,
                    Margin = 0,
                    VerticalOptions = LayoutOptions.Center,
                    AutomationId = "qz_Ldbd_RoundPicker"
                };

                int i_Count = 1;

                cp_IndividualTournament.Items.Add("All Points");

                foreach (var surv in l_AllIndividualSurveys.OrderByDescending(o => o.LiveStartDate))
                {
                    l_IndividualTournamentNames.Add(new KeyValuePair<int, SurveyDescriptions>(i_Count, surv));
                    cp_IndividualTournament.Items.Add(surv.Title);
                    i_Count++;
                }


                cp_IndividualTournament.SelectedIndexChanged += Cp_IndividualTournament_SelectedIndexChanged;


                // Preselection here runs only for the individual view (Key false) and only when a
                // tournament name is given.
                if (!currentQuizAndRound.Key)
                {
                    if (currentQuizAndRound.Value.Key != null)
                        Device.StartTimer(TimeSpan.FromMilliseconds(200), () => { cp_IndividualTournament.SelectedIndex = cp_IndividualTournament.Items.IndexOf(currentQuizAndRound.Value.Key); return false; });
                }



                cpr_IndividualRounds = new CustomPickerRenderer(cp_IndividualRounds);

                fr_IndividualRounds = new Frame
                {
                    BackgroundColor = dm.Options.QuizButtonBG,
                    CornerRadius = 5,
                    Content = cpr_IndividualRounds,
                    HasShadow = false

                };

                g_Types.Children.Add(fr_IndividualRounds, 0, HideSiteLeaderboard ? 2 : 3, 2, 3);
            }
            catch(Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Index 0 clears the rounds picker and redraws the all-time individual points. Any other
        /// index loads the survey's rounds, orders them by Order and sets the rounds picker to "All
        /// Rounds", whose handler draws the points for every round.
        /// </summary>
        private void Cp_IndividualTournament_SelectedIndexChanged(object sender, EventArgs e)
        {
            cp_IndividualRounds.IsEnabled = false;

            if (cp_IndividualTournament.SelectedIndex == 0)
            {
                cp_IndividualRounds.SelectedItem = null;
                l_Charts.Clear();
                lv_Leaders.ItemsSource = null;

                cp_IndividualRounds.Items.Clear();

                DrawIndividualLeaderboardAllQuizes();

                return;
            }

            var kvp = l_IndividualTournamentNames.FirstOrDefault(f => f.Key == cp_IndividualTournament.SelectedIndex);

            sd_CurrentIndividual = l_AllIndividualSurveys.FirstOrDefault(f => f.Id == kvp.Value.Id);

            try
            {
                // Like the team handler, this waits on the Rounds request with Result on the UI
                // thread.
                var Response = Task.Run(async () => { return await dm.api.CallApiAsync<List<Generic_SurveySection>>(string.Format("/v1/Quiz/Rounds?SurveyId={0}", sd_CurrentIndividual.Id), RequestMethod.GET); }).Result;

                bool WasSuccessStatusCode = Response.Item1;
                List<Generic_SurveySection> l_Sections = Response.Item2;

                if (WasSuccessStatusCode)
                {

                    l_IndividualSurveySections = l_Sections;

                    int i_Cnt = 1;

                    cp_IndividualRounds.SelectedIndexChanged -= Cp_IndividualRounds_SelectedIndexChanged;
                    cp_IndividualRounds.Items.Clear();

                    cp_IndividualRounds.SelectedIndexChanged += Cp_IndividualRounds_SelectedIndexChanged;

                    cp_IndividualRounds.Items.Add("All Rounds");

                    l_IndividualRoundNames.Clear();

                    foreach (var r in l_IndividualSurveySections.OrderBy(o => o.Order))
                    {
                        l_IndividualRoundNames.Add(new KeyValuePair<int, Generic_SurveySection>(i_Cnt, r));
                        cp_IndividualRounds.Items.Add(r.Title);
                        i_Cnt++;
                    }

                    cp_IndividualRounds.IsEnabled = true;

                    // Moving the index to 0 raises Cp_IndividualRounds_SelectedIndexChanged, which
                    // starts the draw for all rounds of sd_CurrentIndividual.
                    cp_IndividualRounds.SelectedIndex = 0;

                    l_Charts.Clear();
                    lv_Leaders.ItemsSource = null;

                    ai_Loader.IsVisible = true;

                    currentQuizAndRound = new KeyValuePair<bool, KeyValuePair<string, string>>(false, new KeyValuePair<string, string>(null, null));
                }
            }
            catch
            {
                dm.APIFaultMessage("Quiz/Rounds");
            }
        }

        /// <summary>
        /// Index 0 or no match draws all rounds of the chosen individual survey; another index
        /// draws only that round's section. Nothing happens while "All Points" is selected.
        /// </summary>
        private void Cp_IndividualRounds_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cp_IndividualTournament.SelectedIndex == 0)
                return;

            var kvp = l_IndividualRoundNames.FirstOrDefault(f => f.Key == cp_IndividualRounds.SelectedIndex);

            if (kvp.Key == 0) //overall
            {
                l_Charts.Clear();
                lv_Leaders.ItemsSource = null;
                ai_Loader.IsVisible = true;

                DrawIndividualLeaderboard(l_IndividualSurveySections);
                return;
            }


            var section = l_IndividualSurveySections.Where(f => f.Id == kvp.Value?.Id).ToList();

            if (section != null)
            {
                l_Charts.Clear();
                lv_Leaders.ItemsSource = null;
                ai_Loader.IsVisible = true;

                DrawIndividualLeaderboard(section);
            }
        }

        /// <summary>
        /// StackLayout standing in for a picker: a centred label shows the selected item or, with
        /// no selection, the picker's title. The real picker sits hidden beneath the label with
        /// zero height; tapping the label focuses the picker so its selection dialog opens, and
        /// each selection updates the label.
        /// </summary>
        private class CustomPickerRenderer : StackLayout
        {
            public PickerExtended Picker { get; set; }
            Label Label;
            BoxView FooterLine;

            void HandleTapped(Object obj)
            {
                Picker.Focus();
            }

            void SelectedIndexChanged(object sender, EventArgs e)
            {
                Redraw();
            }

            /// <summary>
            /// The title shows whenever SelectedItem is null, for example before the first choice
            /// or after the items are cleared.
            /// </summary>
            void Redraw()
            {
                Label.Text = Picker.SelectedItem?.ToString() ?? Picker.Title;
            }

            void HandleSizeChanged(object sender, EventArgs e)
            {
                FooterLine.WidthRequest = this.Width * 0.8;
            }

            public CustomPickerRenderer(PickerExtended picker)
            {
                Picker = picker;

                var currentText = Picker.SelectedItem?.ToString() ?? Picker.Title;

                Spacing = 0;

                Label = new Label { Text = currentText, TextColor = Picker.TextColor, BackgroundColor = Picker.BackgroundColor, HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start };


                FooterLine = new BoxView { BackgroundColor = Color.DarkGray, HeightRequest = 1, WidthRequest = this.Width * 0.8 };

                Children.Add(Label);

                Children.Add(Picker);

                // Hidden and zero height, so only the label takes space; Focus still opens the
                // picker's dialog.
                Picker.IsVisible = false;

                Picker.HeightRequest = 0;

                Label.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(HandleTapped) });

                Picker.SelectedIndexChanged += SelectedIndexChanged;

                SizeChanged += HandleSizeChanged;

                Margin = new Thickness(10, 0);

            }
        }

    }


}
