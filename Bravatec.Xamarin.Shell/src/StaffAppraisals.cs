/*
 * Shows one employee's appraisal assignments as a list page and lets the user open, archive or
 * restore them, change their managers, or start a new appraisal. The constructor takes the parent
 * page's assignments for this employee, lays out a grid with a header, a list view and a spinner,
 * draws the list, and then asynchronously fetches the appraisals the current user may start,
 * adding a "New" button when there are any. DrawAppraisals rebuilds the rows on the main thread,
 * filtered by archive state and optional status filters. Each row item keeps a reference back to
 * this page, so archiving edits l_StaffAssigns and redraws. The static CheckSelection checks an
 * appraisal's visibility configuration and either warns that manager selection is not configured
 * or opens an AppraisalSelection page.
 */
using Bravatec.Core.Models.Api.Appraisal;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A page listing one employee's assignments, built from data already loaded by an
    /// AppraisalsPage rather than fetched here.
    /// </summary>
    public class StaffAppraisals : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Site links copied from the parent page; a link whose Object_Id equals an assignment id
        /// adds its Link_Description to that row's title.
        /// </summary>
        List<Bravatec.Xamarin.Forms.GenericLink> l_SiteLink;
        private DataManager DataManager;
        internal List<Bravatec.Xamarin.Forms.AppraisalAssignView> l_Assigns;
        /// <summary>
        /// This employee's assignments and the source for every redraw. It is internal so that row
        /// items can change an entry's archive fields and draw the list again.
        /// </summary>
        internal List<Bravatec.Xamarin.Forms.AppraisalAssignView> l_StaffAssigns;
        internal List<Bravatec.Xamarin.Forms.AppraisalAssignView> l_StaffNames;
        private AppraisalsPage s_ParentPage;
        private Bravatec.Xamarin.Forms.AppraisalAssignView clickedMuid;

        private Color c_AlternatingRowColour;
        ActivityIndicator ai_Loading;
        /// <summary>
        /// The employee's multi-user id from the constructor, used when starting a new appraisal
        /// and when opening an assignment.
        /// </summary>
        int i_muId;
        bool b_GenericConfigAdminUser;
        ListView lv_StaffAppraisals;
        Grid g_Main;
        Grid g_Headers;
        /// <summary>
        /// True shows unarchived assignments and false shows archived ones; it is the inverse of
        /// the constructor's ArchiveState.
        /// </summary>
        bool ActiveState;

        /// <summary>
        /// Both the base call and the redraw run only while the shared DataManager flag
        /// b_RefreshAppraisalAssignList is set. The flag is not cleared here, so every later
        /// appearance redraws too.
        /// </summary>
        protected override void OnAppearing()
        {
            if (this.DataManager.b_RefreshAppraisalAssignList)
            {
                base.OnAppearing();
                DrawAppraisals(l_StaffAssigns, ActiveState);
            }
        }

        /// <summary>
        /// Status strings that rows must match exactly; a null or empty list turns off status
        /// filtering.
        /// </summary>
        List<String> FilterStates = new List<string>();
        List<Bravatec.Core.Models.Sql.Tables.AppraisalAssign> l_Temp = new List<Bravatec.Core.Models.Sql.Tables.AppraisalAssign>();
        /// <summary>
        /// The single list bound as ItemsSource; it is cleared and refilled on each draw.
        /// </summary>
        List<AppraisalListViewItem> l_ItemsToDraw = new List<AppraisalListViewItem>();
        /// <summary>
        /// Appraisals the current user may start, filled in by CheckMyNewAppraisalsButton. Rows
        /// drawn before that call returns get a placeholder config instead.
        /// </summary>
        List<Appraisal_Config_Visibility> l_MyAppraisalConfig = new List<Appraisal_Config_Visibility>();
        /// <summary>
        /// ArchiveState true opens the page on archived assignments. Filters holds the status
        /// strings used by DrawAppraisals.
        /// </summary>
        public StaffAppraisals(DataManager dataManager, int MuId, string Employee, AppraisalsPage ParentPage, bool ArchiveState, List<String> Filters) : base(false)
        {
            s_ParentPage = ParentPage;
            this.DataManager = dataManager;
            c_AlternatingRowColour = Color.White;
            i_muId = MuId;
            this.BackgroundColor = this.DataManager.Options.PageBackground;
            this.Padding = 0;
            this.Title = Employee;
            ActiveState = !ArchiveState;
            FilterStates = Filters;
            if (this.DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = this.DataManager.Options.BackgroundImage;
            }
            NavigationPage.SetHasBackButton(this, this.DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, this.DataManager.Options.ShowNavBarMenu);
            #region set up grid
            g_Main = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = this.DataManager.Options.PageBackground
            };
            // Row 0 sizes to its content and later holds the "New" button, if one is added.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Row 1 takes the remaining height and holds the header, the list and the spinner,
            // overlapping.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Row 2 has zero height.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
            g_Headers = new Grid
            {
                BackgroundColor = Color.White,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            g_Headers.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40, GridUnitType.Absolute) });
            // Columns: a 10-unit gutter, a stretching title column, a 120-unit status column and a
            // 50-unit column with no header label.
            g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
            g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) });
            g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            g_Headers.Children.Add(new Label
            {
                Text = s_ParentPage.AppraisalsTerm,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            }, 1, 0);
            g_Headers.Children.Add(new Label
            {
                Text = "Status",
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);
            // The header shares row 1 with the list view; the list's 40-unit top margin below
            // keeps the 40-high header visible above the rows.
            g_Main.Children.Add(g_Headers, 0, 1);
            #endregion
            #region Set up listview
            lv_StaffAppraisals = new ListView(ListViewCachingStrategy.RetainElement)
            {
                RowHeight = 70,
                BackgroundColor = this.DataManager.Options.PageBackground,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "apr_StaffListView"
            };
            AutomationProperties.SetIsInAccessibleTree(lv_StaffAppraisals, false);
            lv_StaffAppraisals.Margin = new Thickness(0, 40, 0, 0);
            // Each row is created from the ListViewAppraisals type, with an AppraisalListViewItem
            // as its item.
            lv_StaffAppraisals.ItemTemplate = new DataTemplate(typeof(Bravatec.Xamarin.Forms.ListViewAppraisals));
            // Taps open the assignment; see Lv_StaffAppraisals_ItemTapped.
            lv_StaffAppraisals.ItemTapped += Lv_StaffAppraisals_ItemTapped;
            g_Main.Children.Add(lv_StaffAppraisals, 0, 1);
            #endregion
            #region add loading bar
            ai_Loading = new ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The spinner sits over the list in the same cell and is hidden at the end of
            // DrawAppraisals.
            g_Main.Children.Add(ai_Loading, 0, 1);
            #endregion
            this.Content = g_Main;

            #region pull data locally
            // ToList makes a new list, so the rows can add or remove entries here without changing
            // the parent's list.
            l_StaffAssigns = ParentPage.l_Assigns.Where(w => w.EmployeeMultiUserId == MuId).ToList();
            l_SiteLink = ParentPage.l_SiteLink;
            // The list is drawn from local data before the config fetch below completes, so the
            // first draw may run with an empty l_MyAppraisalConfig.
            DrawAppraisals(l_StaffAssigns, ActiveState);
            #endregion
            CheckMyNewAppraisalsButton();
        }
        /// <summary>
        /// Runs without being awaited. It fetches the appraisals the current user may start and,
        /// only when at least one comes back, adds a "New" button to grid row 0.
        /// </summary>
        private async void CheckMyNewAppraisalsButton()
        {
            var result = await DataManager.api.CallApiAsync<List<Appraisal_Config_Visibility>>("/v2/appraisals/Visible", Bravatec.Xamarin.Forms.RequestMethod.GET);
            if (result.Item2 != null)
            {
                l_MyAppraisalConfig = new List<Appraisal_Config_Visibility>();
                l_MyAppraisalConfig = result.Item2;

                if (l_MyAppraisalConfig.Any())
                {
                    Bravatec.Xamarin.Forms.BackgroundButton bb = new Bravatec.Xamarin.Forms.BackgroundButton
                    {
                        BackgroundColor = DataManager.Options.Primary,
                        TextColor = DataManager.Options.MainButtonText,
                        CornerRadius = DataManager.Options.MainButtonBorders,
                        FontFamily = DataManager.Options.TextFamily,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        Text = "New " + s_ParentPage.AppraisalsTermSingular.ToLower(),
                        HeightRequest = 50,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = 5,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    // Left 0, right 1, top 0, bottom 1 puts the button in column 0 of the
                    // auto-sized row 0, above the header.
                    g_Main.Children.Add(bb, 0, 1, 0, 1);
                    bb.Clicked += async (sender, e) =>
                    {
                        // The sheet labels are numbered, and they are keyed by AppraisalId. An
                        // AppraisalId that appears twice would make Add throw. For example,
                        // configs titled "Annual" and "Probation" show as "1) Annual" and "2)
                        // Probation".
                        Dictionary<Int64, String> DisplayActionOptions = new Dictionary<long, string>();
                        int i_Index = 1;
                        l_MyAppraisalConfig.ForEach(f =>
                        {
                            DisplayActionOptions.Add(f.AppraisalId, i_Index.ToString() + ") " + f.Title);
                            i_Index++;
                        });


                        var action = await Application.Current.MainPage.DisplayActionSheet("Select " + s_ParentPage.AppraisalsTermSingular, "Cancel", null, DisplayActionOptions.Select(a => a.Value).ToArray());
                        // The action sheet returns the chosen label, or "Cancel". A label that
                        // matches no entry gives the default pair with key 0, so nothing is
                        // started.
                        var chosenAppraisal = DisplayActionOptions.LastOrDefault(l => l.Value == action);
                        if (chosenAppraisal.Key != 0)
                        {
                            var c = l_MyAppraisalConfig.First(f => f.AppraisalId == chosenAppraisal.Key);
                            if (c != null)
                            {
                                // A new appraisal: there are no manager or line manager ids yet,
                                // and AssignId 0 selects CheckSelection's strict path. The line
                                // manager type is required only when HasLineManager equals 1.
                                CheckSelection(DataManager, i_muId, null, c, null, s_ParentPage.AppraisalsTermSingular, "Start " + s_ParentPage.AppraisalsTermSingular, 0, (c.HasLineManager != null && c.HasLineManager == 1));
                            }
                        }


                    };
                }

            }
        }
        /// <summary>
        /// Filters the list it is given, not the field, so callers choose the source. It sorts by
        /// AssignDate and binds new row items. The work is marshalled to the main thread because it
        /// is also called from async callbacks.
        /// </summary>
        void DrawAppraisals(List<Bravatec.Xamarin.Forms.AppraisalAssignView> AppraisalsList, bool ActiveAppraisals)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The same l_ItemsToDraw instance is bound again each time, so it is detached
                // before it is cleared and refilled.
                lv_StaffAppraisals.ItemsSource = null;
                l_ItemsToDraw.Clear();
                // Archive state comes only from ArchivedDate: null means active.
                if (ActiveAppraisals)
                {
                    AppraisalsList = AppraisalsList.Where(w => w.ArchivedDate == null).ToList();
                }
                else
                {
                    AppraisalsList = AppraisalsList.Where(w => w.ArchivedDate != null).ToList();
                }
                if (FilterStates != null && FilterStates.Count > 0)
                {
                    AppraisalsList = AppraisalsList.Where(w => FilterStates.Contains(w.AppraisalStatus)).ToList();
                }
                // When nothing is left after filtering, ItemsSource stays null and the list shows
                // empty.
                if (AppraisalsList?.Count > 0)
                {
                    c_AlternatingRowColour = Color.White;


                    // Ascending by AssignDate; assignments with a null date sort first.
                    foreach (var aav in AppraisalsList.OrderBy(o => o.AssignDate))
                    {
                        AppraisalListViewItem alvi = new AppraisalListViewItem
                        {
                            AppraisalId = aav.AppraisalId,
                            AppraisalAssignId = aav.AppraisalAssignId,
                            AppraisalStatus = aav.AppraisalStatus,
                            Employee = aav.Employee,
                            EmployeeMultiUserId = aav.EmployeeMultiUserId,
                            Manager = aav.Manager,
                            ManagerMultiUserId = aav.ManagerMultiUserId,
                            CompleteDate = aav.CompleteDate,
                            LineManComments = aav.LineManComments,
                            LineManager = aav.LineManager,
                            LineManagerMultiUserId = aav.LineManagerMultiUserId,
                            AssignDate = aav.AssignDate,
                            AppraisalTerm = aav.AppraisalTerm,
                            AppraisalEnded = aav.AppraisalEnded,
                            Title = aav.Title,
                            MultiId = aav.MultiId,
                            MeetingDate = aav.MeetingDate,
                            MeetingLocation = aav.MeetingLocation,
                            ManagerPositionId = aav.ManagerPositionId,
                            EmployeeMultiId = aav.EmployeeMultiId,
                            EmployeeSiteId = aav.EmployeeSiteId,
                            EmployeeDivisionId = aav.EmployeeDivisionId,
                            EmployeePositionId = aav.EmployeePositionId,
                            Introduction = aav.Introduction,
                            IntroVideoUrl = aav.IntroVideoUrl,
                            DarkTextColour = DataManager.Options.DarkText,
                            GridBackgroundColour = Color.White,
                            AppraisalAssignClassId = aav.AppraisalAssignId.ToString(),
                            dm_DataManager = DataManager,
                            staffAppraisals = this,
                            Restore = aav.ArchivedById != null ? 1 : 0,
                            ArchiveRestore = aav.ArchivedById != null ? "Restore" : "Archive"

                        };
                        alvi.GreyTextColour = DataManager.Options.DarkGrey;
                        alvi.StatusText = aav.AppraisalStatus;
                        alvi.AssignDateText = aav.AssignDate != null ? aav.AssignDate.Value.ToString("dd/MM/yyyy") : "";
                        alvi.ManagerText = "Manager: " + aav.Manager;
                        alvi.GreyDividerColour = DataManager.Options.PageBackground;
                        // Uses the user's visible config for this appraisal if there is one.
                        // Otherwise it uses a placeholder carrying only the AppraisalId, whose
                        // HasLineManager is null, so no line manager is required when managers are
                        // changed.
                        alvi.appr = l_MyAppraisalConfig.Exists(f => f.AppraisalId == aav.AppraisalId) ? l_MyAppraisalConfig.First(f => f.AppraisalId == aav.AppraisalId) : new Appraisal_Config_Visibility { AppraisalId = aav.AppraisalId };
                        alvi.AppraisalsTermSingular = s_ParentPage.AppraisalsTermSingular;

                        #region draw details page

                        // The hint is on when the status mentions "Line Manager" and the current
                        // user is the line manager.
                        alvi.OrangeHintOn = (aav.AppraisalStatus.Contains("Line Manager") && aav.LineManagerMultiUserId.HasValue && aav.LineManagerMultiUserId == DataManager.MultiUser.MultiUserId);
                        if (!alvi.OrangeHintOn)
                        {
                            // Otherwise && binds before ||, so the hint is on when the status
                            // mentions "Manager" but not "Line Manager" and the user is the
                            // manager, or when the status is exactly "Awaiting Both" for any user.
                            // For example, "Awaiting Manager" lights up only for the manager.
                            alvi.OrangeHintOn = ((aav.AppraisalStatus.Contains("Manager") && !aav.AppraisalStatus.Contains("Line Manager")) && aav.ManagerMultiUserId == DataManager.MultiUser.MultiUserId || aav.AppraisalStatus == "Awaiting Both"); //if awaiting both and line manager is yet to start their awaiting input
                        }


                        Bravatec.Xamarin.Forms.GenericLink sl_Review = new Bravatec.Xamarin.Forms.GenericLink();
                        if (l_SiteLink != null)
                        {
                            // FirstOrDefault gives null when no link matches, which leaves the
                            // plain title below.
                            sl_Review = l_SiteLink.FirstOrDefault(f => f.Object_Id == aav.AppraisalAssignId);
                        }

                        if (aav.CompleteDate != null)
                        {
                            if (sl_Review != null)
                                alvi.TitleText = aav.Title + " - " + sl_Review.Link_Description;
                            else
                                alvi.TitleText = aav.Title;

                        }
                        else
                        {
                            if (sl_Review != null)
                                alvi.TitleText = aav.Title + " - " + sl_Review.Link_Description;
                            else
                                alvi.TitleText = aav.Title;

                        }
                        alvi.AssignDateText = aav.AssignDate != null ? aav.AssignDate.Value.ToString("dd/MM/yyyy") : "";

                        l_ItemsToDraw.Add(alvi);
                        #endregion
                    }
                    // Binding happens only after every item is built.
                    lv_StaffAppraisals.ItemsSource = l_ItemsToDraw;
                }
                // The spinner is hidden even when no rows were drawn.
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;

            });
        }
        /// <summary>
        /// Opens the tapped assignment using the matching entry from l_StaffAssigns, not the row
        /// item.
        /// </summary>
        private void Lv_StaffAppraisals_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }
            ListView l = (ListView)sender;
            // Clearing the selection removes the highlight and lets the same row be tapped again.
            l.SelectedItem = null;

            AppraisalListViewItem alvi = e.Item as AppraisalListViewItem;

            var assign = l_StaffAssigns.First(f => f.AppraisalAssignId == alvi.AppraisalAssignId);
            // This AppraisalId is blocked with an alert instead of opening.
            if (assign.AppraisalId == 389)
            {
                DisplayAlert("Oops!", "You cannot access the Care Certificate on a mobile device", "OK");
                return;
            }
            // The role defaults to "Admin" when the user is neither manager nor line manager.
            // Manager is checked first, so a user who is both gets "Manager".
            var role = "Admin";
            if (assign.ManagerMultiUserId == DataManager.MultiUser.MultiUserId)
            {
                role = "Manager";
            }
            else if (assign.LineManagerMultiUserId != null && assign.LineManagerMultiUserId == DataManager.MultiUser.MultiUserId)
            {
                role = "LineManager";
            }
            Navigation.PushAsync(new AppraisalsContent(DataManager, i_muId, role, assign));
        }

        /// <summary>
        /// Works out which manager role can be selected for an appraisal. AssignId 0 means a new
        /// assignment and any other value means editing one. When changeLineManager is set and the
        /// appraisal is configured for it, the line manager selection opens instead of the manager
        /// one.
        /// </summary>
        public static async void CheckSelection(DataManager dm_DataManager, int EmployeeMultiUserId, int? ManagerMultiUserId, Appraisal_Config_Visibility aapr, int? LineManagerMultiUserId,
                                                string AppraisalsTerm, string ButtonText, int AssignId, bool HasLineManager, bool changeLineManager = false)
        {
            // Config types that manager selection depends on: 1 and 2 always, and 3 when the
            // appraisal has a line manager.
            List<int> requiredTypes = new List<int>
            {
                1,//employee category
                2//manager category
            };
            if (HasLineManager)
            {
                requiredTypes.Add(3);//add in line manager category if appraisal requires. 3 isn't always included as some appraisals do not have a line manager option
            }
            var ShowNoConfigMessage = false;
            var result = await dm_DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>($"/v2/appraisals/visibility/{aapr.AppraisalId}", Bravatec.Xamarin.Forms.RequestMethod.GET);
            // A missing result or item list becomes an empty list, which leads to the "not
            // configured" message.
            List<Appraisal_Config_Visibility> acv = result.Item2?.Items?.Cast<Appraisal_Config_Visibility>().ToList() ?? new List<Appraisal_Config_Visibility>();
            if (!acv.Any())
            {//nothing configured=message
                ShowNoConfigMessage = true;
            }
            if (AssignId == 0)
            {//brand new completely=requires same configurations before moving forward
                // For a new assignment, every required type must be configured. For example, with
                // HasLineManager false, types {1, 2} pass but {1} shows the message.
                requiredTypes.ForEach(x =>
                {
                    if (!acv.Exists(e => e.ConfigTypeId == x))
                    {
                        ShowNoConfigMessage = true;
                    }
                });
            }
            else
            {//editing
                // When editing, one configured entry of a required type is enough. For example,
                // types [5, 2] set the flag true at 5 and then false at 2, and the loop stops. An
                // empty list skips the loop and keeps the flag set above.
                foreach (var x in acv)
                {
                    if (requiredTypes.Exists(e => e == x.ConfigTypeId))
                    {
                        ShowNoConfigMessage = false;
                        break;
                    }
                    else
                    {
                        ShowNoConfigMessage = true;
                    }
                }
            }
            if (ShowNoConfigMessage)
            {
                await Application.Current.MainPage.DisplayAlert("Manager selection", "Manager selection hasn't been configured for this " + AppraisalsTerm.ToLower() + ".", "OK");
            }
            else
            {//display selection screen. By now appraisal will be in db so inserting selection will work

                // The line manager picker (type 3) opens only when type 3 is configured and a
                // change of line manager was asked for. Every other case, including such a request
                // without type 3 config, opens the manager picker (type 2).
                if (acv.Exists(e => e.ConfigTypeId == 3) && changeLineManager)//is line manager but is trying to change line manager
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dm_DataManager, new List<long> { EmployeeMultiUserId }, LineManagerMultiUserId, aapr, 3, AppraisalsTerm, false, false, ButtonText, AssignId, HasLineManager));//if it has the line manager type show the line manager options
                }
                else
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dm_DataManager, new List<long> { EmployeeMultiUserId }, ManagerMultiUserId, aapr, 2, AppraisalsTerm, false, false, ButtonText, AssignId, HasLineManager));//else if its a manager show the manager alone
                }
            }
        }
        /// <summary>
        /// Returning false leaves the back button to its default handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
        /// <summary>
        /// The row model. It extends the assignment with display text, colours and commands, and it
        /// holds references back to the page and DataManager that the commands use.
        /// </summary>
        public class AppraisalListViewItem : Bravatec.Xamarin.Forms.AppraisalAssignView
        {

            public StaffAppraisals staffAppraisals { get; set; }

            public Color GridBackgroundColour { get; set; }
            public bool OrangeHintOn { get; set; }

            public Color DarkTextColour { get; set; }
            public String TitleText { get; set; }
            public String AssignDateText { get; set; }
            public String AppraisalAssignClassId { get; set; }
            public int Restore { get; set; }
            public String ArchiveRestore { get; set; }

            public DataManager dm_DataManager { get; set; }
            /// <summary>
            /// Both commands report themselves as able to execute only while this is false.
            /// </summary>
            bool _navigating;
            public bool Navigating
            {
                get
                {
                    return _navigating;
                }
                set
                {
                    _navigating = value;
                }
            }
            public Color GreyTextColour { get; set; }
            public String ManagerText { get; set; }
            public String StatusText { get; set; }
            /// <summary>
            /// These font values are read from dm_DataManager each time, so dm_DataManager must be
            /// set before the row is shown.
            /// </summary>
            public string SecondaryFont
            {
                get { return this.dm_DataManager.Options.TextFamily; }
            }
            public double TitleFontSize
            {
                get { return this.dm_DataManager.Options.SecondaryTextSize; }
            }
            public double NormalFontSize
            {
                get { return this.dm_DataManager.Options.PrimaryTextSize; }
            }
            public Color GreyDividerColour { get; set; }

            Command _archiveItem;
            public Command ArchiveItem
            {
                get
                {
                    // The command is created once per item, on first access.
                    return _archiveItem ?? (_archiveItem = new Command(execute: ExecuteArchiveItem, canExecute: () =>
                    {
                        return !this.Navigating;
                    }));
                }
            }
            public Appraisal_Config_Visibility appr { get; set; }

            /// <summary>
            /// Archives or restores this assignment through the API, sending the current user, the
            /// assignment id and the Restore flag. Exceptions that escape the call are caught and
            /// dropped, which leaves the list unchanged.
            /// </summary>
            private async void ExecuteArchiveItem()
            {
                try
                {
                    var result = await dm_DataManager.api.CallApiAsync<Bravatec.Xamarin.Forms.IdObj>($"/v1/appraisals/assign/archive?MultiUserId={dm_DataManager.MultiUser.MultiUserId}&AppraisalAssignId={AppraisalAssignClassId}&Restore={Restore}", Bravatec.Xamarin.Forms.RequestMethod.POST);
                    if (result.Item1)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {//assign has changed in the current list. remove item, update it then pull back into list
                            // Removing and adding the entry again moves it to the end of
                            // l_StaffAssigns. Order does not matter there because DrawAppraisals
                            // sorts by AssignDate.
                            var a = staffAppraisals.l_StaffAssigns.First(f => f.AppraisalAssignId == AppraisalAssignId);
                            staffAppraisals.l_StaffAssigns.Remove(a);
                            if (Restore == 1)
                            {
                                a.ArchivedDate = null;
                                a.ArchivedById = null;
                            }
                            else
                            {
                                a.ArchivedDate = DateTime.Now;
                                a.ArchivedById = dm_DataManager.MultiUser.MultiUserId;
                            }
                            staffAppraisals.l_StaffAssigns.Add(a);
                            Application.Current.MainPage.DisplayAlert((Restore == 1 ? "Restored" : "Archived"), TitleText, "OK");
                            // Redraws the view the user is looking at: a restore came from the
                            // archived view and an archive from the active one, so the moved row
                            // disappears.
                            if (Restore == 1)
                            {
                                staffAppraisals.DrawAppraisals(staffAppraisals.l_StaffAssigns, false);
                            }
                            else
                            {
                                staffAppraisals.DrawAppraisals(staffAppraisals.l_StaffAssigns, true);
                            }

                        });
                    }
                }
                catch
                {

                }

            }

            Command _showDisplayAction;
            public Command ShowDisplayAction
            {
                get
                {
                    return _showDisplayAction ?? (_showDisplayAction = new Command(execute: ShowDisplayActionMoreOptions, canExecute: () =>
                    {
                        return !this.Navigating;
                    }));
                }
            }
            public ImageSource MoreIconURL
            {
                get { return ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"); }
            }
            /// <summary>
            /// The options depend on the assignment. A complete one offers only Archive or Restore.
            /// One with a line manager set also offers both manager changes. Any other case,
            /// including an assignment not found, offers Change Manager and Archive or Restore.
            /// </summary>
            private async void ShowDisplayActionMoreOptions()
            {
                string action;
                var a = staffAppraisals.l_StaffAssigns.Find(w => w.AppraisalAssignId == AppraisalAssignId);
                if (a != null && a.AppraisalStatus == "Complete")
                {
                    action = await Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, ArchiveRestore);
                }
                else if (a != null && a.LineManager != null && (a.LineManagerMultiUserId != null && a.LineManagerMultiUserId > 0))
                {
                    action = await Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, "Change Manager", "Change Line Manager", ArchiveRestore);
                }
                else
                {
                    action = await Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, "Change Manager", ArchiveRestore);
                }
                // ArchiveRestore is only ever "Archive" or "Restore", so at most one of these
                // branches matches; "Cancel" matches none.
                if (action == "Change Manager")
                {
                    CheckManagerSelection();
                }

                if (action == "Change Line Manager")
                {
                    CheckManagerSelection(true);
                }
                else if (action == ArchiveRestore)
                {
                    ExecuteArchiveItem();
                }
            }
            /// <summary>
            /// Reuses CheckSelection with this row's current ids and its nonzero AppraisalAssignId,
            /// so the editing path applies. appr must already be set by DrawAppraisals.
            /// </summary>
            private async void CheckManagerSelection(bool linemanager = false)
            {
                try
                {
                    StaffAppraisals.CheckSelection(dm_DataManager, EmployeeMultiUserId, ManagerMultiUserId, appr, LineManagerMultiUserId, AppraisalsTermSingular, "Change manager", AppraisalAssignId, (appr.HasLineManager != null && appr.HasLineManager.Value == 1), linemanager);
                }
                catch (Exception ex)
                {
                    var s = ex.Message;
                }

            }
            /// <summary>
            /// The parent page's singular term, used in messages and button text.
            /// </summary>
            public String AppraisalsTermSingular { get; set; }
        }

    }
}
