/*
 * Shows the signed-in user's own appraisal assignments as a list page. It adds a filter overlay, a
 * button to start a new assignment, and per-row archive, restore and manager-change actions. The
 * constructor builds the layout, then starts two API calls that run side by side. One fetches
 * assignments, which GetAppraisalsCompleted stores on this page and on the parent AppraisalsPage
 * before DrawUserAppraisals binds them; the other fetches visibility configs that add the New
 * button and back each row's config. The overlay writes its choices into FilterStates, UncheckAll
 * and ArchiveState, which CloseFilterScreen and DrawUserAppraisals read when it closes, and every
 * manager-selection path goes through the static CheckSelection.
 */
using System;
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using System.Linq;
using Object = System.Object;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Core.Models.Api.Appraisal;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page that lists assignments where the current multi-user is the employee. The list is
    /// rebuilt from l_UserAssigns by DrawUserAppraisals whenever data loads, filters are applied or
    /// a row is archived or restored.
    /// </summary>
    public class UserAppraisals : MenuContainerPage
    {
        /// <summary>
        /// The base appearing logic runs only while the DataManager refresh flag is set; otherwise
        /// appearing again does nothing on this page.
        /// </summary>
        protected override void OnAppearing()
        {
            if (DataManager.b_RefreshAppraisalAssignList)
            {
                base.OnAppearing();
            }
        }
        /// <summary>
        /// Shared with every list item, which reads fonts and API access from it.
        /// </summary>
        private DataManager DataManager;
        Grid g_Main;
        Grid g_Headers;
        Label lbl_NoAppraisalsMsg;
        ActivityIndicator ai_Loading;
        /// <summary>
        /// The parent page holds the full assignment list, the site links and the singular and
        /// plural terms. IconTapHandler reads the parent's list to tell whether the load has
        /// finished.
        /// </summary>
        AppraisalsPage s_ParentPage;
        /// <summary>
        /// When set, GetAppraisalsCompleted opens this appraisal's assignment, or starts manager
        /// selection for it, right after the first draw.
        /// </summary>
        Int32? SelectedAppraisalId;
        private ColumnDefinition cd_ProfileBtnCol;
        /// <summary>
        /// One recognizer instance at page level; FilterScreen attaches it to the close button of
        /// each overlay it builds and hooks a Tapped handler onto it.
        /// </summary>
        TapGestureRecognizer tap_CloseScreen = new TapGestureRecognizer();
        /// <summary>
        /// Every assignment returned by the API after the removals in GetAppraisalsCompleted,
        /// including ones where the current user is not the employee.
        /// </summary>
        List<AppraisalAssignView> l_Assigns;
        /// <summary>
        /// Only the current user's assignments; ExecuteArchiveItem edits this list in place and
        /// redraws from it.
        /// </summary>
        List<AppraisalAssignView> l_UserAssigns;
        List<GenericLink> l_SiteLink;
        /// <summary>
        /// Starts empty and is replaced when the visibility call returns. Until then, rows fall
        /// back to a stub config carrying only the AppraisalId.
        /// </summary>
        List<Appraisal_Config_Visibility> l_MyAppraisalConfig = new List<Appraisal_Config_Visibility>();
        ListView lv_UserAppraisals;
        /// <summary>
        /// One list instance, cleared and refilled on every draw and then set as the ListView's
        /// ItemsSource.
        /// </summary>
        List<AppraisalListViewItem> l_ItemsToDraw = new List<AppraisalListViewItem>();
        FontLabel fl_Filter;
        BackgroundButton btn_ApplyFilters;
        Checkbox cb_Archived, cb_Current;
        /// <summary>
        /// Null means no status filter. A non-null list holds the statuses whose boxes are ticked
        /// while All is unticked.
        /// </summary>
        List<String> FilterStates;
        /// <summary>
        /// Remembers whether Archive was chosen so the next overlay opens with the same
        /// Current/Archive box ticked.
        /// </summary>
        Boolean ArchiveState = false;
        /// <summary>
        /// Becomes true once any box is unticked. When it is true and FilterStates is null, the
        /// filter label reads "None" and the list is drawn empty.
        /// </summary>
        Boolean UncheckAll = false;
        Frame f_FilterBorder;

        /// <summary>
        /// Builds the whole layout synchronously, then starts the assignment and visibility calls
        /// without awaiting them, so the page shows a spinner until data arrives.
        /// </summary>
        public UserAppraisals(DataManager dataManager, AppraisalsPage ParentPage, Int32? AppraisalId = null) : base(false)
        {
            DataManager = dataManager;
            // Back button and navigation bar visibility both come from DataManager options.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            if (DataManager.Options.BackgroundImage != null)
            {
                this.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }
            s_ParentPage = ParentPage;
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;
            SelectedAppraisalId = AppraisalId;
            // Any exception while building is caught below and not rethrown, so the two API calls
            // at the end start only if construction got that far.
            try
            {
                g_Main = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = 0,
                    BackgroundColor = DataManager.Options.PageBackground
                };
                // Row 0 is a fixed 70-unit bar for the filter frame and the New button. Row 1
                // holds the nav buttons when present, and row 2 holds the list, spinner and empty
                // message.
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70, GridUnitType.Absolute) });
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // A zero-height last row. The filter overlay spans up to RowDefinitions.Count, so
                // it covers all four rows.
                g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Absolute) });
                // Two auto columns. The filter frame spans both until CheckMyNewAppraisalsButton
                // shrinks it to column 0 and puts the New button in column 1.
                g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                g_Main.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                // A 30-unit icon column next to an auto label column holding the current filter
                // summary.
                var g_Filter = new Grid { HeightRequest = 50, Margin = new Thickness(10, 0, 0, 0) };
                g_Filter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });
                g_Filter.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

                var img_FilterIcon = new CachedImageExtended
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreOptionsBlack.png"),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    DownsampleToViewSize = true,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Margin = 0
                };
                g_Filter.Children.Add(img_FilterIcon, 0, 0);

                // Starts as "Filters" and is rewritten by CloseFilterScreen to the chosen
                // statuses, "All" or "None". DrawUserAppraisals also reads it.
                fl_Filter = new FontLabel
                {
                    Text = "Filters",
                    TextColor = DataManager.Options.DarkerGrey,
                    FontFamily = DataManager.Options.TextFamilyLight,
                    FontSize = dataManager.Options.SecondaryTextSize,
                    Margin = new Thickness(15, 0),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                g_Filter.Children.Add(fl_Filter, 1, 0);

                // Moves the icon below the label in drawing order within g_Filter.
                g_Filter.LowerChild(img_FilterIcon);

                f_FilterBorder = new Frame
                {
                    AutomationId = "apr_Filter",
                    HasShadow = false,
                    BackgroundColor = Color.White,
                    Padding = new Thickness(0, 0),
                    Content = g_Filter,
                    HeightRequest = 50,
                    Margin = 10
                };
                // Left 0, right 2, top 0, bottom 1: spans both columns of the top row.
                g_Main.Children.Add(f_FilterBorder, 0, 2, 0, 1);

                // Both the frame and its icon open the overlay through IconTapHandler; the sender
                // argument is not read there.
                f_FilterBorder.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command((x) => IconTapHandler(c_Sender: f_FilterBorder))});

                img_FilterIcon.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command((x) => IconTapHandler(c_Sender: img_FilterIcon)) });

                // Nav buttons are added only when a multi-user is set, in row 1 across both
                // columns.
                if(DataManager.MultiUser != null)
                {
                    g_Main.Children.Add(new AppraisalsNavButtons(DataManager, s_ParentPage, AppraisalsPage.AppraisalsPages.UserAppraisals), 0, 2, 1, 2);
                }

                // Headers and list share row 1 of this grid; the list's 40-unit top margin matches
                // the header height so rows start below it.
                var g_Content = new Grid { RowSpacing = 0 };
                g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

                var sl_Titles = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Fill,
                    BackgroundColor = DataManager.Options.PageBackground,
                    Padding = 7,
                    RowSpacing = 0,
                    ColumnSpacing = 10
                };
                sl_Titles.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Auto) });

                cd_ProfileBtnCol = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) };
                sl_Titles.ColumnDefinitions.Add(cd_ProfileBtnCol);

                g_Headers = new Grid
                {
                    BackgroundColor = Color.White,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Header columns: a 10-unit spacer, an auto title column, a 120-unit status
                // column, and a 50-unit column with no header text.
                g_Headers.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) });
                g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) });
                g_Headers.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                g_Headers.Children.Add(new Label { Text = s_ParentPage.AppraisalsTerm, FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.TextFamily, TextColor = DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center }, 1, 0);
                g_Headers.Children.Add(new Label { Text = "Status", FontSize = dataManager.Options.PrimaryTextSize, FontFamily = dataManager.Options.TextFamily, TextColor = DataManager.Options.DarkText, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center }, 2, 0);
                g_Content.Children.Add(g_Headers, 0, 1);
                // RetainElement keeps a cell per item. Each cell is built from ListViewAppraisals
                // bound to an AppraisalListViewItem.
                lv_UserAppraisals = new ListView(ListViewCachingStrategy.RetainElement)
                {
                    BackgroundColor = DataManager.Options.PageBackground,
                    SeparatorVisibility = SeparatorVisibility.None,
                    AutomationId = "apr_UserListView",
                    Margin = new Thickness(0, 40, 0, 0),
                    RowHeight = 70
                };
                // Keeps the list container itself out of the accessibility tree.
                AutomationProperties.SetIsInAccessibleTree(lv_UserAppraisals, false);
                g_Content.Children.Add(lv_UserAppraisals, 0, 1);
                lv_UserAppraisals.ItemTemplate = new DataTemplate(typeof(ListViewAppraisals));

                lv_UserAppraisals.ItemTapped += Lv_UserAppraisals_ItemTapped;

                g_Main.Children.Add(g_Content, 0, 2, 2, 3);

                // Visible and spinning from the start; DrawUserAppraisals hides it after a draw.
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
                // Spinner and empty message sit in the same grid cell as the list, and
                // DrawUserAppraisals toggles which one shows.
                g_Main.Children.Add(ai_Loading, 0, 2, 2, 3);
                lbl_NoAppraisalsMsg = new Label
                {
                    Text = $"No {ParentPage.AppraisalsTerm}",
                    IsVisible = false,
                    FontSize = dataManager.Options.SecondaryTextSize,
                    FontFamily = dataManager.Options.TextFamily,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                g_Main.Children.Add(lbl_NoAppraisalsMsg, 0, 2, 2, 3);

                //customer-specific special case
                if (DataManager.MultiUser?.MultiId == 93227)
                {
                    lbl_NoAppraisalsMsg.Text = "No Data";
                }

                // With a page background image, g_Main is layered over the image in a single-cell
                // grid and made transparent so the image shows through.
                if (dataManager.Options.PageBackgroundImageSource != null)
                {
                    var g_Background = new Grid();
                    var i_Background = new Image
                    {
                        Source = dataManager.Options.PageBackgroundImageSource,
                        Aspect = Aspect.AspectFill
                    };
                    g_Background.Children.Add(i_Background);
                    g_Background.Children.Add(g_Main);
                    g_Main.BackgroundColor = Color.Transparent;
                    base.Content = g_Background;
                }
                else
                {
                    base.Content = g_Main;
                }
                // Both methods are async void and not awaited, so the assignments and visibility
                // configs may return in either order.
                GetAppraisals();
                CheckMyNewAppraisalsButton();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Fetches the visibility configs the user may start from and, when at least one comes
        /// back, adds a New button to the top bar. A null result leaves the empty list and no
        /// button.
        /// </summary>
        async void CheckMyNewAppraisalsButton()
        {
            var call = await DataManager.api.CallApiAsync<List<Appraisal_Config_Visibility>>("/v2/appraisals/Visible", RequestMethod.GET);
            // CallApiAsync returns a tuple; Item2 carries the deserialized list and is null when
            // nothing came back.
            var result = call.Item2;
            if(result != null)
            {
                l_MyAppraisalConfig = new List<Appraisal_Config_Visibility>();
                l_MyAppraisalConfig = result;

                if (l_MyAppraisalConfig.Any())
                {
                    // Frees column 1 of the top row for the New button.
                    Grid.SetColumnSpan(f_FilterBorder, 1);
                    // Capitalizes only the first letter of the singular term, so "appraisal"
                    // becomes "Appraisal" for the button text.
                    var singleTerm = s_ParentPage.AppraisalsTermSingular.Substring(0, 1).ToUpper() + s_ParentPage.AppraisalsTermSingular.Substring(1);
                    var btn_NewAppraisal = new BackgroundButton
                    {
                        FontFamily = DataManager.Options.TextFamily,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        Text = $"New {singleTerm}",
                        BackgroundColor = DataManager.Options.Primary,
                        TextColor = DataManager.Options.MainButtonText,
                        CornerRadius = DataManager.Options.MainButtonBorders,
                        HeightRequest = 50,
                        VerticalOptions = LayoutOptions.Center,
                        Margin = 5,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    };
                    g_Main.Children.Add(btn_NewAppraisal, 1, 2, 0, 1);

                    // Lists each config as a numbered option and starts manager selection for the
                    // chosen one.
                    btn_NewAppraisal.Clicked += new System.EventHandler(async delegate (object sender, EventArgs e)
                    {
                        // Keyed by AppraisalId with values such as "1) Annual" and "2) Probation".
                        // Dictionary.Add throws on a repeated AppraisalId, and the number prefix
                        // keeps labels distinct when titles repeat.
                        var DisplayActionOptions = new Dictionary<Int64, string>();
                        var i_Index = 1;
                        l_MyAppraisalConfig.ForEach(f =>
                        {
                            DisplayActionOptions.Add(f.AppraisalId, $"{i_Index.ToString()}) {f.Title}");
                            i_Index++;
                        });

                        // The sheet returns the chosen label, or a value matching no option when
                        // cancelled.
                        var action = await global::Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet($"Select {s_ParentPage.AppraisalsTermSingular}", "Cancel", null, DisplayActionOptions.Select(a => a.Value).ToArray());
                        // With no matching label, LastOrDefault yields the default pair whose Key
                        // is 0, so the branch below is skipped.
                        var chosenAppraisal = DisplayActionOptions.LastOrDefault(l => l.Value == action);

                        if (chosenAppraisal.Key != 0)
                        {
                            var selectedAppr = l_MyAppraisalConfig.First(f => f.AppraisalId == chosenAppraisal.Key);

                            if (selectedAppr != null)
                            {
                                // Configs with HasLineManager equal to 1 get "Next"; others get
                                // "Start " followed by the singular term.
                                string ButtonText = (selectedAppr.HasLineManager.HasValue && selectedAppr.HasLineManager.Value == 1) ? "Next" : "Start " + s_ParentPage.AppraisalsTermSingular;

                                //no manager yet for new assignments and the assign id is 0
                                CheckSelection(DataManager, DataManager.MultiUser.MultiUserId, null, selectedAppr, null, s_ParentPage.AppraisalsTermSingular, ButtonText, 0, (selectedAppr.HasLineManager.HasValue && selectedAppr.HasLineManager.Value == 1));
                            }
                        }

                    });
                }

            }
        }

        /// <summary>
        /// Loads every assignment and link the user can see and hands them to
        /// GetAppraisalsCompleted when Item1 reports success. On an unsuccessful result nothing
        /// further happens and the spinner keeps running.
        /// </summary>
        async void GetAppraisals()
        {
            try
            {
                var result = await DataManager.api.CallApiAsync<AppraisalAssignData>("/v1/appraisals/assign", RequestMethod.GET);
                var Success = result.Item1;

                if (Success)
                {
                    GetAppraisalsCompleted(result.Item2);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the call or from the synchronous start of GetAppraisalsCompleted
                // are reported through the API fault message for this endpoint.
                DataManager.APIFaultMessage("appraisals/assign", null);
            }
        }

        /// <summary>
        /// Builds a new filter overlay on each call: a scrolling frame with a title and close
        /// button, Current/Archive boxes, one box per status plus All, and an Apply button.
        /// </summary>
        void FilterScreen()
        {
            try
            {
                var fr_FilterScreen = new Frame { Padding = new Thickness(5, 0), Margin = 5, BackgroundColor = Color.White };
                var g_Filters = new Grid { Margin = 10 };
                // Rows: 60 units for the title and close button, star for the View section, auto
                // for the Status list, and 70 units for Apply.
                g_Filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
                g_Filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                g_Filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                g_Filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70, GridUnitType.Absolute) });
                var sv_Filters = new ScrollView();
                fr_FilterScreen.Content = sv_Filters;
                sv_Filters.Content = g_Filters;
                //TITLE AND CANCEL
                g_Filters.Children.Add(new FontLabel { Text = "Filters", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.LargeTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start });

                // Close button: a grey frame holding the cross image plus a transparent BoxView
                // stretched over it. The tap recognizer sits on the frame.
                var frm_CrossImage = new Frame { HeightRequest = 40, WidthRequest = 40, IsClippedToBounds = true, BackgroundColor = Color.LightGray, Padding = 0, HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 10, 10, 10) };
                var g_CrossImage = new Grid();
                g_CrossImage.Children.Add(new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, DownsampleToViewSize = true, HeightRequest = 30, Margin = 10 });
                g_CrossImage.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Transparent });
                frm_CrossImage.Content = g_CrossImage;
                g_Filters.Children.Add(frm_CrossImage);
                frm_CrossImage.GestureRecognizers.Add(tap_CloseScreen);
                // Closing with the cross runs CloseFilterScreen just like Apply, so current
                // choices are applied either way.
                tap_CloseScreen.Tapped += (s, e) =>
                {
                    CloseFilterScreen(fr_FilterScreen);
                };

                //SORTING
                var sl_Sorting = new StackLayout { Spacing = 10 };
                sl_Sorting.Children.Add(new FontLabel { Text = "View", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(5, 10) });

                var sl_CurrentCB = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
                // Current starts ticked unless Archive was last chosen. Both boxes share one
                // handler that keeps exactly one of them ticked.
                cb_Current = new Checkbox { ClassId = "Current", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 30, WidthRequest = 30, IsChecked = !ArchiveState };
                cb_Current.OnCheckChanged += Cb_Current_CheckedChanged;
                sl_CurrentCB.Children.Add(cb_Current);
                sl_CurrentCB.Children.Add(new FontLabel { Text = "Current", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) });
                sl_Sorting.Children.Add(sl_CurrentCB);

                var sl_ArchiveCB = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
                cb_Archived = new Checkbox { ClassId = "Archived", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, HeightRequest = 30, WidthRequest = 30, IsChecked = ArchiveState};
                cb_Archived.OnCheckChanged += Cb_Current_CheckedChanged;
                sl_ArchiveCB.Children.Add(cb_Archived);
                sl_ArchiveCB.Children.Add(new FontLabel { Text = "Archive", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) });
                sl_Sorting.Children.Add(sl_ArchiveCB);
                sl_Sorting.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, HeightRequest = 1, BackgroundColor = Color.FromHex("F0F0F0"), Margin = new Thickness(0, 10) });

                g_Filters.Children.Add(sl_Sorting, 0, 1);

                //FILTERING
                var l_Statuses = l_UserAssigns?.GroupBy(g => g.AppraisalStatus).Select(s => s.FirstOrDefault().AppraisalStatus).ToList();
                l_Statuses.Sort();

                var sl_Filtering = new StackLayout();
                sl_Filtering.Children.Add(new FontLabel { Text = "Status", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.SecondaryTextSize, FontFamily = DataManager.Options.TextFamilyBold, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(5, 10) });
                // Each row grid carries the status (or "All") as ClassId; cb_StateChanged finds
                // rows and their boxes by it.
                var g_CheckAllRow = new Grid { ClassId = "All" };
                g_CheckAllRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                g_CheckAllRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                // All starts ticked only when no status filter is set and nothing has been
                // unticked.
                var cb_All = new Checkbox { ClassId = "All", IsChecked = FilterStates == null && !UncheckAll, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0) };
                g_CheckAllRow.Children.Add(cb_All);
                g_CheckAllRow.Children.Add(new FontLabel { Text = "All", TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) }, 1, 0);
                sl_Filtering.Children.Add(g_CheckAllRow);
                cb_All.OnCheckChanged += cb_StateChanged;

                // Three cases per status: All unticked with no list means everything was cleared,
                // so the box starts unticked; All unticked with a list ticks only listed statuses;
                // otherwise the box follows All.
                foreach (var status in l_Statuses)
                {
                    var g_CheckRow = new Grid { ClassId = status };
                    g_CheckRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                    g_CheckRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    g_CheckRow.Children.Add(new FontLabel { Text = status, TextColor = DataManager.Options.DarkText, FontSize = DataManager.Options.PrimaryTextSize, FontFamily = DataManager.Options.TextFamily, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start, Margin = new Thickness(20, 0, 0, 0) }, 1, 0);
                    if (!cb_All.IsChecked && FilterStates == null)
                    {
                        var cb_Status = new Checkbox { IsChecked = false, ClassId = status, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0) };
                        g_CheckRow.Children.Add(cb_Status);
                        cb_Status.OnCheckChanged += cb_StateChanged;
                        sl_Filtering.Children.Add(g_CheckRow);
                    }
                    else if (!cb_All.IsChecked && FilterStates != null)
                    {
                        var cb_Status = new Checkbox { IsChecked = FilterStates != null && FilterStates.Contains(status), ClassId = status, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0) };
                        g_CheckRow.Children.Add(cb_Status);
                        cb_Status.OnCheckChanged += cb_StateChanged;
                        sl_Filtering.Children.Add(g_CheckRow);
                    }
                    else
                    {
                        var cb_Status = new Checkbox { IsChecked = cb_All.IsChecked, ClassId = status, VerticalOptions = LayoutOptions.Center, WidthRequest = 40, HeightRequest = 40, Margin = new Thickness(0, 0, 0, 0) };
                        g_CheckRow.Children.Add(cb_Status);
                        cb_Status.OnCheckChanged += cb_StateChanged;
                        sl_Filtering.Children.Add(g_CheckRow);
                    }
                }
                g_Filters.Children.Add(sl_Filtering, 0, 2);
                //BUTTON
                btn_ApplyFilters = new BackgroundButton
                {
                    FontFamily = DataManager.Options.TextFamily,
                    FontSize = DataManager.Options.PrimaryTextSize,
                    Text = "Apply Filters",
                    BackgroundColor = DataManager.Options.Primary,
                    TextColor = DataManager.Options.MainButtonText,
                    CornerRadius = DataManager.Options.MainButtonBorders,
                    HeightRequest = 40,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                g_Filters.Children.Add(btn_ApplyFilters, 0, 3);
                // Apply only closes the overlay; CloseFilterScreen updates the label and redraws.
                btn_ApplyFilters.Clicked += new System.EventHandler(delegate (object sender, EventArgs e2)
                {
                    CloseFilterScreen(fr_FilterScreen);
                });

                //SHOW
                if (!g_Main.Children.Contains(fr_FilterScreen))
                {
                    g_Main.Children.Add(fr_FilterScreen, 0, 2, 0, g_Main.RowDefinitions.Count);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Keeps the All box, the status boxes, FilterStates and UncheckAll consistent when a
        /// status box changes. It walks the visual tree: the checkbox's parent is its row grid and
        /// the row's parent is the Status StackLayout.
        /// </summary>
        void cb_StateChanged(object sender, EventArgs e)
        {
            var cb_Sender = (Checkbox)sender;
            var g_Parent = (Grid)cb_Sender.Parent;
            var sl_Parent = (StackLayout)g_Parent.Parent;
            if (cb_Sender.ClassId == "All")
            {
                //if checkbox ticked check everything else
                if (cb_Sender.IsChecked)
                {
                    foreach (Grid g in sl_Parent.Children.Where(w => w is Grid && w.ClassId != g_Parent.ClassId))
                    {
                        var cb_Checkbox = (Checkbox)g.Children.FirstOrDefault(f => f is Checkbox);
                        if (cb_Checkbox != null)
                        {
                            cb_Checkbox.IsChecked = true;
                        }
                    }
                    FilterStates = null;
                    UncheckAll = false;
                }
                else
                {
                    // Unticking All unticks every status box and marks the filter as "None".
                    // FilterStates is left as it is.
                    cb_Sender.IsChecked = false;
                    foreach (Grid g in sl_Parent.Children.Where(w => w is Grid && w.ClassId != g_Parent.ClassId))
                    {
                        var cb_Checkbox = (Checkbox)g.Children.FirstOrDefault(f => f is Checkbox);
                        if (cb_Checkbox != null)
                        {
                            cb_Checkbox.IsChecked = false;
                        }
                    }
                    UncheckAll = true;
                }
            }
            else
            {
                //if checkbox unticked uncheck all
                if (!cb_Sender.IsChecked)
                {
                    UncheckAll = true;
                    foreach (Grid g in sl_Parent.Children.Where(w => w is Grid && w.ClassId == "All"))
                    {
                        var cb_Checkbox = (Checkbox)g.Children.FirstOrDefault(f => f is Checkbox);
                        if (cb_Checkbox != null)
                        {
                            cb_Checkbox.IsChecked = false;
                        }
                    }

                    if (FilterStates == null)
                    {
                        foreach (Grid g in sl_Parent.Children.Where(w => (w is Grid && w.ClassId != "All" && w.ClassId != cb_Sender.ClassId)))
                        {
                            var cb_Checkbox = (Checkbox)g.Children.FirstOrDefault(f => f is Checkbox);
                            if (cb_Checkbox != null)
                            {
                                if (cb_Checkbox.IsChecked)
                                {
                                    if (FilterStates == null)
                                    {
                                        FilterStates = new List<string> { cb_Checkbox.ClassId };
                                    }
                                    else
                                    {
                                        FilterStates.Add(cb_Checkbox.ClassId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Otherwise the status is dropped from the list. When the last one goes,
                        // the list returns to null, and with UncheckAll true the label becomes
                        // "None".
                        FilterStates.Remove(cb_Sender.ClassId);
                        if (FilterStates.Count == 0)
                        {
                            FilterStates = null;
                        }
                    }
                }
                else
                {
                    // Ticking a status unticks All and adds the status to the list, starting a new
                    // list if needed. For example, after "None", ticking A gives [A]. Ticking
                    // every status one by one leaves All unticked and lists each.
                    UncheckAll = true;
                    foreach (Grid g in sl_Parent.Children.Where(w => w is Grid && w.ClassId == "All"))
                    {
                        var cb_Checkbox = (Checkbox)g.Children.FirstOrDefault(f => f is Checkbox);
                        if (cb_Checkbox != null)
                        {
                            cb_Checkbox.IsChecked = false;
                        }
                    }

                    if (FilterStates == null)
                    {
                        FilterStates = new List<string> { cb_Sender.ClassId };
                    }
                    else
                    {
                        FilterStates.Add(cb_Sender.ClassId);
                    }
                }
            }
        }

        /// <summary>
        /// Makes Current and Archive behave as a mutually exclusive pair and saves the choice in
        /// ArchiveState.
        /// </summary>
        void Cb_Current_CheckedChanged(object sender, EventArgs e)
        {
            var cb_Sender = (Checkbox)sender;
            // The handler is detached from both boxes before changing the other box, so that
            // change cannot call back into this method; it is reattached at the end.
            cb_Current.OnCheckChanged -= Cb_Current_CheckedChanged;
            cb_Archived.OnCheckChanged -= Cb_Current_CheckedChanged;

            // The other box is set to the opposite of the sender's owner box. Ticking Archive
            // unticks Current and sets ArchiveState true, and unticking Current ticks Archive.
            if (cb_Sender.ClassId == cb_Current.ClassId)
            {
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
        /// Fades the overlay out over 250 ms, writes a filter summary into the label, then redraws
        /// the list for the chosen Current/Archive view and status filter.
        /// </summary>
        void CloseFilterScreen(Frame fr_FilterScreen)
        {
            fr_FilterScreen.FadeTo(0, 250);
            // The timer fires once after the fade, since returning false stops it. It hides the
            // overlay and restores its opacity; the overlay stays in g_Main's children.
            Device.StartTimer(new TimeSpan(TimeSpan.FromMilliseconds(250).Ticks), () => {
                fr_FilterScreen.IsVisible = false;
                fr_FilterScreen.Opacity = 1;
                return false;
            });
            //text showing what we've got in the filters, if all selected then 'all'
            if (FilterStates != null && FilterStates.Count > 0)
            {
                fl_Filter.Text = "";

                // Joins the chosen statuses by appending each with ", " and trimming the last two
                // characters. For example, [Complete, Expired] becomes "Complete, Expired".
                foreach (string st in FilterStates)
                {
                    fl_Filter.Text += st + ", ";
                }

                fl_Filter.Text = fl_Filter.Text.Substring(0, fl_Filter.Text.Length - 2);
            }
            else if (UncheckAll == false)
            {
                fl_Filter.Text = "All";
            }
            else if (UncheckAll == true)
            {
                fl_Filter.Text = "None";
            }

            // Current ticked draws unarchived assignments; unticked draws archived ones.
            DrawUserAppraisals(l_UserAssigns, cb_Current.IsChecked);
        }

        /// <summary>
        /// Scrolls the nav buttons into view, but only when the first child of the page's root grid
        /// is an AppraisalsNavButtons.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((Grid)this.Content).Children[0] is AppraisalsNavButtons)
            {
                ((AppraisalsNavButtons)((Grid)this.Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }
        /// <summary>
        /// Uses the parent's full list as a load marker: null means still loading, empty means
        /// nothing to filter, and anything else opens the overlay.
        /// </summary>
        void IconTapHandler(object c_Sender)
        {
            if (s_ParentPage.l_Assigns != null && s_ParentPage.l_Assigns.Count > 0)
            {
                FilterScreen();
            }
            else if(s_ParentPage.l_Assigns != null && s_ParentPage.l_Assigns.Count == 0)
            {
                DisplayAlert($"No {s_ParentPage.AppraisalsTerm}", $"No {s_ParentPage.AppraisalsTerm} to filter", "OK");
            }
            else
            {
                DisplayAlert("Please wait", "Retrieving Data", "OK");
            }
        }

        /// <summary>
        /// Normalizes the loaded assignments, stores them on this page and the parent, draws the
        /// list, and then handles any appraisal passed in as SelectedAppraisalId.
        /// </summary>
        async void GetAppraisalsCompleted(AppraisalAssignData result)
        {
            try
            {
                // Ended assignments get status "Expired" before storing, so both the status filter
                // and the rows see it. A null list throws here and goes to the catch below.
                result.l_Assigns.ForEach(f => { if (f.AppraisalEnded == 1) { f.AppraisalStatus = "Expired"; } });
                s_ParentPage.l_Assigns = result.l_Assigns;
                if (DataManager.MultiUser?.MultiId == 103781)
                {
                    //Remove autism friendly and carers times
                    s_ParentPage.l_Assigns = s_ParentPage.l_Assigns.Where(t => !new int[] { 1369, 1370, 1371, 1519, 1388 }.Contains(t.AppraisalId)).ToList();
                }
                if (s_ParentPage.l_Assigns != null)
                {
                    // Drops assignments whose AppraisalTerm is "Mojo" from the shared list.
                    s_ParentPage.l_Assigns = s_ParentPage.l_Assigns.Where(ap => ap.AppraisalTerm != "Mojo").ToList();
                }
                l_Assigns = s_ParentPage.l_Assigns;
                // Keeps only assignments where the employee is the current multi-user.
                l_UserAssigns = l_Assigns.Where(w => w.EmployeeMultiUserId == DataManager.MultiUser?.MultiUserId).ToList();
                s_ParentPage.l_SiteLink = result.l_Links;
                l_SiteLink = result.l_Links;

                // The first draw always shows unarchived assignments, matching the initial Current
                // box.
                DrawUserAppraisals(l_UserAssigns, true);

                //if we came from the Appraisals list then see if we already have an assignment that we want to view or if we need to select the manager
                if (SelectedAppraisalId != null && l_UserAssigns.Exists(f => f.AppraisalId == SelectedAppraisalId))
                {
                    // ManagerMultiUserId 0 means no manager is assigned yet, so manager selection
                    // starts with the assignment's own id. Otherwise the assignment opens
                    // directly.
                    var aav = l_UserAssigns.First(f => f.AppraisalId == SelectedAppraisalId);

                    if (aav.ManagerMultiUserId == 0)
                    {
                        // Uses the loaded visibility config when one matches, else a stub with
                        // only the AppraisalId, which is what CheckSelection uses for its lookup.
                        var aapr = l_MyAppraisalConfig.Exists(f => f.AppraisalId == aav.AppraisalId) ? l_MyAppraisalConfig.First(f => f.AppraisalId == aav.AppraisalId) : new Appraisal_Config_Visibility { AppraisalId = aav.AppraisalId };
                        CheckSelection(DataManager, aav.EmployeeMultiUserId, aav.ManagerMultiUserId, aapr, aav.LineManagerMultiUserId, s_ParentPage.AppraisalsTermSingular, "Change manager", aav.AppraisalAssignId, false);
                    }
                    else
                    {
                        await Navigation.PushAsync(new AppraisalsContent(DataManager, aav.EmployeeMultiUserId, "Employee", aav));
                    }
                }

            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex);
            }
        }
        //call this method to set the page up with the users appraisals
        void DrawUserAppraisals(List<AppraisalAssignView> AppraisalsList, Boolean ActiveAppraisals)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                //clear the list before your re-populate it
                lv_UserAppraisals.ItemsSource = null;
                l_ItemsToDraw.Clear();

                //through api active or archive appraisals
                if (ActiveAppraisals)
                {
                    // Current means ArchivedDate is null, and Archive means it is set.
                    AppraisalsList = AppraisalsList.Where(w => w.ArchivedDate == null).ToList();
                }
                else
                {
                    AppraisalsList = AppraisalsList.Where(w => w.ArchivedDate != null).ToList();
                }

                //If the filtering is set then filter them
                if (FilterStates != null && FilterStates.Count > 0)
                {
                    AppraisalsList = AppraisalsList.Where(w => FilterStates.Contains(w.AppraisalStatus)).ToList();
                }

                // A "None" label shows the empty message even when assignments remain, because it
                // means every status box was cleared.
                if (AppraisalsList?.Count > 0 && fl_Filter.Text != "None")
                {
                    lbl_NoAppraisalsMsg.IsVisible = false;
                    g_Headers.IsVisible = true;
                    foreach (AppraisalAssignView row in AppraisalsList.OrderBy(o => o.AssignDate))
                    {
                        // add up the page item
                        AppraisalListViewItem alvi = new AppraisalListViewItem
                        {
                            AppraisalId = row.AppraisalId,
                            AppraisalAssignId = row.AppraisalAssignId,
                            AppraisalStatus = row.AppraisalStatus,
                            Employee = row.Employee,
                            EmployeeMultiUserId = row.EmployeeMultiUserId,
                            Manager = row.Manager,
                            ManagerMultiUserId = row.ManagerMultiUserId,
                            CompleteDate = row.CompleteDate,
                            LineManComments = row.LineManComments,
                            LineManager = row.LineManager,
                            LineManagerMultiUserId = row.LineManagerMultiUserId,
                            AssignDate = row.AssignDate,
                            AppraisalTerm = row.AppraisalTerm,
                            AppraisalEnded = row.AppraisalEnded,
                            Title = row.Title,
                            MultiId = row.MultiId,
                            MeetingDate = row.MeetingDate,
                            MeetingLocation = row.MeetingLocation,
                            ManagerPositionId = row.ManagerPositionId,
                            EmployeeMultiId = row.EmployeeMultiId,
                            EmployeeSiteId = row.EmployeeSiteId,
                            EmployeeDivisionId = row.EmployeeDivisionId,
                            EmployeePositionId = row.EmployeePositionId,
                            Introduction = row.Introduction,
                            IntroVideoUrl = row.IntroVideoUrl
                        };
                        // The orange hint is on when the status mentions "Employee" or is exactly
                        // "Awaiting Both".
                        alvi.OrangeHintOn = (row.AppraisalStatus.Contains("Employee")) || (row.AppraisalStatus == "Awaiting Both");
                        alvi.DarkTextColour = DataManager.Options.DarkText;
                        alvi.GridBackgroundColour = Color.White;
                        alvi.AppraisalAssignClassId = row.AppraisalAssignId.ToString();
                        alvi.dm_DataManager = DataManager;
                        alvi.userAppraisals = this;
                        // Archived state for the row's action comes from ArchivedById. Restore is
                        // 1 and the action reads "Restore" when it is set; otherwise Restore is 0
                        // and the action reads "Archive".
                        alvi.Restore = row.ArchivedById == null ? 0 : 1;
                        alvi.ArchiveRestore = row.ArchivedById == null ? "Archive" : "Restore";
                        alvi.GreyTextColour = DataManager.Options.DarkGrey;
                        alvi.StatusText = row.AppraisalStatus;
                        // Formatted as day/month/four-digit year; a missing date gives an empty
                        // string.
                        alvi.AssignDateText = row.AssignDate != null ? row.AssignDate.Value.ToString("dd/MM/yyyy") : "";
                        alvi.ManagerText = "Manager: " + row.Manager;
                        alvi.GreyDividerColour = DataManager.Options.PageBackground;
                        alvi.AppraisalsTermSingular = s_ParentPage.AppraisalsTermSingular;
                        var aapr = l_MyAppraisalConfig.Exists(f => f.AppraisalId == row.AppraisalId) ? l_MyAppraisalConfig.First(f => f.AppraisalId == row.AppraisalId) : new Appraisal_Config_Visibility { AppraisalId = row.AppraisalId };
                        alvi.appr = aapr;
                        GenericLink Link = null;
                        // A site link whose Object_Id equals the assignment id adds its
                        // description to the title, so Title "Review" with description "Site A"
                        // reads "Review - Site A".
                        if (l_SiteLink != null)
                        {
                            Link = l_SiteLink.FirstOrDefault(f => f.Object_Id == row.AppraisalAssignId);
                        }
                        if (row.CompleteDate != null)
                        {
                            if (Link != null)
                            {
                                alvi.TitleText = row.Title + " - " + Link.Link_Description;
                            }
                            else
                            {
                                alvi.TitleText = row.Title;
                            }
                        }
                        else
                        {
                            if (Link != null)
                            {
                                alvi.TitleText = row.Title + " - " + Link.Link_Description;
                            }
                            else
                            {
                                alvi.TitleText = row.Title;
                            }
                        }

                        l_ItemsToDraw.Add(alvi);
                    }

                    // ItemsSource was set to null at the start, so assigning the same list
                    // instance again makes the ListView rebind.
                    lv_UserAppraisals.ItemsSource = l_ItemsToDraw;

                }
                else
                {
                    lbl_NoAppraisalsMsg.IsVisible = true;
                    g_Headers.IsVisible = false;
                }
                // The spinner is hidden after every draw, whether or not rows were found.
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;

            });
        }

        //the list view
        void Lv_UserAppraisals_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            ((ListView)sender).SelectedItem = null;
            AppraisalListViewItem alvi = e.Item as AppraisalListViewItem;

            // Looks up the stored assignment by AppraisalAssignId; First throws if it is no longer
            // in l_UserAssigns.
            var assign = l_UserAssigns.First(f => f.AppraisalAssignId == alvi.AppraisalAssignId);
            
            // This AppraisalId gets an alert instead of opening.
            if (assign.AppraisalId == 389) {
                DisplayAlert("Oops!", "You cannot access the Care Certificate on a mobile device", "OK");
            }
            else if (assign.ManagerMultiUserId == 0)
            {
                DisplayAlert("Select Manager", $"This {s_ParentPage.AppraisalsTermSingular} has no manager assigned.", "OK");
            }
            else
            {
                Navigation.PushAsync(new AppraisalsContent(DataManager, assign.EmployeeMultiUserId, "Employee", assign));
            }
        }

        /// <summary>
        /// Checks that manager selection is configured for the appraisal, then pushes
        /// AppraisalSelection onto the app's main page. It is static so list items can call it too.
        /// </summary>
        public static async void CheckSelection(DataManager dm_DataManager, int EmployeeMultiUserId, int? ManagerMultiUserId, Appraisal_Config_Visibility aapr, int? LineManagerMultiUserId, string AppraisalsTerm, string ButtonText, int AssignId, bool HasLineManager, bool changeLineManager = false)
        {
            // Types 1 and 2 are always required; type 3 is added when a line manager id is passed.
            var requiredTypes = new List<int>() { 1, 2 };
            if (LineManagerMultiUserId.HasValue)
            {
                requiredTypes.Add(3);
            }
            bool ShowNoConfigMessage = false;
            var c_Api_Configs = await dm_DataManager.api.CallApiAsync<Core.Models.Sql.Tables.Resultset>($"/v2/appraisals/visibility/{aapr.AppraisalId}", RequestMethod.GET);
            // A null result or no items gives an empty list, which shows the not-configured
            // message.
            var cl_Api_Configs = c_Api_Configs.Item2?.Items.Cast<Appraisal_Config_Visibility>().ToList() ?? new List<Appraisal_Config_Visibility>();
            if (!cl_Api_Configs.Any())
            {
                ShowNoConfigMessage = true;
            }
            else
            {
                // A new assignment, with AssignId 0, needs every required type. For example,
                // configs with only type 1 and no line manager lack type 2, so the message is
                // shown.
                if (AssignId == 0)
                {
                    requiredTypes.ForEach(x =>
                    {
                        if (!cl_Api_Configs.Exists(e => e.ConfigTypeId == x))
                        {
                            ShowNoConfigMessage = true;
                        }
                    });
                }
                else
                {
                    // An existing assignment needs at least one config of a required type. For
                    // example, types [4, 2] first flag the message at 4, then clear it at 2 and
                    // stop.
                    foreach (var x in cl_Api_Configs)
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
            }

            if (ShowNoConfigMessage)
            {
                // The appraisal term is lowercased inside the message.
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Manager selection", $"Manager selection hasn't been configured for this {AppraisalsTerm.ToLower()}.", "OK");
            }
            else
            {
                //if there IS line manger config and it comes from  the userAppraisals page then show the selection page
                if (cl_Api_Configs.Exists(e => e.ConfigTypeId == 3) && changeLineManager)
                {
                    await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dm_DataManager, new List<long> { EmployeeMultiUserId }, LineManagerMultiUserId, aapr, 3, AppraisalsTerm, false, false, ButtonText, AssignId, HasLineManager));
                }
                else
                {
                    // Default path: selection of type 2 seeded with the current manager id.
                    await global::Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new AppraisalSelection(dm_DataManager, new List<long> { EmployeeMultiUserId }, ManagerMultiUserId, aapr, 2, AppraisalsTerm, false, true, ButtonText, AssignId, HasLineManager));
                }
            }
        }

        #region Appraisers
        /// <summary>
        /// Binding item for each list row. It copies the assignment's fields and adds display text,
        /// colours, fonts and the archive and options commands. It keeps a reference to the page so
        /// commands can edit l_UserAssigns and redraw.
        /// </summary>
        public class AppraisalListViewItem : AppraisalAssignView
        {
            public UserAppraisals userAppraisals { get; set; }
            public Color GridBackgroundColour { get; set; }
            public Boolean OrangeHintOn { get; set; }
            public Color DarkTextColour { get; set; }
            public String TitleText { get; set; }
            public String AssignDateText { get; set; }
            public String AppraisalAssignClassId { get; set; }
            public Int32 Restore { get; set; }
            public String ArchiveRestore { get; set; }
            public DataManager dm_DataManager { get; set; }
            public Appraisal_Config_Visibility appr { get; set; }

            /// <summary>
            /// Both commands can execute only while this is false.
            /// </summary>
            private Boolean _Navigating = false;
            public Boolean Navigating
            {
                get { return _Navigating; }
                set
                {
                    _Navigating = value;
                }
            }
            public Color GreyTextColour { get; set; }
            public Color GreyDividerColour { get; set; }
            public String ManagerText { get; set; }
            public string StatusText { get; set; }
            /// <summary>
            /// Font family and sizes are read live from dm_DataManager, which DrawUserAppraisals
            /// sets on each item.
            /// </summary>
            public string SecondaryFont
            {
                get { return dm_DataManager.Options.TextFamily; }
            }
            public double TitleFontSize
            {
                get { return dm_DataManager.Options.SecondaryTextSize; }
            }
            public double NormalFontSize
            {
                get { return dm_DataManager.Options.PrimaryTextSize; }
            }

            //archive command
            Command _ArchiveItem;

            /// <summary>
            /// Created on first read and reused afterwards.
            /// </summary>
            public Command ArchiveItem
            {
                get
                {
                    return _ArchiveItem ?? (_ArchiveItem = new Command(ExecuteArchiveItem, () => !Navigating));
                }
            }

            /// <summary>
            /// Posts the archive or restore request for this assignment with the current multi-user
            /// id. On success it updates the stored assignment and redraws; an unsuccessful result
            /// or exception leaves the list unchanged.
            /// </summary>
            async void ExecuteArchiveItem()
            {
                try
                {
                    var result = await dm_DataManager.api.CallApiAsync<IdObj>($"/v1/appraisals/assign/archive?MultiUserId={dm_DataManager.MultiUser.MultiUserId}&AppraisalAssignId={AppraisalAssignClassId}&Restore={Restore}", RequestMethod.POST);
                    var Success = result.Item1;

                    if (Success)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Works on the page's live list, so later draws and filters see the
                            // new archived state.
                            var l_UserAssigns = userAppraisals.l_UserAssigns;
                            var apt = l_UserAssigns.First(f => f.AppraisalAssignId == AppraisalAssignId);
                            // The assignment is removed, updated and added back at the end; order
                            // does not matter because drawing sorts by AssignDate.
                            l_UserAssigns.Remove(apt);

                            if (Restore == 1)
                            {
                                apt.ArchivedDate = null;
                                apt.ArchivedById = null;
                            }
                            else
                            {
                                // Archiving stamps the local time and the current multi-user id;
                                // restoring clears both fields.
                                apt.ArchivedDate = DateTime.Now;
                                apt.ArchivedById = dm_DataManager.MultiUser.MultiUserId;
                            }
                            l_UserAssigns.Add(apt);

                            // The alert title follows Restore and the message is the row's display
                            // title.
                            global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Restore == 1 ? "Restored" : "Archived", TitleText, "OK");

                            // update the page
                            if (Restore == 1)
                            {
                                //if restored pull up Archive appraisals
                                userAppraisals.DrawUserAppraisals(l_UserAssigns, false);
                            }
                            else
                            {
                                //if archived pull up current appraisals
                                userAppraisals.DrawUserAppraisals(l_UserAssigns, true);
                            }
                        });
                    }
                }
                catch
                {

                }
            }

            //need options icon
            public ImageSource MoreIconURL
            {
                get { return ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreIcon.png"); }
            }

            //handler for when they click on the more icon.
            async void ShowDisplayActionMoreOptions()
            {
                string action;
                var l_UserAssigns = userAppraisals.l_UserAssigns;
                // Find returns null when the assignment is no longer in the page list; that case
                // falls into the sheet with Change Manager.
                var apt = l_UserAssigns.Find(w => w.AppraisalAssignId == AppraisalAssignId);

                //only Archive/Restore for Completed appraisals
                if (apt != null && apt.AppraisalStatus == "Complete")
                {
                    action = await global::Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, ArchiveRestore);
                }
                else
                {
                    if (apt != null && apt.LineManager != null && apt.LineManagerMultiUserId != null && apt.LineManagerMultiUserId > 0)
                    {
                        action = await global::Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, "Change Manager", "Change Line Manager", ArchiveRestore);
                    }
                    else
                    {
                        action = await global::Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet("More Options", "Cancel", null, "Change Manager", ArchiveRestore);
                    }
                }
                // The sheet returns the tapped label. Change Manager and Change Line Manager start
                // selection, and a label equal to ArchiveRestore runs the archive request.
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
            /// Passes this row's employee, manager, line manager and config to CheckSelection. The
            /// flag chooses the line-manager path, which needs a type 3 config.
            /// </summary>
            async void CheckManagerSelection(Boolean linemanager = false)
            {
                //to fix line manager changing
                try
                {
                    UserAppraisals.CheckSelection(dm_DataManager, EmployeeMultiUserId, ManagerMultiUserId, appr, LineManagerMultiUserId, AppraisalsTermSingular, "Change manager", AppraisalAssignId, (HasLineManager.HasValue && HasLineManager.Value == 1), linemanager);
                }
                catch(Exception e)
                {
                    e.Message.ToString();
                }
            }

            /// <summary>
            /// Set from the page so CheckSelection's messages use the page's singular term.
            /// </summary>
            public string AppraisalsTermSingular { get; set; }

            //more icon to get here handler above which is run here
            Command _ShowDisplayAction;

            /// <summary>
            /// Created on first read; runs the options sheet while Navigating is false.
            /// </summary>
            public Command ShowDisplayAction
            {
                get
                {
                    return _ShowDisplayAction ?? (_ShowDisplayAction = new Command(ShowDisplayActionMoreOptions, () => !Navigating));
                }
            }
        }
        #endregion
    }
}
