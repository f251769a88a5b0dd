/*
 * Shows the user's team as a paged, scrolling list of employee rows with their appraisal counts,
 * and lets the user tick team members and start a new appraisal for them. The constructor builds
 * the layout and calls GetAppraisalAssigns for the first page, and scrolling near the bottom calls
 * it for each later page. Each non-empty page is appended to the parent page's l_Employees and
 * passed to CheckMyTeamAppraisalsButton. On its first run that method fetches the appraisals the
 * user may start and builds the New button and selection bar, and on every run it hands the page
 * to ListStaffAppraisals to draw the rows. Row checkboxes fill EmployeeIds, which the New button
 * passes through ShowAppraisalsActionSheet and CheckSelection, and tapping a row opens that
 * employee's appraisals with the current archive and filter state.
 */
using Bravatec.Core.Models.Api.Appraisal;
using Bravatec.Core.Models.Sql.Tables;
using Bravatec.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static Bravatec.Xamarin.Forms.AppraisalAssignView;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Holds the list state across pages: pagenum and the two loading flags drive paging,
    /// EmployeeIds and SelectAllTeamMembers hold the selection, and FilterStates and ArchiveState
    /// are handed on when a row is opened.
    /// </summary>
    public class StaffAppraisalsList : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Datamanger
        /// </summary>
        DataManager DataManager;
        /// <summary>
        /// Looks up the loading overlay service through DependencyService on first use and caches
        /// it. If the lookup yields null, the cache stays null, so the next access repeats the
        /// lookup.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        private ILoadingOverlayControl _overlayController;

        //Grid display
        global::Xamarin.Forms.Label lbl_NoStaffAppraisalsMsg;
        /// <summary>
        /// Holds all assigns
        /// </summary>
        AppraisalsPage s_ParentPage;
        List<AppraisalAssignView> l_Assigns;
        /// <summary>
        /// Groups a person's MultiUserId and Name with lists of assigns. MultiUserId and Name are
        /// among the binding paths that the ListViewStaffAppraisals cell reads.
        /// </summary>
        public class ParentAppraisalAssigns
        {
            public int MultiUserId { get; set; }
            public string Name { get; set; }
            public List<AppraisalAssignView> AllAssigns { get; set; }
            public List<AppraisalAssignView> DrawAllAssigns { get; set; }
        }

        /// <summary>
        /// Adds the colours, font, text sizes, staff number and checked state that
        /// ListViewStaffAppraisals binds to, so a single item carries everything one templated row
        /// shows.
        /// </summary>
        public class StaffNameListItem : ParentAppraisalAssigns
        {
            public Color BGColor { get; set; }
            public Color TextColor { get; set; }
            public bool ShowHint { get; set; }
            public bool Checked { get; set; }
            public string StaffNo { get; set; }
            public string TextFont { get; set; }
            public double HintTextSize { get; set; }
            public double TitleTextSize { get; set; }
        }


        List<AppraisalAssignView> l_StaffAssigns;
        List<AppraisalAssignView> l_StaffNames;
        List<ParentAppraisalAssigns> l_AllStaffNameAssigns = new List<ParentAppraisalAssigns>();
        /// <summary>
        /// Variables
        /// </summary>
        global::Xamarin.Forms.ActivityIndicator ai_Loading;
        //Filter button
        FontLabel fl_Filter;
        BackgroundButton btn_ApplyFilters;
        BackgroundButton btn_NewAppraisal;
        Xamarin.Forms.Controls.Checkbox cb_Archived;
        Xamarin.Forms.Controls.Checkbox cb_Current;
        /// <summary>
        /// Filter ClassIds collected by cb_StateChanged. Null means no filter is applied, and a
        /// list emptied by removing its last entry is set back to null.
        /// </summary>
        List<string> FilterStates;
        /// <summary>
        /// Copies cb_Archived after each change made in Cb_Current_CheckedChanged, and is passed to
        /// StaffAppraisals when a row is tapped.
        /// </summary>
        bool ArchiveState;

        /// <summary>
        /// Layout objects
        /// </summary>
        global::Xamarin.Forms.Grid g_Main;
        /// <summary>
        ///  The record indexes that are displayed
        /// </summary>
        int i_Skip;
        int i_Batch = 100;
        bool UncheckAll;

        global::Xamarin.Forms.StackLayout sl_StaffList;

        global::Xamarin.Forms.Frame f_FilterBorder;
        /// <summary>
        /// True while the header row's checkbox is ticked. It is passed to CheckSelection, where it
        /// selects the second AppraisalSelection mode even if EmployeeIds is empty.
        /// </summary>
        bool SelectAllTeamMembers;
        /// <summary>
        /// Set by the scroll handler before it asks for a page and cleared in the finally block of
        /// GetAppraisalAssigns, so repeated Scrolled events near the bottom do not start a second
        /// request while one is pending.
        /// </summary>
        bool b_LoadingResults;
        /// <summary>
        /// Set once a page comes back with fewer than 100 items; from then on, reaching the bottom
        /// of the list requests nothing more.
        /// </summary>
        bool b_gotAllTeamMembers;
        List<StaffNameListItem> l_StaffNamesLV = new List<StaffNameListItem>();

        /// <summary>
        /// Bar in row 0 showing how many team members are ticked, with a cross to clear the
        /// selection. It exists only after CheckMyTeamAppraisalsButton found at least one appraisal
        /// the user may start.
        /// </summary>
        global::Xamarin.Forms.Grid g_SelectedTeamMemberCount;
        List<Appraisal_Config_Visibility> l_MyTeamAppraisalConfig = new List<Appraisal_Config_Visibility>();

        /// <summary>
        /// Ids of the employees whose row checkbox is ticked, parsed back from each checkbox's
        /// ClassId. Filled and emptied by the row handlers and cleared by the cross on the
        /// selection bar.
        /// </summary>
        List<long> EmployeeIds = new List<long>();
        /// <summary>
        /// Next page number for the paged request. It starts at 1 and moves on only after a page
        /// that returned items, so a failed or empty response leaves the same page to be asked for
        /// on the next scroll.
        /// </summary>
        int pagenum = 1;
        /// <summary>
        /// Builds the page layout, fetches the first page when the parent page has no employee list
        /// yet, and wires the scroll view to fetch later pages.
        /// </summary>
        public StaffAppraisalsList(DataManager dataManager, AppraisalsPage ParentPage)
        : base(false)
        {
            DataManager = dataManager;
            s_ParentPage = ParentPage;

            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;

            // The options decide whether the navigation bar and its back button are shown on this
            // page.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            g_Main = new global::Xamarin.Forms.Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = DataManager.Options.PageBackground
            };
            // Row 0 (Auto) later receives the New button and selection bar, row 1 (Auto) the nav
            // buttons, and row 2 (Star) takes the remaining height for the list.
            g_Main.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });
            //Use the next for the navbuttons display
            g_Main.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });
            // Two equal Star columns let the selection bar and the New button share row 0 half and
            // half once something is ticked.
            g_Main.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });
            g_Main.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });

            //Nav Buttons
            if (DataManager.MultiUser != null)
            {
                // Children.Add(view, left, right, top, bottom) uses end-exclusive bounds, so 0, 2,
                // 1, 2 places the nav buttons across both columns in row 1. Being the first child
                // added to g_Main is what ScrollNavButtonIntoView looks for.
                g_Main.Children.Add(new AppraisalsNavButtons(DataManager, s_ParentPage, AppraisalsPage.AppraisalsPages.StaffAppraisals), 0, 2, 1, 2);
            }

            global::Xamarin.Forms.Grid g_List = new global::Xamarin.Forms.Grid
            {
                RowSpacing = 0
            };
            g_List.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });
            // Row 1 of the inner grid takes the remaining height and holds the scrolling staff
            // list.
            g_List.RowDefinitions.Add(new global::Xamarin.Forms.RowDefinition { Height = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });

            //Allow filters
            global::Xamarin.Forms.Grid g_FilterHeader = new global::Xamarin.Forms.Grid
            {
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Start,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                BackgroundColor = DataManager.Options.PageBackground,
                Padding = 7,
                RowSpacing = 0,
                ColumnSpacing = 10
            };
            g_FilterHeader.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(2, global::Xamarin.Forms.GridUnitType.Star) });

            // ListStaffAppraisals adds one Grid per employee here. The handlers also search these
            // children by ClassId to find the header row and each row's checkbox.
            sl_StaffList = new global::Xamarin.Forms.StackLayout
            {
                BackgroundColor = DataManager.Options.PageBackground,
                Spacing = 0
            };

            var scrolllist = new global::Xamarin.Forms.ScrollView
            {
                Content = sl_StaffList
            };
            g_List.Children.Add(scrolllist, 0, 1);

            // Visible and spinning from the start; ListStaffAppraisals hides it when it finishes a
            // listing.
            ai_Loading = new global::Xamarin.Forms.ActivityIndicator
            {
                Color = dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center
            };
            // The list, the spinner and the empty-list label all occupy row 2 across both columns
            // and are stacked in the same cell; their IsVisible flags decide which one the user
            // sees.
            g_Main.Children.Add(g_List, 0, 2, 2, 3);

            g_Main.Children.Add(ai_Loading, 0, 2, 2, 3);

            lbl_NoStaffAppraisalsMsg = new global::Xamarin.Forms.Label
            {
                IsVisible = false,
                FontSize = dataManager.Options.SecondaryTextSize,
                TextColor = this.DataManager.Options.DarkText,
                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                FontFamily = dataManager.Options.TextFamily
            };
            // If the options rename "Team Appraisals", the label uses the renamed title in lower
            // case, e.g. a title of "Team Reviews" gives "No team reviews"; otherwise it reads "No
            // Team Appraisals".
            lbl_NoStaffAppraisalsMsg.Text = DataManager.Options.StaffTitles != null && DataManager.Options.StaffTitles.Keys.Contains("Team Appraisals") ? "No " + DataManager.Options.StaffTitles["Team Appraisals"].ToLower() : "No Team Appraisals";
            g_Main.Children.Add(lbl_NoStaffAppraisalsMsg, 0, 2, 2, 3);

            // These two MultiId checks run after the StaffTitles text is set, so for those two
            // values their wording replaces it.
            if (DataManager.MultiUser.MultiId == 93227)
            {
                lbl_NoStaffAppraisalsMsg.Text = "No Staff Data";
            }

            if (DataManager.MultiUser.MultiId == 89672)
            {
                lbl_NoStaffAppraisalsMsg.Text = "No Team Found";
            }

            // With a background image, the image and g_Main are placed in the same cell of a
            // container grid, and the layers above the image are made transparent so it shows
            // through.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                global::Xamarin.Forms.Grid g_Container = new global::Xamarin.Forms.Grid();
                g_Container.Children.Add(new global::Xamarin.Forms.Image
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = global::Xamarin.Forms.Aspect.AspectFill,
                });
                g_Container.Children.Add(g_Main);
                g_Main.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                g_FilterHeader.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                sl_StaffList.BackgroundColor = global::Xamarin.Forms.Color.Transparent;
                Content = g_Container;
            }
            else
            {
                Content = g_Main;
            }

            // The first page is fetched here only when the parent page has no employee list yet.
            if (s_ParentPage.l_Employees == null)
            {
                GetAppraisalAssigns();
            }

            // Infinite scroll: when the user nears the bottom and no request is pending, the next
            // page is requested and the loading overlay is shown.
            scrolllist.Scrolled += (sender, e) =>
            {
                var mainDisplay_Info = global::Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                if (!b_LoadingResults)
                {
                    var scrlist = (global::Xamarin.Forms.ScrollView)sender;
                    // Fires within 50 units of the end of the content. For example, with a content
                    // height of 2000 and a visible height of 600, it fires once ScrollY passes
                    // 1350.
                    if (scrlist.ScrollY > scrlist.ContentSize.Height - scrlist.Height - 50)
                    {
                        if (!b_LoadingResults)
                        {
                            b_LoadingResults = true;
                            // Nothing more is requested after a short page has marked the list as
                            // complete.
                            if (!b_gotAllTeamMembers)
                            {
                                if (sl_StaffList != null)
                                {
                                    GetAppraisalAssigns();
                                    // The overlay is shown through the main thread queue. It is
                                    // hidden again by ListStaffAppraisals once the page has been
                                    // drawn.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ShowOverlay("Loading...");
                                    });

                                    // The guard is cleared by GetAppraisalAssigns once the page
                                    // request has finished.
                                }
                            }
                        }
                    }
                }
            };
        }
        /// <summary>
        /// Asks once which team appraisals the user may start. If there is at least one, it builds
        /// the selection-count bar and the New button in row 0, and then it always lists the
        /// employees. Once the button exists, later pages skip this and only list their
        /// employees.
        /// </summary>
        private async void CheckMyTeamAppraisalsButton(List<Employee> l_toAddEmployees)
        {
            // Once the New button exists, the appraisal list has already been fetched, so later
            // pages go straight to ListStaffAppraisals.
            if (btn_NewAppraisal != null)
            {
                ListStaffAppraisals(l_toAddEmployees);
                return;
            }
            // This list belongs to the method, and the Clicked handler refills it on each click.
            List<Bravatec.Core.Models.Api.User.Multiuser> _muids = new List<Bravatec.Core.Models.Api.User.Multiuser>();

            (bool successAppraisals, List<Appraisal_Config_Visibility> l_MyTeamConfig) = await DataManager.api.CallApiAsync<List<Appraisal_Config_Visibility>>("/v2/appraisals/Visible/Team", RequestMethod.POST, null, null, false);
            // The POST with no body asks for the appraisals the user may start for the team as a
            // whole. A failed call, a null list or an empty list builds nothing here, and the rows
            // then get no checkboxes.
            if (successAppraisals && l_MyTeamConfig != null)
            {
                l_MyTeamAppraisalConfig = l_MyTeamConfig;
                if (l_MyTeamAppraisalConfig.Any())
                {
                    // Starts hidden and sits in row 0, column 0. The row checkbox handler shows it
                    // and moves the New button to column 1.
                    g_SelectedTeamMemberCount = new global::Xamarin.Forms.Grid
                    {
                        Margin = 5,
                        HeightRequest = 50,
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                        BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                        IsVisible = false
                    };

                    // Count label with empty text for now; the checkbox handler fills it with the
                    // number of ticked team members.
                    g_SelectedTeamMemberCount.Children.Add(new global::Xamarin.Forms.Label
                    {
                        Text = "",
                        Margin = new global::Xamarin.Forms.Thickness(5, 0, 20, 0),
                        FontFamily = this.DataManager.Options.TextFamily,
                       FontSize =this.DataManager.Options.PrimaryTextSize,
                        TextColor =this.DataManager.Options.DarkText,
                        VerticalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center
                    });

                    // Small container at the right end of the bar that holds the grey cross and
                    // carries the tap recognizer that clears the selection.
                    global::Xamarin.Forms.Grid g_Container = new global::Xamarin.Forms.Grid
                    {
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                        HeightRequest = 40,
                        WidthRequest = 40,
                        Margin = 5,
                        BackgroundColor = global::Xamarin.Forms.Color.Transparent
                    };
                    g_Container.Children.Add(new FFImageLoading.Forms.CachedImage
                    {
                        Source = global::Xamarin.Forms.ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                        DownsampleToViewSize = true,
                        HeightRequest = 20,
                        WidthRequest = 20,
                        DownsampleHeight = 20,
                        DownsampleWidth = 20
                    });
                    // The transparent BoxView is added after the image, so it lies on top of the
                    // cross inside the 40-unit container.
                    g_Container.Children.Add(new global::Xamarin.Forms.BoxView
                    {
                        BackgroundColor = global::Xamarin.Forms.Color.Transparent,
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End,
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                        WidthRequest = 50
                    });
                    this.g_SelectedTeamMemberCount.Children.Add(g_Container);
                    // Clearing the selection hides the bar, returns the New button to both
                    // columns, empties EmployeeIds, turns select-all off and unticks every row.
                    g_Container.GestureRecognizers.Add(new global::Xamarin.Forms.TapGestureRecognizer { Command = new global::Xamarin.Forms.Command(() =>
                    {
                        g_SelectedTeamMemberCount.IsVisible = false;
                        global::Xamarin.Forms.Grid.SetColumn(btn_NewAppraisal, 0);
                        global::Xamarin.Forms.Grid.SetColumnSpan(btn_NewAppraisal, 2);
                        EmployeeIds.Clear();
                        SelectAllTeamMembers = false;
                        // Each row is a Grid in sl_StaffList whose checkbox, if it has one, is
                        // found as its first Checkbox child.
                        sl_StaffList.Children.Where(w => w is global::Xamarin.Forms.Grid).ForEach(fa =>
                        {
                            var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)fa).Children.FirstOrDefault(w => w is Bravatec.Xamarin.Forms.Controls.Checkbox);
                            if (cb != null)
                            {
                                cb.IsChecked = false;
                            }
                        });
                    })
                    });
                    // The bar goes into row 0, column 0 only, leaving column 1 free for the New
                    // button when a selection exists.
                    g_Main.Children.Add(g_SelectedTeamMemberCount, 0, 1, 0, 1);

                    // Capitalises the first letter of the singular term, e.g. "appraisal" gives
                    // the button text "New Appraisal". The term needs at least one character,
                    // since Substring(0, 1) throws on an empty string.
                    string str2Upper = s_ParentPage.AppraisalsTermSingular.Substring(0, 1).ToUpper() + s_ParentPage.AppraisalsTermSingular.Substring(1);

                    btn_NewAppraisal = new BackgroundButton
                    {
                        FontFamily = this.DataManager.Options.TextFamily,
                        FontSize =this.DataManager.Options.SecondaryTextSize,
                        BackgroundColor =this.DataManager.Options.Primary,
                        TextColor =this.DataManager.Options.MainButtonText,
                        Text = "New " + str2Upper,
                        CornerRadius =this.DataManager.Options.MainButtonBorders,
                        HeightRequest = 50,
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                        Margin = 5,
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                        Padding = 5
                    };
                    // Spans both columns at first; the checkbox handler and the cross move it
                    // between full width and column 1.
                    g_Main.Children.Add(btn_NewAppraisal, 0, 2, 0, 1);
                    // With people ticked, the server is asked which appraisals fit that selection;
                    // with nobody ticked, the list fetched when the page loaded is used.
                    btn_NewAppraisal.Clicked += async (sender, e) =>
                    {
                        if (EmployeeIds.Count > 0)
                        {
                            // _muids is cleared and rebuilt from EmployeeIds on every click, so a
                            // previous selection never carries over into the request.
                            _muids.Clear();
                            foreach (var item in EmployeeIds)
                            {
                                // Each long id is narrowed to int for the Multiuser model, so ids
                                // have to fit the int range.
                                int multiId = (int)item;
                                _muids.Add(new Bravatec.Core.Models.Api.User.Multiuser { Id = multiId });
                            }

                            (bool success, List<Appraisal_Config_Visibility> l_Config) = await DataManager.api.CallApiAsync<List<Appraisal_Config_Visibility>>("/v2/appraisals/Visible/Team", RequestMethod.POST, _muids, null, false);

                            if (success && l_Config != null)
                            {
                                ShowAppraisalsActionSheet(l_Config);
                            }
                            else
                            {
                                // On failure the alert is shown and no action sheet opens.
                                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "An error occurred while trying to retrieve the appraisals for the selected team members", "OK");
                                return;
                            }
                        }
                        else
                        {
                            ShowAppraisalsActionSheet(l_MyTeamAppraisalConfig);
                        }
                    };
                }
            }
            ListStaffAppraisals(l_toAddEmployees);
        }



        /// <summary>
        /// Lets the user pick one appraisal from l_Config and passes it, with the current
        /// selection, to CheckSelection.
        /// </summary>
        private async void ShowAppraisalsActionSheet(List<Appraisal_Config_Visibility> l_Config)
        {
            // Maps AppraisalId to a numbered label such as "1) Title", "2) Title". Numbering keeps
            // labels distinct when two titles match, so the chosen text maps back to a single id.
            // Each AppraisalId must be unique here, because Dictionary.Add throws on a repeated
            // key.
            Dictionary<long, string> DisplayActionOptions = new Dictionary<long, string>();

            int i_Index = 1;
            l_Config.ForEach(f =>
            {
                DisplayActionOptions.Add(f.AppraisalId, i_Index + ") " + f.Title);
                i_Index++;
            });

            //get appraisals assigned to these ppl and show a list for the user to select from
            string chosenAss = await global::Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("Select " + s_ParentPage.AppraisalsTermSingular, "Cancel", null, DisplayActionOptions.Select(a => a.Value).ToArray());
            // Cancel or dismissing the sheet returns text that matches no label, so LastOrDefault
            // yields the default pair with Key 0, and nothing further happens.
            var chosenAppraisal = DisplayActionOptions.LastOrDefault(l => l.Value == chosenAss);
            if (chosenAppraisal.Key != 0)
            {
                var SelInDisplay = l_Config.First(f => f.AppraisalId == chosenAppraisal.Key);
                if (SelInDisplay != null)
                {
                    // "Start <term>" is used only when the appraisal has no line-manager flag of 1
                    // and someone is ticked; otherwise "Next". For example, HasLineManager 1 gives
                    // "Next", while a null flag with three people ticked gives "Start appraisal".
                    string buttonTitle = (!SelInDisplay.HasLineManager.HasValue || SelInDisplay.HasLineManager.Value != 1) && EmployeeIds.Count != 0 ? "Start " + s_ParentPage.AppraisalsTermSingular : "Next";
                    // No line manager id is passed, so CheckSelection requires only config types 1
                    // and 2. The AssignId is 0, and the last argument is true only when
                    // HasLineManager equals 1.
                    CheckSelection(DataManager, EmployeeIds, SelInDisplay.AppraisalId, null, SelInDisplay.Title, buttonTitle, s_ParentPage.AppraisalsTermSingular, SelectAllTeamMembers, 0, (SelInDisplay.HasLineManager.HasValue && SelInDisplay.HasLineManager.Value == 1) ? true : false);
                }
            }
        }
        /// <summary>
        /// Acts only when the root content is a Grid whose first child is the nav buttons. That
        /// holds when g_Main is the content and MultiUser was set; with a background image, the
        /// first child of the container is the image, so nothing happens.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((global::Xamarin.Forms.Grid)Content).Children[0] is AppraisalsNavButtons)
            {
                ((AppraisalsNavButtons)((global::Xamarin.Forms.Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// Fetches the next page of team members, appends it to the parent page's l_Employees, and
        /// passes the page on to be listed.
        /// </summary>
        async void GetAppraisalAssigns()
        {
            try
            {


                // These five type ids are sent as the POST body, while the page number goes in the
                // query string.
                List<int> InclusionTypes = new List<int>() { 389, 1388, 1370, 1369, 1519 };
                /** #389 Admin
                    #1388 Senior Managers
                    #1370 Managers
                    #1369 Supervisors
                    #1519 Attendants
                 */
                (bool success, Resultset result) = await DataManager.api.CallApiAsync<Resultset>($"/v2/appraisals/assign/employees/paged?page={pagenum}", RequestMethod.POST, InclusionTypes, null, false);
                // Only a successful response with items changes the shared list, the page counter
                // or the completion flag.
                if (success && result.Items != null && result.Items.Count > 0)
                {
                    if (s_ParentPage.l_Employees == null)
                    {
                        //This is the original set that is used to track the
                        //employees and flag if the user has chosen all employees
                        s_ParentPage.l_Employees = result.Items.Cast<Employee>().ToList();
                    }
                    else
                    {
                        s_ParentPage.l_Employees.AddRange(result.Items.Cast<Employee>());
                    }
                    // A page holding fewer than 100 items is taken as the last one. For example,
                    // 230 employees arrive as 100, 100 and 30, and the third page sets the flag.
                    // An empty page leaves the flag and pagenum unchanged.
                    if (result.Items.Count < 100)
                    {
                        b_gotAllTeamMembers = true;
                    }
                    pagenum++;
                }

                // Whatever the response, this page's items go to CheckMyTeamAppraisalsButton, or
                // an empty list when the result or its Items is null; the empty list makes
                // ListStaffAppraisals show the no-results label.
                i_Skip = 0;
                //Add the "my team appraisals" button if the user can see them
                CheckMyTeamAppraisalsButton(result?.Items?.Cast<Employee>().ToList() ?? new List<Employee>());
            }
            catch (Exception exs)
            {
                // Exceptions raised by the request, or by the part of the listing that runs before
                // its first await, are passed to the shared fault handler.
                DataManager.GenericFaultHandling(exs);
            }
            finally
            {
                // The flag is cleared once the request and the synchronous part of
                // CheckMyTeamAppraisalsButton have returned. On the first page, that method may
                // still be waiting on its own request at that point.
                b_LoadingResults = false;
            }
        }
        /// <summary>
        /// This controls behaviour when checking each filter
        /// If all is selected then check all filters and show all
        /// If all is not selected then remove this filter from the filte list
        /// If the filter and all is selected then uncheck all
        /// </summary>
        void cb_StateChanged(object sender, EventArgs e)
        {
            // Each filter checkbox is expected to sit in a Grid row inside a StackLayout of filter
            // rows. A row's Grid ClassId and its checkbox ClassId are treated as the same key,
            // with "All" marking the show-all row.
            Xamarin.Forms.Controls.Checkbox cb_Sender = (Xamarin.Forms.Controls.Checkbox)sender;
            global::Xamarin.Forms.Grid g_Parent = cb_Sender.Parent as global::Xamarin.Forms.Grid;
            global::Xamarin.Forms.StackLayout sl_Filter = g_Parent.Parent as global::Xamarin.Forms.StackLayout;

            // The "All" row and the specific filters are handled separately.
            if (cb_Sender.ClassId == "All")
            {
                if (cb_Sender.IsChecked)
                {
                    //Uncheck the other filters
                    foreach (var va in sl_Filter.Children.Where(w => w is global::Xamarin.Forms.Grid && ((global::Xamarin.Forms.Grid)w).ClassId != g_Parent.ClassId))
                    {
                        var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)va).Children.FirstOrDefault(f => f is Bravatec.Xamarin.Forms.Controls.Checkbox);
                        if (cb != null)
                        {
                            cb.IsChecked = false;
                        }
                    }
                    // Null FilterStates means no filter is applied, so every state is shown.
                    FilterStates = null;
                    UncheckAll = false;
                }
                else
                {
                    //Can't uncheck all
                    cb_Sender.IsChecked = false;
                    UncheckAll = true;
                }
            }
            else
            {
                //Stuff the rest of the filters
                if (!cb_Sender.IsChecked)
                {
                    //Uncheck the all since otherwise all rows not showing
                    foreach (var va in sl_Filter.Children.Where(w => w is global::Xamarin.Forms.Grid && ((global::Xamarin.Forms.Grid)w).ClassId == "All"))
                    {
                        var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)va).Children.FirstOrDefault(f => f is Bravatec.Xamarin.Forms.Controls.Checkbox);
                        if (cb != null)
                        {
                            cb.IsChecked = false;
                        }
                        UncheckAll = true;
                    }

                    // Example: with A and B checked after "All" was cleared, unticking B while
                    // FilterStates is null builds the list from the other ticked rows, giving [A].
                    // Unticking A next removes it, and the empty list becomes null again.
                    if (FilterStates == null)
                    {
                        //Collect the other checked filters except this and the "All" one
                        foreach (var va in sl_Filter.Children.Where(w => w is global::Xamarin.Forms.Grid && ((global::Xamarin.Forms.Grid)w).ClassId != "All" && ((global::Xamarin.Forms.Grid)w).ClassId != cb_Sender.ClassId))
                        {
                            var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)va).Children.FirstOrDefault(f => f is Bravatec.Xamarin.Forms.Controls.Checkbox);
                            if (cb != null && cb.IsChecked)
                            {
                                if (FilterStates == null)
                                {
                                    FilterStates = new List<string> { cb.ClassId };
                                }
                                else
                                {
                                    FilterStates.Add(cb.ClassId);
                                }
                            }
                        }
                    }
                    else
                    {
                        //Remove this state
                        FilterStates.Remove(cb_Sender.ClassId);
                        //Go back to show all if empty
                        if (FilterStates.Count == 0)
                        {
                            // An empty list is turned back into null, which means show all.
                            FilterStates = null;
                        }
                    }
                }
                else
                {
                    // Ticking a specific filter clears "All" and adds this state. Starting from
                    // null, ticking A gives [A], and then ticking B gives [A, B].
                    UncheckAll = true;

                    //Uncheck the show all
                    foreach (var va in sl_Filter.Children.Where(w => w is global::Xamarin.Forms.Grid && ((global::Xamarin.Forms.Grid)w).ClassId == "All"))
                    {
                        var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)va).Children.FirstOrDefault(f => f is Bravatec.Xamarin.Forms.Controls.Checkbox);
                        if (cb != null)
                        {
                            cb.IsChecked = false;
                        }
                    }

                    if (FilterStates == null)
                    {
                        FilterStates = new List<string> { cb_Sender.ClassId.ToString() };
                    }
                    else
                    {
                        //Add this state to the ones being filtered on
                        FilterStates.Add(cb_Sender.ClassId);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the Current and Archived checkboxes opposite to each other and records whether
        /// archived is selected.
        /// </summary>
        void Cb_Current_CheckedChanged(object sender, EventArgs e)
        {
            Xamarin.Forms.Controls.Checkbox cb_Sender = (Xamarin.Forms.Controls.Checkbox)sender;
            // Both handlers are detached first, so the IsChecked change made below cannot call
            // back into this method. They are attached again at the end.
            cb_Current.OnCheckChanged -= Cb_Current_CheckedChanged;
            cb_Archived.OnCheckChanged -= Cb_Current_CheckedChanged;
            if (cb_Sender.ClassId == cb_Current.ClassId)
            {
                // Whichever box changed, the other is set to its opposite; for example, ticking
                // Current unticks Archived, and ArchiveState becomes false.
                cb_Archived.IsChecked = !cb_Current.IsChecked;
            }
            else
            {
                cb_Current.IsChecked = !cb_Archived.IsChecked;
            }
            ArchiveState = cb_Archived.IsChecked;
            cb_Current.OnCheckChanged += Cb_Current_CheckedChanged;
            cb_Archived.OnCheckChanged += Cb_Current_CheckedChanged;
        }

        /// <summary>
        /// Checks that the appraisal has its manager selection configured, then opens
        /// AppraisalSelection. It is static, so it takes the DataManager and the selection as
        /// arguments.
        /// </summary>
        public static async void CheckSelection(DataManager dm_DataManager, List<long> EmployeeIds, long AppraisalId, int? LineManagerMultiUserId, string Title, string ActionButton, string AppraisalsTerm, bool SelectAllTeamMembers, int AssignId, bool HasLineManager)
        {
            // Config types 1 and 2 are always required, and type 3 is added when a line manager id
            // is supplied. Every required type must appear in the visibility list.
            List<int> requiredTypes = new List<int> { 1, 2 };
            if (LineManagerMultiUserId.HasValue)
            {
                requiredTypes.Add(3);
            }
            bool ShowNoConfigMessage = false;

            //Get the appraisals manager stuff
            Resultset rs_result = (await dm_DataManager.api.CallApiAsync<Resultset>($"/v2/appraisals/visibility/{AppraisalId}", RequestMethod.GET, null, null, false)).Item2;

            // The call's success flag is not read; a null result or null Items is treated as the
            // failure case.
            if (rs_result == null || rs_result.Items == null)
            {
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", "An error occurred while trying to retrieve the manager selection for this " + AppraisalsTerm.ToLower() + ".", "OK");
                return;
            }

            //convert resultset to visibilities
            List<Appraisal_Config_Visibility> acv = rs_result.Items.Cast<Appraisal_Config_Visibility>().ToList();

            // An empty visibility list, or one missing any required type, leads to the "not
            // configured" message instead of navigation.
            if (!acv.Any())
            {
                ShowNoConfigMessage = true;
            }

            // Example: a list with types 1 and 3 and no line manager lacks type 2, so the message
            // is shown.
            requiredTypes.ForEach((x) =>
            {
                if (!acv.Exists(e => e.ConfigTypeId == x))
                {
                    ShowNoConfigMessage = true;
                }
            });
            if (ShowNoConfigMessage)
            {
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Manager selection", "Manager selection hasn't been configured for this " + AppraisalsTerm.ToLower() + ".", "OK");
            }
            else
            {
                var SelInDisplay = new Appraisal_Config_Visibility { AppraisalId = AppraisalId, Title = Title };
                // With nobody ticked and select-all off, AppraisalSelection opens in mode 1;
                // otherwise it opens in mode 2 with the select-all flag passed through.
                if (EmployeeIds.Count == 0 && !SelectAllTeamMembers)
                {
                    await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Shell.AppraisalSelection(dm_DataManager, EmployeeIds, null, SelInDisplay, 1, AppraisalsTerm, false, false, ActionButton, AssignId, HasLineManager));
                }
                else
                {
                    await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Bravatec.Xamarin.Shell.AppraisalSelection(dm_DataManager, EmployeeIds, null, SelInDisplay, 2, AppraisalsTerm, SelectAllTeamMembers, false, ActionButton, AssignId, HasLineManager));
                }
            }
        }
        /// <summary>
        /// Draws one row per employee into sl_StaffList for the page it is given. An empty page
        /// shows the no-results label instead, and either way the spinner and overlay are hidden at
        /// the end.
        /// </summary>
        void ListStaffAppraisals(List<Employee> l)
        {
            try
            {
                if (l.Any())
                {
                    // Rows within a page are sorted by first name and then surname; each page is
                    // sorted on its own and appended below the earlier pages.
                    l = l.OrderBy(o => o.Firstname).ThenBy(o => o.Surname).ToList();

                    // While the list has no header row yet, a row with Id -1 goes to the top. It is the "Team
                    // members" header, and its checkbox selects or clears every row. Later pages
                    // add only their own people below the rows already shown.
                    if (!sl_StaffList.Children.Any(c => c.ClassId == "-1"))
                        l.Insert(0, new Employee { Id = -1 });

                    // Any non-empty page hides the no-results message.
                    lbl_NoStaffAppraisalsMsg.IsVisible = false;
                    // Rows get checkboxes only when CheckMyTeamAppraisalsButton found appraisals
                    // to start. Those are the same conditions under which the selection bar and
                    // the New button were built, and the checkbox handler relies on both.
                    bool AllowCheckBoxes = l_MyTeamAppraisalConfig.Any();
                    l.ForEach(f =>
                    {
                        // The row's ClassId is the employee id as text. The header and checkbox
                        // lookups and Tap_Cell_Tapped parse it back.
                        global::Xamarin.Forms.Grid g_Staff = new global::Xamarin.Forms.Grid
                        {
                            ClassId = f.Id.ToString(),
                            BackgroundColor = global::Xamarin.Forms.Color.White,
                            HeightRequest = 55,
                            Padding = 0,
                            ColumnSpacing = 1
                        };

                        // With checkboxes, column 0 is a fixed 50 units; without them, it is Auto
                        // and holds nothing, so it takes no width.
                        g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(AllowCheckBoxes ? 50 : 1, AllowCheckBoxes ? global::Xamarin.Forms.GridUnitType.Absolute : global::Xamarin.Forms.GridUnitType.Auto) });
                        g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });
                        g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });


                        if (AllowCheckBoxes)
                        {
                            //Add the checkbox
                            var cb_Staff = new Xamarin.Forms.Controls.Checkbox
                            {
                                HeightRequest = 35,
                                WidthRequest = 35,
                                HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                                VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                                IsEnabled = true,
                                ClassId = f.Id.ToString(),
                                IsChecked = false
                            };
                            // Keeps EmployeeIds, the select-all flag, the header checkbox and the
                            // selection bar in step with every tick or untick.
                            cb_Staff.OnCheckChanged += (sender, e2) =>
                            {
                                Bravatec.Xamarin.Forms.Controls.Checkbox cb_Sender = (Bravatec.Xamarin.Forms.Controls.Checkbox)sender;
                                // The header checkbox ticks or unticks every other row. Only rows
                                // whose state differs are changed, so no id is added twice or
                                // removed when absent.
                                if (cb_Sender.ClassId == "-1")
                                {
                                    sl_StaffList.Children.Where(w => w is global::Xamarin.Forms.Grid).ForEach(fa =>
                                    {
                                        var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)fa).Children.FirstOrDefault(w => w is Bravatec.Xamarin.Forms.Controls.Checkbox);
                                        if (cb != null && cb.ClassId != "-1" && cb.IsChecked != cb_Sender.IsChecked)
                                        {
                                            cb.IsChecked = cb_Sender.IsChecked;
                                            if (cb.IsChecked)
                                            {
                                                EmployeeIds.Add(long.Parse(cb.ClassId));
                                            }
                                            else
                                            {
                                                EmployeeIds.Remove(long.Parse(cb.ClassId));
                                            }
                                        }
                                    });
                                    SelectAllTeamMembers = cb_Sender.IsChecked;
                                }
                                else if (cb_Sender.IsChecked)
                                {
                                    // Ticking one row adds that employee's id.
                                    EmployeeIds.Add(long.Parse(cb_Sender.ClassId));
                                }
                                else
                                {
                                    // Unticking one row removes its id and also unticks the
                                    // header, which is the first Grid in the list because it was
                                    // inserted at the top of the first page. This turns select-all
                                    // off.
                                    EmployeeIds.Remove(long.Parse(cb_Sender.ClassId));
                                    var cb = (Bravatec.Xamarin.Forms.Controls.Checkbox)((global::Xamarin.Forms.Grid)sl_StaffList.Children.First(w => w is global::Xamarin.Forms.Grid)).Children.FirstOrDefault(w => w is Bravatec.Xamarin.Forms.Controls.Checkbox);
                                    cb.IsChecked = false;
                                    SelectAllTeamMembers = false;
                                }
                                // Any selection shows the bar and moves the New button to column
                                // 1; no selection hides the bar and restores full width.
                                if (EmployeeIds.Count > 0 || SelectAllTeamMembers)
                                {
                                    g_SelectedTeamMemberCount.IsVisible = true;
                                    global::Xamarin.Forms.Grid.SetColumnSpan(btn_NewAppraisal, 1);
                                    global::Xamarin.Forms.Grid.SetColumn(btn_NewAppraisal, 1);
                                    var lbl_SelectedCount = ((global::Xamarin.Forms.Label)g_SelectedTeamMemberCount.Children.First(s => s is global::Xamarin.Forms.Label));
                                    if (EmployeeIds.Count > 0)
                                    {
                                        // The count comes from EmployeeIds, e.g. 1 gives "1 team
                                        // member\nselected" and 3 gives "3 team
                                        // members\nselected".
                                        lbl_SelectedCount.Text = EmployeeIds.Count.ToString() + (EmployeeIds.Count == 1 ? " team member\nselected" : " team members\nselected");
                                        return;
                                    }
                                    // With select-all on but no ids held, the count is every
                                    // loaded employee in the parent list other than the header
                                    // entry.
                                    int totalMembersCount = s_ParentPage.l_Employees.Count(c => c.Id != -1);
                                    lbl_SelectedCount.Text = totalMembersCount.ToString() + (totalMembersCount == 1 ? " team member\nselected" : " team members\nselected");

                                }
                                else
                                {
                                    g_SelectedTeamMemberCount.IsVisible = false;
                                    global::Xamarin.Forms.Grid.SetColumn(btn_NewAppraisal, 0);
                                    global::Xamarin.Forms.Grid.SetColumnSpan(btn_NewAppraisal, 2);
                                }
                            };
                            g_Staff.Children.Add(cb_Staff, 0, 1, 0, 1);
                        }

                        #region Labels

                        var lbl_StaffName = new global::Xamarin.Forms.Label
                        {
                            // The header row shows "Team members" and the plural appraisals term;
                            // other rows show the full name and that person's assign count.
                            Text = f.Id == -1 ? "Team members" : f.Firstname + " " + f.Surname,
                            TextColor = this.DataManager.Options.DarkText,
                            Margin = new global::Xamarin.Forms.Thickness(AllowCheckBoxes ? 5 : 10, 0, 0, 0),
                            HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                            VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                            FontSize = this.DataManager.Options.SecondaryTextSize,
                            LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation,
                            MaxLines = 2,
                            FontFamily = this.DataManager.Options.TextFamily
                        };

                        g_Staff.Children.Add(lbl_StaffName, 1, 2, 0, 1);

                        var lbl_StaffIdcount = new global::Xamarin.Forms.Label
                        {
                            Text = f.Id == -1 ? s_ParentPage.AppraisalsTerm : f.AppraisalAssignCount.ToString(),
                            TextColor = this.DataManager.Options.DarkText,
                            Margin = new global::Xamarin.Forms.Thickness(f.Id == -1 ? 15 : 5, 0),
                            HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                            HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                            VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                            FontSize = this.DataManager.Options.SecondaryTextSize,
                            FontFamily = this.DataManager.Options.TextFamily
                        };
                        // Only employee rows get a fixed 50-unit count column, so the header's
                        // term text can take its natural width.
                        if (f.Id != -1)
                        {
                            lbl_StaffIdcount.WidthRequest = 50;
                        }


                        g_Staff.Children.Add(lbl_StaffIdcount, 2, 3, 0, 1);

                        #endregion

                        //Divider
                        g_Staff.Children.Add(new global::Xamarin.Forms.BoxView
                        {
                            HeightRequest = 1,
                            HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                            VerticalOptions = global::Xamarin.Forms.LayoutOptions.End,
                            BackgroundColor = global::Xamarin.Forms.Color.LightGray
                        }, 0, 3, 0, 1);

                        // Rows are appended, so each later page lands below the rows already
                        // shown.
                        sl_StaffList.Children.Add(g_Staff);

                        //Add a tap to get the staff assigns
                        var tg = new global::Xamarin.Forms.TapGestureRecognizer();
                        // Every row, including the header, gets the tap handler; Tap_Cell_Tapped
                        // ignores the header's -1 id.
                        g_Staff.GestureRecognizers.Add(tg);
                        tg.Tapped += Tap_Cell_Tapped;
                    });
                }
                else
                {
                    lbl_NoStaffAppraisalsMsg.IsVisible = true;
                }
                // Hidden after both a drawn page and an empty page, so the first load's spinner
                // does not stay up.
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;
                HideOverlay();
            }
            catch (Exception exs)
            {
            }
        }


        /// <summary>
        /// Shows the overlay only if it is not already visible, and sets the text after showing it.
        /// </summary>
        void ShowOverlay(string message)
        {
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText(message);
            }
        }

        /// <summary>
        /// Hides the overlay only if it is visible, so calling it when nothing is shown does
        /// nothing.
        /// </summary>
        void HideOverlay()
        {
            if (OverlayController != null && OverlayController.IsOverlayVisible())
            {
                OverlayController.HideOverlay();
            }
        }


        /// <summary>
        /// When a row of staff is tapped then show the assigns
        /// </summary>
        async void Tap_Cell_Tapped(object sender, EventArgs e)
        {
            // Opens the tapped employee's appraisals: the row's ClassId is that person's
            // MultiUserId.
            global::Xamarin.Forms.Grid row = (global::Xamarin.Forms.Grid)sender;

            bool success;
            List<AssignView> l_Employee;
            // The header row has no employee, so tapping it does nothing.
            if (row.ClassId != "-1")
            {
                int MultiUserId = int.Parse(row.ClassId);
                (success, l_Employee) = await DataManager.api.CallApiAsync<List<AssignView>>($"/v2/appraisals/assigns/{MultiUserId}?InclusionTypes=E&AdminOverride=false", RequestMethod.GET, null, null, false);
                if (success)
                {
                    var empl = l_Employee.Find(f => f.EmployeeMultiUserId == MultiUserId);
                    // The person's name comes from the assign whose EmployeeMultiUserId matches;
                    // if none matches, or its name is empty, an empty title is passed. A failed
                    // call opens nothing.
                    await this.Navigation.PushAsync(new Bravatec.Xamarin.Shell.StaffAppraisals(DataManager, MultiUserId, empl != null && !string.IsNullOrEmpty(empl.Employee) ? empl.Employee : "", s_ParentPage, ArchiveState, FilterStates));
                }
            }
        }

        /// <summary>
        /// Each row is an Appraisal Assign
        /// </summary>
        public class ListViewStaffAppraisals : global::Xamarin.Forms.ViewCell
        {
            /// <summary>
            /// Cell template bound to a StaffNameListItem: the checkbox shows Checked and carries
            /// MultiUserId as its ClassId, and the labels show Name and StaffNo with the item's
            /// colour, font and size.
            /// </summary>
            public ListViewStaffAppraisals()
            {
                global::Xamarin.Forms.Grid g_Staff = new global::Xamarin.Forms.Grid
                {
                    BackgroundColor = global::Xamarin.Forms.Color.White,
                    HeightRequest = 55,
                    Padding = 0,
                    ColumnSpacing = 1
                };

                g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(50, global::Xamarin.Forms.GridUnitType.Absolute) });
                g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Star) });
                g_Staff.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = new global::Xamarin.Forms.GridLength(1, global::Xamarin.Forms.GridUnitType.Auto) });


                //Add the checkbox
                var cb_Staff = new Xamarin.Forms.Controls.Checkbox
                {
                    HeightRequest = 35,
                    WidthRequest = 35,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    IsEnabled = false
                };
                cb_Staff.SetBinding(Xamarin.Forms.Controls.Checkbox.ClassIdProperty, "MultiUserId");
                cb_Staff.SetBinding(Xamarin.Forms.Controls.Checkbox.IsCheckedProperty, "Checked");
                global::Xamarin.Forms.TapGestureRecognizer tap_Checkbox = new global::Xamarin.Forms.TapGestureRecognizer();
                // The checkbox is disabled, and its tap recognizer's Command is bound to
                // CheckedAssignStaff on the binding context.
                cb_Staff.GestureRecognizers.Add(tap_Checkbox);

                //User has admin rights. Clicked to check if want to assign others to this appraisal now
                tap_Checkbox.SetBinding(global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, "CheckedAssignStaff");
                g_Staff.Children.Add(cb_Staff, 0, 1, 0, 1);

                //Add the labels
                var lbl_StaffName = new global::Xamarin.Forms.Label
                {
                    Margin = new global::Xamarin.Forms.Thickness(5, 0, 0, 0),
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    FontSize = 11,
                    LineBreakMode = global::Xamarin.Forms.LineBreakMode.TailTruncation,
                    MaxLines = 2
                };
                // The fixed FontSize of 11 applies only until the TitleTextSize binding supplies a
                // value.
                lbl_StaffName.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");
                lbl_StaffName.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, "TextColor");
                lbl_StaffName.SetBinding(global::Xamarin.Forms.Label.FontSizeProperty, "TitleTextSize");
                lbl_StaffName.SetBinding(global::Xamarin.Forms.Label.FontFamilyProperty, "TextFont");
                g_Staff.Children.Add(lbl_StaffName, 1, 2, 0, 1);

                var lbl_StaffIdcount = new global::Xamarin.Forms.Label
                {
                    Margin = new global::Xamarin.Forms.Thickness(5, 0),
                    HorizontalTextAlignment = global::Xamarin.Forms.TextAlignment.Center,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center,
                    FontSize = 11
                };
                // The right-hand column shows the staff number in the same colour, size and font
                // as the name.
                lbl_StaffIdcount.SetBinding(global::Xamarin.Forms.Label.TextProperty, "StaffNo");
                lbl_StaffIdcount.SetBinding(global::Xamarin.Forms.Label.TextColorProperty, "TextColor");
                lbl_StaffIdcount.SetBinding(global::Xamarin.Forms.Label.FontSizeProperty, "TitleTextSize");
                lbl_StaffIdcount.SetBinding(global::Xamarin.Forms.Label.FontFamilyProperty, "TextFont");
                g_Staff.Children.Add(lbl_StaffIdcount, 2, 3, 0, 1);

                //Divider
                g_Staff.Children.Add(new global::Xamarin.Forms.BoxView
                {
                    HeightRequest = 1,
                    HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand,
                    VerticalOptions = global::Xamarin.Forms.LayoutOptions.End,
                    BackgroundColor = global::Xamarin.Forms.Color.LightGray
                }, 0, 3, 0, 1);

                // The grid becomes the cell's view, so each bound item gets its own copy of this
                // layout.
                View = g_Staff;
            }
        }
    }
}
