/*
 * Shows a manager the staff below them in the hierarchy, with search, and opens the checklist
 * authorisations of a chosen staff member. The constructor builds the layout and then starts
 * GetDescendants on a background task. That task waits for a connection, makes sure the
 * authorisation groups are loaded, fetches the descendant assigns, and fetches site names and
 * outstanding counts in batches of 100. The search box feeds GetSearchResults, which filters
 * either locally or through the API and writes its result into the parent page's l_Descendants
 * before drawing. OnAppearing reloads the list in staff-list mode, and
 * GetStaffGroupsAndAssignsAndHitLinks handles a picked staff member, all sharing state through
 * DataManager and the parent AuthsV2Main.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Core.Models.Sql.Tables;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthsV2StaffList : MenuContainerPage
    {
        /// <summary>
        /// Supplies the options used for styling, the api client, the shared l_MultiAuthGroups list
        /// and the bApiFault flag that the background loads wait on.
        /// </summary>
        private DataManager DataManager;

        /// <summary>
        /// One-shot flag: when true, the next OnAppearing only clears it and returns, so that one
        /// appearance skips the reset and reload.
        /// </summary>
        internal bool b_SkipOnAppearing;

        /// <summary>
        /// Filled by GetDescendants with the distinct assignees of the loaded assigns and cleared
        /// on each staff-list OnAppearing. The server-side search matches its results against this
        /// list.
        /// </summary>
        private List<MultiUserAuthsSummary> l_DescendantUsers = new List<MultiUserAuthsSummary>();

        /// <summary>
        /// Holds every descendant assign that casts to AuthorisationAssignV2. Items that fail the
        /// cast are dropped without notice.
        /// </summary>
        internal List<AuthorisationAssignV2> l_StaffDescendants = new List<AuthorisationAssignV2>();
        private List<AuthorisationAssignV2> l_AuthorisationsList = new List<AuthorisationAssignV2>();

        /// <summary>
        /// Set to the time of the last successful StaffGroupsAuthsAndAssigns call.
        /// </summary>
        private DateTime dt_DataCall;

        private bool AuthoriseGroupText = false;
        private string s_Text;
        /// <summary>
        /// Staff member whose assigns are fetched or whose sign-off view is pushed in
        /// GetStaffGroupsAndAssignsAndHitLinks.
        /// </summary>
        private int i_StaffMuid;
        /// <summary>
        /// Grid placed in row 3 of the main grid. Its star-sized row 1 holds the scroller with the
        /// authorisations stack.
        /// </summary>
        private Grid g;
        private int i_TickAllAuthGroupId;
        private string s_ParentGroupId = "Root";
        private ScrollView sv_AuthsScroller;
        private int i_FoldersInRoot;
        private bool isNavigating = false;

        private Grid g_Filters;
        /// <summary>
        /// Parent page whose l_Descendants, OverlayController and l_StaffAuthEvidence this page
        /// both reads and replaces.
        /// </summary>
        private AuthsV2Main s_ParentPage;
        private BorderlessEntry e_Search;
        private Grid g_Search;
        private int i_NumberUnseen;
        /// <summary>
        /// Cleared each time the staff list reappears.
        /// </summary>
        internal List<AuthorisationGroups> l_Breadcrumbs = new List<AuthorisationGroups>();
        /// <summary>
        /// Chooses the OnAppearing path: true resets and reloads the staff list, while false
        /// redraws the chosen staff member's authorisations without fetching.
        /// </summary>
        internal bool b_StaffList = true;
        #region filters


        List<string> l_AuthFilters = new List<string>();
        /// <summary>
        /// The five status labels, in the order listed.
        /// </summary>
        List<string> Statuses = new List<string>() { "Not Started", "Started", "Awaiting Manager", "Authorised", "Not Applicable" };
        List<string> EditedStatuses = new List<string>();
        List<Generic_Configuration> l_ManagerOnlyAuths = new List<Generic_Configuration>();
        /// <summary>
        /// Outstanding counts appended batch by batch in GetDescendants. The overlay progress text
        /// changes only once this list's count equals the number of descendants sent.
        /// </summary>
        internal List<AuthorisationAssignToolCount> l_OutstandingDescendants = new List<AuthorisationAssignToolCount>();
        bool b_Outstanding = true;

        List<string> l_SiteNames = new List<string>();
        string s_Site = "";
        /// <summary>
        /// Lower-cased text of the last search. GetSearchResults acts only when its query equals
        /// this value.
        /// </summary>
        string s_RecipientSearch = "";

        /// <summary>
        /// False sends searches to the server and makes a staff pick open the sign-off view. True
        /// filters l_AllDescendantUsers locally and makes a pick fetch the assigns directly.
        /// </summary>
        bool b_AllDescendants = false;

        List<MultiUserAuthsSummary> l_AllDescendantUsers = new List<MultiUserAuthsSummary>();

        private string s_StaffName = "";

        /// <summary>
        /// Assigns for i_StaffMuid. Manager-only items are removed unless the manager-only override
        /// is set to "1".
        /// </summary>
        List<AuthorisationAssignV2> l_DescendantAssigns = new List<AuthorisationAssignV2>();

        private List<AuthorisationAssignV2> l_Filteredlist = new List<AuthorisationAssignV2>();

        private bool redraw = false;

        /// <summary>
        /// Shares row 3 of the main grid with g and the empty-list label. Later children are drawn
        /// over earlier ones.
        /// </summary>
        private ActivityIndicator ai_Loading;

        private AuthorisationAssignV2 aav_Picked;
        private FontLabel lbl_NoStaffAuthorisationsMsg;
        private StackLayout sl_Authorisations;

        #endregion

        /// <summary>
        /// Builds the whole layout first, then calls GetDescendants, which returns at once because
        /// its work runs inside Task.Run.
        /// </summary>
        public AuthsV2StaffList(DataManager dataManager, AuthsV2Main ParentPage) : base(false)
        {
            DataManager = dataManager;
            s_ParentPage = ParentPage;
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;


            // Rows: 0 filters, 1 nav buttons, 2 search, all auto-sized, and 3 the star-sized
            // content that takes the remaining height.
            Grid g_Main = new Grid() { RowSpacing = 0, ColumnSpacing = 0, Padding = new Thickness(0), BackgroundColor = DataManager.Options.PageBackground };
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            ///filters
            g_Filters = new Grid() { IsVisible = false, BackgroundColor = Color.White, Margin = 10, HeightRequest = 40, AutomationId = "ath_Stf_OpenFilters" };
            // A 40-unit icon column and a star label column. The bar starts hidden (IsVisible
            // false).
            g_Filters.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            g_Filters.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            CachedImageExtended ci = new CachedImageExtended()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreOptionsBlack.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = 5
            };
            g_Filters.Children.Add(ci, 0, 0);

            FontLabel flbl = new FontLabel
            {
                Text = "Filters",
                TextColor = DataManager.Options.DarkerGrey,
                FontFamily = DataManager.Options.TextFamilyLight,
                FontSize = dataManager.Options.SecondaryTextSize,
                Margin = new Thickness(15, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            g_Filters.Children.Add(flbl, 1, 0);

            // Moves the icon below the label in z-order.
            g_Filters.LowerChild(ci);
            // Transparent box spanning both columns of row 0 (left 0, right 2, top 0, bottom 1).
            // It is added last, so it sits on top of the icon and label.
            g_Filters.Children.Add(new BoxView() { Color = Color.Transparent }, 0, 2, 0, 1);
            g_Main.Children.Add(g_Filters);

            // Tapping anywhere on the filter bar opens the filter list.
            g_Filters.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => {
                    DrawFilterList();
                })
            });
            
            // Nav buttons are added only when a multi-user is set. Otherwise the auto-sized row 1
            // stays empty and collapses.
            if (DataManager.MultiUser != null)
            {
                g_Main.Children.Add(new AuthorisationsNavButtons(DataManager, s_ParentPage, AuthsV2Main.AuthorisationsPages.StaffAuthorisations), 0, 1);

            }
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            g = new Grid() { RowSpacing = 0 };
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });


            #region Assessments Listview
            sl_Authorisations = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3


            };

            ScrollView sv_Scroller = new ScrollView()
            {
                Padding = new Thickness(0, 1),
                Content = sl_Authorisations

            };


            // Row 0 of g is left without a child here.
            g.Children.Add(sv_Scroller, 0, 1);
            #endregion

            #region Search
            // Placed in row 2 of the main grid, between the nav buttons and the content.
            g_Search = new Grid()
            {
                ColumnSpacing = 0,
                BackgroundColor = Color.FromHex("f2f2f2")


            };
            g_Search.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
            g_Search.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


            g_Search.Children.Add(new FFImageLoading.Svg.Forms.SvgCachedImage()
            {
                Source = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_search.svg"),
                Margin = new Thickness(6, 2, 2, 2)
            }, 0, 0);

            e_Search = new BorderlessEntry()
            {
                IsEnabled = true,
                IsVisible = true,
                BackgroundColor = Color.Transparent,
                AutomationId = "auths_Search",
                Placeholder = "Search...",
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground
            };
            // Completed runs a search for typed text. TextChanged reacts only when the box is
            // emptied, which resets the list.
            e_Search.Completed += E_Search_Completed;
            e_Search.TextChanged += E_Search_TextChanged;

            g_Search.Children.Add(e_Search, 1, 0);


            g_Main.Children.Add(g_Search, 0, 2);

            #endregion

            #region ActivityIndicator

            ai_Loading = new ActivityIndicator()
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center

            };
            // The indicator, g and the empty-list label all occupy row 3, so whichever is visible
            // shows in the same space.
            g_Main.Children.Add(ai_Loading, 0, 3);


            #endregion
            g_Main.Children.Add(g, 0, 3);

            lbl_NoStaffAuthorisationsMsg = new FontLabel()
            {
                Text = "No Staff Checklists",
                IsVisible = false,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = DataManager.Options.TextFamily
            };
            g_Main.Children.Add(lbl_NoStaffAuthorisationsMsg, 0, 3);
            // With a background image, a single-cell grid layers g_Main over the image, and g_Main
            // turns transparent so the image shows through.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g_Background = new Grid();
                g_Background.Children.Add(new Image()
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                });
                g_Background.Children.Add(g_Main);
                g_Main.BackgroundColor = Color.Transparent;
                Content = g_Background;
            }
            else
            {
                Content = g_Main;
            }

            GetDescendants();
            // GetDescendants never hands the staff it loads to the parent page, whose list
            // (l_Descendants) is what gets drawn; refreshDescendants fills that list and draws it.
            refreshDescendants();
        }

        /// <summary>
        /// Runs each time the page is shown, including when returning from the pushed sign-off
        /// view.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (b_SkipOnAppearing)
            {
                b_SkipOnAppearing = false;
                return;
            }

            if (b_StaffList)
            {
                l_DescendantUsers.Clear();
                // Emptying the search box fires E_Search_TextChanged, which runs a search with an
                // empty query.
                e_Search.Text = "";
                redraw = true;
                l_Breadcrumbs.Clear();
                // The search emptied above has just drawn the list from the cleared l_DescendantUsers;
                // refreshDescendants loads the staff again and draws them once they are in.
                refreshDescendants();
                // Draws from the parent page's current descendant list. refreshDescendants has only
                // just started at this point and has not refilled that list yet.
                DrawStaffList(s_ParentPage.l_Descendants);
                // Waits 1.5 seconds on the calling thread before hiding the overlay.
                Task.Delay(1500).Wait();
                s_ParentPage.OverlayController?.HideOverlay();
            }
            else
            {
                // Passes false, so only the drawing runs and no data is fetched.
                GetStaffGroupsAndAssignsAndHitLinks(false);
            }
            // Cleared on every appearance, except the skipped one, which returns before reaching
            // this line.
            isNavigating = false;
        }

        private void E_Search_Completed(object sender, EventArgs e)
        {
            // Acts only on more than two characters: "jo" is ignored and "joh" searches. It stores
            // the lowered text first so the guard in GetSearchResults passes.
            Entry eSender = (Entry)sender;
            if (eSender.Text.Length > 2)
            {
                s_RecipientSearch = eSender.Text.ToLower();
                GetSearchResults(eSender.Text.ToLower());
            }

        }

        private void E_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry TxtBox = (Entry)sender;
            // Fires only when the box becomes empty, so the query is "". The local branch then
            // matches every user, and the server branch calls the API with an empty searchTerm.
            if (e.NewTextValue.Length == 0)
            {
                s_RecipientSearch = TxtBox.Text.ToLower();
                GetSearchResults(TxtBox.Text.ToLower());

            }
        }

        private void GetSearchResults(string s_query)
        {
            // Both callers set s_RecipientSearch to the same lowered text just before calling, so
            // for them this check passes.
            if (s_query == s_RecipientSearch)
            {
                try
                {
                    List<MultiUserAuthsSummary> l_TempDescendants = new List<MultiUserAuthsSummary>();
                    // Local branch: the parent keeps the full list while only the matches are
                    // drawn. Matching is a case-insensitive substring on FullName, so "ann"
                    // matches "Joanne".
                    if (b_AllDescendants)
                    {
                        s_ParentPage.l_Descendants = l_AllDescendantUsers;

                        foreach (MultiUserAuthsSummary mu in l_AllDescendantUsers.Where(w =>
                                w.FullName.ToLower().Contains(s_query)))
                        {
                            l_TempDescendants.Add(mu);
                        }

                        DrawStaffList(l_TempDescendants);
                    }
                    else
                    {
                        // Server branch: blocks on the API call. Each returned Id is kept only if
                        // it matches an already-loaded MultiUserId, in the order the API returns
                        // them, so unknown Ids are dropped.
                        s_ParentPage.l_Descendants = l_DescendantUsers;
                        (bool success, Resultset results) = Task.Run(async () => await DataManager.api.CallApiAsync<Resultset>("/v2/authorisations/assigns/descendants?searchTerm=" + s_query)).Result;
                        if (success)
                        {
                            foreach (Bravatec.Core.Interfaces.Api.IItem mu in results.Items)
                            {
                                if (s_ParentPage.l_Descendants.Exists(w => w.MultiUserId == mu.Id))
                                {
                                    l_TempDescendants.Add(s_ParentPage.l_Descendants.Where(s => s.MultiUserId == mu.Id).FirstOrDefault());
                                }
                            }
                            // The parent's list becomes the matches. Counts are fetched when there
                            // is at least one match, and an empty list is drawn directly when
                            // there are none.
                            s_ParentPage.l_Descendants = l_TempDescendants;
                            if (l_TempDescendants.Count > 0)
                            {
                                GetStaffCounts();
                            }
                            else
                            {
                                DrawStaffList(l_TempDescendants);
                            }
                        }
                    }

                }
                catch
                {
                    // Any exception in either branch shows this fault message. An unsuccessful API
                    // result draws nothing and shows no message.
                    DataManager.APIFaultMessage("Misc/Search");
                }
            }
        }

        /// <summary>
        /// All loading runs inside Task.Run, so callers continue before any descendant data exists.
        /// Results go only into this page's fields.
        /// </summary>
        private void GetDescendants()
        {
            Dictionary<int, string> l_SiteInfo = new Dictionary<int, string>();
            List<int> l_Sites = new List<int>();

            List<Bravatec.Core.Models.Api.Authorisation.Descendant> l_AllDescendants = new List<Bravatec.Core.Models.Api.Authorisation.Descendant>();

            Task.Run(async () => {
                List<Base_MultiUsersHierarchyInfoLite> l_Descendants = new List<Base_MultiUsersHierarchyInfoLite>() { };

                do
                {
                    // Loops until the reported status is anything other than "no connection".
                    if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() != "no connection")
                    {
                        break;
                    }
                } while (true);

                // Groups are requested only when the list is null or empty. The loop then spins
                // until the list is non-null or the fault flag is set.
                if (DataManager.l_MultiAuthGroups == null || (DataManager.l_MultiAuthGroups != null && DataManager.l_MultiAuthGroups.Count == 0))
                {
                    s_ParentPage.OverlayController?.ChangeOverlayText("Loading Checklists");
                    s_ParentPage.OverlayController?.ShowOverlay();
                    DataManager.GetAuthorisationAssignStaffGroups();
                    do
                    {
                        if (DataManager.l_MultiAuthGroups != null || DataManager.bApiFault)
                        {
                            break;
                        }
                    } while (true);
                }

                // A fault from the group load stops here after evaluating logout, so no
                // descendants are fetched.
                if (DataManager.bApiFault)
                {
                    await DataManager.EvaluateLogoutConditions();
                    return;
                }

                (bool b_GotDescendants, Resultset descendantResults) = DataManager.api.CallApi<Resultset>("/v2/authorisations/assigns/descendants");
                if (b_GotDescendants)
                {
                    foreach (var descendant in descendantResults.Items)
                    {
                        try
                        {
                            // The cast throws for items of another type, and the empty catch skips
                            // them.
                            l_StaffDescendants.Add((AuthorisationAssignV2)descendant);
                        }
                        catch { }
                    }
                    // Takes assignees with a MultiUserId above 0. Distinct uses the assignees'
                    // default equality, so it removes repeated references rather than equal
                    // values.
                    var multi = l_StaffDescendants.Where(w => w.Assignee?.MultiUserId > 0).Select(s => s.Assignee).Distinct().ToList();
                    l_DescendantUsers.AddRange(multi.Cast<MultiUserAuthsSummary>());
                }

                #region Outstanding Counts
                //if site is used -- need filtering
                if (l_StaffDescendants.Exists(w=>w.Assignee?.Site != null))
                {
                    // Site is added to a List<int>, so Assignee?.Site can be null only when
                    // Assignee is null. The check above therefore holds whenever any assign has an
                    // assignee.
                    var Groups = l_StaffDescendants.Where(w => w.Assignee != null).Select(s => s.Assignee.Site).Distinct().ToList();
                    l_Sites.AddRange(Groups);

                    int i_Split = 100;
                    // Number of batches of 100. For example, 250 sites give Ceiling(2.5) = 3, with
                    // starts 0, 100 and 200.
                    int i_TotalLoops = (int)Math.Ceiling((decimal)l_Sites.Count / i_Split);
                    int i_Start = 0;
                    int i_End = 0;

                    for (int i = 0; i < i_TotalLoops; i++)
                    {
                        i_Start = i * i_Split;
                        if (l_Sites.Count > i_Split)
                        {
                            // Count for this batch: the remainder, capped at 100. For 250 sites
                            // this gives 100, 100 and 50; for 80 sites the else branch takes all
                            // 80 in one batch.
                            i_End = (l_Sites.Count - i_Start) < 100 ? (l_Sites.Count - i_Start) : 100;
                        }
                        else
                        {
                            i_End = l_Sites.Count;
                        }
                        var SearchGroupIds = l_Sites.GetRange(i_Start, i_End);


                        // Posts each batch of site ids. If the wait exceeds n_ApiTimeoutDownload,
                        // the fault message is shown while the task keeps running. Only the first
                        // name for each SiteId is kept.
                        if (Task.Run(async () => {
                            (bool success, Resultset results) = await DataManager.api.CallApiAsync<Resultset>($"/v2/site/users", RequestMethod.Post, SearchGroupIds);
                            if (success)
                            {
                                foreach (Site_View site in results.Items)
                                {
                                    if (!l_SiteInfo.ContainsKey((int)site.SiteId))
                                    {
                                        l_SiteInfo.Add((int)site.SiteId, site.Name);
                                    }

                                }
                            }
                        }).Wait(DataManager.n_ApiTimeoutDownload))
                        {
                            // Progress text appears only once every site has been named, for
                            // example "Getting Sites 250/250".
                            if (l_SiteInfo.Count == l_Sites.Count)
                            {
                                s_ParentPage.OverlayController?.ChangeOverlayText($"Getting Sites {l_SiteInfo.Count}/{l_Sites.Count}");
                            }
                        }
                        else
                        {
                            DataManager.APIFaultMessage("auths/v2/sites/name");
                        }

                    }
                }

                try
                {
                    // Only users with a non-null User become hierarchy entries, so this list can
                    // be shorter than l_DescendantUsers.
                    foreach (var multi in l_DescendantUsers)
                    {
                        if(multi.User != null)
                        {
                            l_Descendants.Add(new Base_MultiUsersHierarchyInfoLite
                            {
                                MultiUserId = multi.User.MultiUserId,
                                ExternalRef = multi.User.Hierarchy_Ref,
                                NodeLevel = (int)multi.User.NodeLevel,
                            });
                        }
                       
                    }


                    // Copied to a local before the batch lambdas capture it in the counts URL.
                    int siteIdLocal = DataManager.Options.SiteId;
                    int i_Split = 100;
                    int i_TotalLoops = (int)Math.Ceiling((decimal)l_Descendants.Count / i_Split);
                    int i_Start = 0;
                    int i_End = 0;

                    for (int i = 0; i < i_TotalLoops; i++)
                    {
                        i_Start = i * i_Split;
                        if (l_Descendants.Count > i_Split)
                        {
                            i_End = (l_Descendants.Count - i_Start) < 100 ? (l_Descendants.Count - i_Start) : 100;
                        }
                        else
                        {
                            i_End = l_Descendants.Count;
                        }
                        var SearchGroupIds = l_Descendants.GetRange(i_Start, i_End);

                        // Same batching of 100 as the sites. Each batch's counts are appended to
                        // l_OutstandingDescendants.
                        if (Task.Run(async () => {
                            (bool success, Resultset results) = await DataManager.api.CallApiAsync<Resultset>("/v2/authorisations/assigns/site/" + siteIdLocal + "/hierarchy-counts/multiusers", RequestMethod.Post, SearchGroupIds);
                            if (success)
                            {
                                foreach (var count in results.Items)
                                {
                                    l_OutstandingDescendants.Add((AuthorisationAssignToolCount)count);
                                }
                            }
                        }).Wait(DataManager.n_ApiTimeoutDownload))
                        {
                            if (l_OutstandingDescendants.Count == l_Descendants.Count)
                            {
                                s_ParentPage.OverlayController?.ChangeOverlayText($"Getting Descendants {l_Descendants.Count}/{l_Descendants.Count}");
                            }
                        }
                        else
                        {
                            // Uses the same fault key as the sites batch.
                            DataManager.APIFaultMessage("auths/v2/sites/name");
                        }

                    }

                }
                catch (Exception ex)
                {
                    // Any exception ends the counts stage without a message. The string from
                    // ToString is discarded.
                    ex.ToString();
                }
                #endregion
            });

        }


        /// <summary>
        /// With GetData false it only draws and returns. Otherwise it shows the overlay, waits for
        /// the groups, and then either opens the sign-off view or fetches the assigns.
        /// </summary>
        private void GetStaffGroupsAndAssignsAndHitLinks(bool GetData)
        {
            if (!GetData)
            {
                DrawStaffAuths();
                return;
            }
            // The overlay text is changed only when the overlay is not already showing.
            if (s_ParentPage.OverlayController != null && !s_ParentPage.OverlayController.IsOverlayVisible())
            {
                s_ParentPage.OverlayController.ChangeOverlayText("Loading Checklists");
                s_ParentPage.OverlayController.ShowOverlay();
            }

            do
            {
                // Waits until the group list is null or has items, or loading the groups has
                // failed. A load that answers with no groups leaves the list empty, which this
                // wait cannot tell from a load still under way.
                if (DataManager.l_MultiAuthGroups == null || DataManager.l_MultiAuthGroups.Count != 0 || DataManager.bApiFault)
                {
                    break;
                }
            } while (true);

            try
            {
                // The sign-off view receives this page, and PushAsync is not awaited.
                if (!b_AllDescendants)
                {
                    s_ParentPage.OverlayController?.HideOverlay();
                    b_SkipOnAppearing = false;
                    redraw = true;
                    Navigation.PushAsync(new Bravatec.Xamarin.Shell.Pages.AuthsV2StaffSignOffView(DataManager, i_StaffMuid, s_StaffName, this));

                }
                else
                {
                    // The search bar is hidden, and the ids of all loaded groups are posted for
                    // i_StaffMuid. This expects l_MultiAuthGroups to be non-null here.
                    g_Search.IsVisible = false;
                    (bool success, StaffAssignsEvidence model) = Task.Run(async () => await DataManager.api.CallApiAsync<StaffAssignsEvidence>($"/v1/authorisations/StaffGroupsAuthsAndAssigns?StaffMuid={i_StaffMuid}", RequestMethod.Post, DataManager.l_MultiAuthGroups.Select(t => (int)t.AuthorisationGroupId).ToList())).Result;
                    if (success)
                    {
                        l_DescendantAssigns = model.l_StaffAssigns;
                        // Manager-only assigns stay only when the multi-user has the override key
                        // with value "1". With no such entry the count is 0 and they are filtered
                        // out.
                        if (DataManager.MultiUser.GenericConfigMultiLevel.Count(t => t.Generic_Configuration_Key_Id == (int)Bravatec.Core.Enums.Sql.ConfigurationKey.Authorisation_ManagerOnlyMultiOverride && t.Value == "1") == 0)
                        {
                            l_DescendantAssigns = l_DescendantAssigns.Where(t => !t.Manager_Only).ToList();
                        }

                        dt_DataCall = DateTime.Now;
                        // The uploaded evidence is handed to the parent page rather than kept
                        // here.
                        s_ParentPage.l_StaffAuthEvidence = model.l_EvidenceUploaded;
                    }
                    // Runs whether or not the assigns call succeeded.
                    GetCommentsForUser();
                }

            }
            catch (Exception ex)
            {
                // Exceptions from the push or the fetch are swallowed, and the overlay shown above
                // is not hidden in that case.
                ex.ToString();
            }

        }

    }
}
