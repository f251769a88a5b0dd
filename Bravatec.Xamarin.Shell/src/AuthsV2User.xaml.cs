/*
 * Loads one user's authorisation assignments and shows them as a list, built by
 * DrawUserAuthsV2List, under an optional row of navigation buttons. The constructor builds the
 * layout and then starts GetAllAuthsInfo, which runs on a worker thread. That method fetches
 * groups, authorisations and assignments, then evidence, and then calls GetCommentsAndDraw.
 * GetCommentsAndDraw fetches comments and moves to the main thread to filter the assignments and
 * draw them. Results are shared through fields on DataManager and on the parent AuthsV2Main.
 * l_TempAssigns holds the list that was last drawn, which RedrawPage and the single-authorisation
 * push reuse.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AuthsV2User : MenuContainerPage
    {
        private List<Generic_Configuration> l_ExcludeAuthGroups = new List<Generic_Configuration>();
        private DataManager DataManager;
        private FontLabel lbl_NoAuthorisationsMsg;
        private FontLabel lbl_Authorise;
        private FontLabel lbl_NA;
        /// <summary>
        /// Set by the constructor and passed as both group arguments to every DrawUserAuthsV2List
        /// this page creates.
        /// </summary>
        private string s_ParentGroupId = "Root";
        private FontLabel lbl_Name;
        private ActivityIndicator ai_Loading;
        /// <summary>
        /// Receives the comment and evidence lists fetched here, and is passed on to the nav
        /// buttons, the list control and the single-authorisation page.
        /// </summary>
        private AuthsV2Main s_ParentPage;
        private StackLayout sl_Authorisations;
        ColumnDefinition cd_ProfileBtnCol;
        /// <summary>
        /// Zero means no group was chosen, and GetCommentsAndDraw then draws every assignment
        /// except the excluded ones. Otherwise it draws only this group and all the groups below
        /// it.
        /// </summary>
        private int i_AuthGroupId;
        private readonly Classes.Api api;
        private List<Authorisations> l_ExludeAuthAssigns = new List<Authorisations>();
        /// <summary>
        /// The filtered assignments handed to the list control. RedrawPage and the PushToSingleAuth
        /// step read it again later.
        /// </summary>
        private List<AuthorisationAssignV2> l_TempAssigns = new List<AuthorisationAssignV2>();
        /// <summary>
        /// The full assignment list from the API, with manager-only rows already removed unless the
        /// override config allows them.
        /// </summary>
        private List<AuthorisationAssignV2> l_UserAssigns = new List<AuthorisationAssignV2>();
        /// <summary>
        /// Stays null until GetCommentsAndDraw creates it, so OnAppearing and RedrawPage do nothing
        /// before the first draw.
        /// </summary>
        private DrawUserAuthsV2List control;
        private Grid sl_Filters;
        /// <summary>
        /// When set, the page opens AuthV2Single for the assignment whose AuthorisationId matches,
        /// once loading is done.
        /// </summary>
        private int? PushToSingleAuth;
        public AuthsV2User(DataManager dataManager, AuthsV2Main ParentPage, string s_ParentGroup, string s_Name, int AuthGroupID = 0, int? i_PushToSingleAuth = null) : base(false)
        {
            Title = s_Name;
            DataManager = dataManager;
            s_ParentGroupId = s_ParentGroup;
            s_ParentPage = ParentPage;

            // Uses the "Checklists" entry of PageTitles when one exists, or else the literal word,
            // to build the empty-list message.
            var s_ChecklistsTitle = dataManager.Options.PageTitles != null && dataManager.Options.PageTitles.Keys.Contains("Checklists") ? dataManager.Options.PageTitles["Checklists"] : "Checklists";

            // Only a positive ID is kept, so 0 or a negative value leaves i_AuthGroupId at 0 and
            // selects the unfiltered branch.
            if (AuthGroupID > 0)
            {
                i_AuthGroupId = AuthGroupID;
            }
            PushToSingleAuth = i_PushToSingleAuth;
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = new Thickness(0);

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            var grid = new Grid() { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = DataManager.Options.PageBackground, Padding = new Thickness(0)  };
            // Rows: 0 (auto) holds the filter bar, 1 (auto) holds the nav buttons, 2 (star) holds
            // the list, spinner and empty message.
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            // Nav buttons are added only when a MultiUser exists, and they go in row 1.
            if (DataManager.MultiUser != null)
            {
                grid.Children.Add(new AuthorisationsNavButtons(DataManager, s_ParentPage, AuthsV2Main.AuthorisationsPages.UserAuthorisations), 0, 1);
            }
            // Starts hidden. It is passed to each DrawUserAuthsV2List, which controls it from then
            // on.
            sl_Filters = new Grid()
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(10),
                HeightRequest = 40,
                IsVisible = false,
                AutomationId = "ath_Usr_OpenFilters"
            };
            sl_Filters.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40, GridUnitType.Absolute) });
            sl_Filters.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });



            var img_Ellipsis = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreOptionsBlack.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = new Thickness(5),
            };

            sl_Filters.Children.Add(img_Ellipsis, 0, 0);

            var lbl_Title = new FontLabel()
            {
                Text = "Filters",
                TextColor = DataManager.Options.DarkerGrey,
                FontFamily = DataManager.Options.TextFamilyLight,
                FontSize = dataManager.Options.SecondaryTextSize,
                Margin = new Thickness(15, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            sl_Filters.Children.Add(lbl_Title, 1, 0);

            // Sends the ellipsis image to the back. The transparent BoxView added next spans
            // columns 0–1 of row 0, so it lies over both the image and the title.
            sl_Filters.LowerChild(img_Ellipsis);
            sl_Filters.Children.Add(new BoxView() { Color = Color.Transparent }, 0, 2, 0, 1);
            grid.Children.Add(sl_Filters);
            var grid2 = new Grid() { RowSpacing = 0};
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            grid2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            var grid3 = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = DataManager.Options.PageBackground,
                Padding = new Thickness(7),
                RowSpacing = 0,
                ColumnSpacing = 10,
            };

            grid3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            cd_ProfileBtnCol = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            grid3.ColumnDefinitions.Add(cd_ProfileBtnCol);

            sl_Authorisations = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
            };
            var scrollView = new ScrollView
            {
                Content = sl_Authorisations
            };
            scrollView.Padding = new Thickness(0,1);
            // Goes in row 1 of grid2. Row 0 of grid2 is an auto-sized row with nothing placed in
            // it.
            grid2.Children.Add(scrollView, 0, 1);
            ai_Loading = new ActivityIndicator
            {
                Color = DataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The spinner, grid2 and the empty message share row 2 and overlap. The spinner keeps
            // turning until GetCommentsAndDraw hides it.
            grid.Children.Add(ai_Loading, 0, 2);
            grid.Children.Add(grid2, 0, 2);

            lbl_NoAuthorisationsMsg = new FontLabel
            {
                Text = "No " + s_ChecklistsTitle,
                IsVisible = false,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamily
            };
            grid.Children.Add(lbl_NoAuthorisationsMsg, 0, 2);
            // With a background image, the main grid is layered over the image inside an outer
            // grid, and that outer grid becomes Content.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {

                var grid4 = new Grid();
                grid4.Children.Add(new Image()
                {
                    Source = DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                }, 0, 0);
                grid4.Children.Add(grid);
                Content = grid4;
            }
            else
            {
                Content = grid;
            }
            // Called last so every control it touches already exists. It is async void and not
            // awaited, so the constructor returns before any data arrives.
            GetAllAuthsInfo();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // When the page shows again, it redraws the group that was last clicked in the list
            // control.
            if (control != null && !string.IsNullOrWhiteSpace(control.s_ClickedGroup))
            {
                RedrawPage(control.s_ClickedGroup);
            }
        }
        /// <summary>
        /// Clears the stack and sets both the clicked group and the parent of the control to the
        /// given group. It then redraws from l_TempAssigns, with isNavigating set before the draw.
        /// </summary>
        public void RedrawPage(string group)
        {
            if (control != null)
            {
                control.isNavigating = true;
                sl_Authorisations.Children.Clear();

                control.s_ClickedGroup = control.s_Parent = group;
                control.DrawAuthsList(DataManager, l_TempAssigns, group);
            }
        }
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            // Content is a Grid in both layouts. Children[0] is the nav buttons only when there is
            // no background image and a MultiUser exists; otherwise it is the image or the filter
            // bar, and nothing happens.
            if (((Grid)Content).Children[0] is AuthorisationsNavButtons)
            {
                ((AuthorisationsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by GetAllAuthsInfo. The comment fetch blocks there
        /// through .Result, and only the UI work is sent to the main thread.
        /// </summary>
        private void GetCommentsAndDraw()
        {
            try
            {
                var api = new Classes.Api(null, null);
                // Item2 carries the payload. If the call fails or the list is null, the exception
                // is caught and the parent page keeps its earlier comment list.
                var l_Comments = Task.Run(async () => { return await api.CallApiAsync<List<AuthorisationAssignComment>>("/v1/authorisations/AuthCommentList"); }).Result.Item2;
                // Only comments that are not archived are kept on the parent page for later use by
                // AuthV2Single.
                s_ParentPage.l_UserAuthComments = l_Comments.Where(w => !w.Archived).ToList();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
                
            Device.BeginInvokeOnMainThread(() =>
            {
                sl_Authorisations.Children.Clear();
                if (i_AuthGroupId > 0)
                {
                    try
                    {
                        // Starts from the assignments that sit directly in the chosen group; the
                        // loop below adds those of its descendants.
                        l_TempAssigns = l_UserAssigns.Where(w => w.AuthorisationGroupID == i_AuthGroupId).ToList();
                        var b_MoreChildGroups = true;
                        var l_ParentGroupIds = new List<int> { i_AuthGroupId };
                        try
                        {
                            // Each pass adds assignments from every child of the current groups,
                            // then descends into all of those children. The loop ends when none
                            // of the current groups has children.
                            while (b_MoreChildGroups)
                            {
                                if (DataManager.l_MultiAuthGroups.Any(t => l_ParentGroupIds.Any(p => t.ParentGroupId == p)))
                                {
                                    foreach (var ag in DataManager.l_MultiAuthGroups.Where(w => l_ParentGroupIds.Any(p => w.ParentGroupId == p)))
                                    {
                                        l_TempAssigns.AddRange(l_UserAssigns.Where(w => w.AuthorisationGroupID == ag.AuthorisationGroupId));
                                    }
                                    // Example: group 5 has child 7, and 7 has child 9. The first
                                    // pass adds 7's assignments and makes [7] the current groups.
                                    // The second adds 9's and makes [9] current. The third finds
                                    // no children and stops.
                                    l_ParentGroupIds = DataManager.l_MultiAuthGroups.Where(w => l_ParentGroupIds.Any(p => w.ParentGroupId == p)).Select(s => (int)s.AuthorisationGroupId).ToList();
                                }
                                else
                                {
                                    b_MoreChildGroups = false;
                                }
                            }
                        }
                        catch
                        {
                        }
                        // This call is already on the main thread, so the inner callback is only
                        // queued. It runs after the rest of the outer callback, which includes
                        // hiding the spinner and the PushToSingleAuth step.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            control = new DrawUserAuthsV2List(
                                   DataManager,
                                   l_TempAssigns,
                                   s_ParentGroupId,
                                   s_ParentGroupId,
                                   sl_Authorisations,
                                   sl_Filters,
                                   lbl_NoAuthorisationsMsg,
                                   s_ParentPage,
                                   new List<Generic_Dependency>());
                            sl_Authorisations.Children.Add(control);
                        });
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }

                }
                else
                {
                    // Copies every user assignment, then removes the first assignment found for
                    // each excluded AuthorisationId.
                    l_TempAssigns = l_UserAssigns.ToList();
                    foreach (Authorisations aav_Rem in l_ExludeAuthAssigns)
                    {
                        AuthorisationAssignV2 aav = l_TempAssigns.FirstOrDefault(f => f.AuthorisationId == aav_Rem.AuthorisationId);
                        if (aav != null)
                            l_TempAssigns.Remove(aav);
                    }
                    control = new DrawUserAuthsV2List(
                                                DataManager,
                                                l_TempAssigns,
                                                s_ParentGroupId,
                                                s_ParentGroupId,
                                                sl_Authorisations,
                                                sl_Filters,
                                                lbl_NoAuthorisationsMsg,
                                                s_ParentPage,
                                                new List<Generic_Dependency>());
                    sl_Authorisations.Children.Add(control);
                }

                // Hides the spinner after the list is drawn, or after it is queued in the group
                // branch.
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;
                if (PushToSingleAuth.HasValue)
                {
                    // AuthorisationId is cast to int for comparison with the requested ID. If no
                    // assignment matches, no page is pushed.
                    AuthorisationAssignV2 aav_PushRow = l_TempAssigns.FirstOrDefault(a => (int)a.AuthorisationId == PushToSingleAuth.Value);
                    if (aav_PushRow != null)
                    {
                        List<AuthorisationAssignV2> l_AuthAssigns = l_TempAssigns.ToList();
                        List<AuthorisationAssignV2> l_SortedAssigns = l_AuthAssigns.ToList();
                        List<AuthorisationAssignV2> l_Assigns = new List<AuthorisationAssignV2>();
                        // Loops over a separate copy, so moving items in l_AuthAssigns does not
                        // disturb the loop. Each assignment with Allowcomments == 99 whose group
                        // has more than one assignment is moved to just after that group's last
                        // remaining assignment.
                        foreach (AuthorisationAssignV2 aav in l_SortedAssigns.Where(w => w.Allowcomments == 99))
                        {
                            if (l_AuthAssigns.Where(t => t.AuthorisationGroupID == aav.AuthorisationGroupID).Count() > 1)
                            {
                                l_AuthAssigns.Remove(aav);
                                // Example: [A(g1, 99), B(g1), C(g2)]. The count for g1 is 2, so A
                                // is removed, leaving [B, C]. The last g1 item, B, is at index 0,
                                // so A is inserted at 1, giving [B, A, C].
                                l_AuthAssigns.Insert(l_AuthAssigns.IndexOf(l_AuthAssigns.Where(t => t.AuthorisationGroupID == aav.AuthorisationGroupID).Last()) + 1, aav);
                            }
                        }
                        l_Assigns = l_AuthAssigns.ToList();
                        // The single page gets the reordered list and the parent page's current
                        // comment list.
                        Navigation.PushAsync(new AuthV2Single(DataManager, aav_PushRow, s_ParentPage, l_Assigns, s_ParentPage.l_UserAuthComments));
                    }
                }
            });
        }
        /// <summary>
        /// Blocks until the API reports whether it is enabled, and returns false if the call
        /// throws.
        /// </summary>
        private bool CheckIsApiEnabled()
        {
            try
            {
                var dm = DataManager;
                return Task.Run(async () => { return await new Classes.Api(dm, null).IsApiEnabled(); }).Result;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// All the work runs inside Task.Run, and each API call blocks there through .Result. If
        /// the groups call fails, nothing is drawn and the spinner keeps turning.
        /// </summary>
        private async void GetAllAuthsInfo()
        {
            

            await Task.Run(() =>
            {
                            //Get All Authorsation Groups, Authorisations And Assigns For User
                            var groupsCall = Task.Run(async () => { return await DataManager.api.CallApiAsync<GroupsAuthsAndAssigns>(@"/v1/authorisations/GroupsAuthsAndAssigns"); }).Result;
                            var b_Success = groupsCall.Item1;
                            var grpsAuthsAssgs = groupsCall.Item2;

                            if (b_Success)
                            {
                                // These lists are stored on the shared DataManager, where
                                // GetCommentsAndDraw reads l_MultiAuthGroups to walk child groups.
                                DataManager.l_MultiAuths = grpsAuthsAssgs.l_Auths;
                                DataManager.l_MultiAuthGroups = grpsAuthsAssgs.l_AuthGroups;
                                l_UserAssigns = grpsAuthsAssgs.l_AuthAssigns;

                                // Manager-only assignments are removed unless the MultiUser has
                                // the override key set to "1". With no MultiUser, the `?.` gives
                                // null, which is not true, so they are removed.
                                if (DataManager.MultiUser?.GenericConfigMultiLevel.Any(t => t.Generic_Configuration_Key_Id == (int)Core.Enums.Sql.ConfigurationKey.Authorisation_ManagerOnlyMultiOverride && t.Value == "1") != true)
                                {
                                    l_UserAssigns = l_UserAssigns.Where(t => !t.Manager_Only).ToList();
                                }
                                try
                                {
                                    // Evidence is requested for the current MultiUser. A failed
                                    // call or a thrown exception still sets b_AuthResourcesCalled
                                    // and goes on to draw.
                                    var evidenceCall = Task.Run(async () => { return await DataManager.api.CallApiAsync<AuthEvidence>($"/v1/authorisations/Evidence?MultiUserId={DataManager.MultiUser.MultiUserId}"); }).Result;
                            var b_EvidenceSuccess = evidenceCall.Item1;
                            var Evidence = evidenceCall.Item2;
                            if (b_EvidenceSuccess)
                                    {
                                        // Viewed resources and the resource config are kept on
                                        // DataManager. The evidence config and the uploaded
                                        // evidence go to the parent page.
                                        DataManager.l_ResourceIdsViewed = Evidence.l_ViewedResourceIds;
                                        DataManager.l_MultiAuthResourceConfig = Evidence.l_ResourceConfig;
                                        s_ParentPage.l_ResourceNeedUpload= Evidence.l_EvidenceConfig;
                                        s_ParentPage.l_UserAuthEvidence = Evidence.l_EvidenceUploaded;
                                        DataManager.b_AuthResourcesCalled = true;
                                        GetCommentsAndDraw();
                                    }
                                    else
                                    {
                                        DataManager.b_AuthResourcesCalled = true;
                                        GetCommentsAndDraw();
                                    }
                                }
                                catch 
                                {
                                    DataManager.b_AuthResourcesCalled = true;
                                    GetCommentsAndDraw();
                                }
                            }
                        });
        }
    }
}
