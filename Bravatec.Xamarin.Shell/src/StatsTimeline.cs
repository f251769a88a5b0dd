/*
 * Shows one user's training records as a searchable, filterable timeline, grouped under year
 * headers and loaded thirty rows at a time. The constructor builds the layout and calls GetData,
 * which fetches the active product list if it is empty and then calls LoadTrainingRecord; its
 * results go into l_MIRIVO, and DrawTimeline turns them into list rows. A search edit or an
 * applied filter clears l_ItemsToDraw and redraws from page zero, while scrolling to the last row
 * appends the next page. The filter panel edits temporaryFilterStates, which is copied to
 * FilterStates on apply; null means show everything. Tapping a row opens its news item, resource
 * or document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Stats time line.
    /// </summary>
    public class StatsTimeline : Forms.Menu.MenuContainerPage
    {
        /// <summary>
        /// Shared source of options, the API client, the logged-in user and cached lists (products,
        /// training record documents) that this page both reads and replaces.
        /// </summary>
        private DataManager DataManager;
        /// <summary>
        /// Null when the page is used on its own. It decides whether GetData fetches products and
        /// whether load failures show a fault message.
        /// </summary>
        Stats s_ParentPage;
        Label lbl_NoRecordsMsg;
        ListView lv_List;
        ActivityIndicator ai_Loading;
        /// <summary>
        /// The user whose record was last loaded successfully. The add button passes it to the
        /// history page and compares it with the logged-in user to choose the title.
        /// </summary>
        int i_CurrentMultiUserId;
        CustomEntry e_Search;
        Button btn_ApplyFilters, btn_AddTrainingRecord;
        /// <summary>
        /// Applied category labels, as produced by GetFilterState. Null means no filtering;
        /// otherwise only rows whose CurrentFilter is in the list are drawn.
        /// </summary>
        List<string> FilterStates;
        /// <summary>
        /// Working copy edited by the checkboxes while the filter panel is open. It uses the same
        /// null convention and reaches FilterStates only through CloseFilterScreen with SaveFilter
        /// true.
        /// </summary>
        List<string> temporaryFilterStates;
        /// <summary>
        /// Set while a tap is being handled so that ItemClicked ignores further taps. Timers or
        /// early exits clear it again.
        /// </summary>
        bool _rowAction;
        List<TrainingRecordDocument> _trainingRecordDocuments;
        /// <summary>
        /// Zero-based page index into the searched, sorted record list. With i_PageSize 30, page 2
        /// skips 60 records and takes records 61 to 90.
        /// </summary>
        private int i_CurrentPage;
        /// <summary>
        /// Receives every record row DrawTimeline adds, across all redraws. It is not cleared
        /// anywhere here, so the filter panel offers every category drawn since the page was built.
        /// </summary>
        private List<TrainingRecordListViewItem> l_GlobalItemstoDraw = new List<TrainingRecordListViewItem>();
        TapGestureRecognizer tap_MoreOptions = new TapGestureRecognizer();
        Grid g_Main;
        /// <summary>
        /// Full record list from the last successful load. DrawTimeline searches, sorts and pages
        /// through it on every draw.
        /// </summary>
        private List<MIRIVOTrainingRecord> l_MIRIVO = new List<MIRIVOTrainingRecord>();
        private int i_PageSize = 30;
        /// <summary>
        /// Blocks repeated taps on the add button until OnAppearing clears it when this page shows
        /// again.
        /// </summary>
        private bool IsNavigating;
        /// <summary>
        /// Rows currently bound to the list, year headers included. It is cleared for a fresh draw
        /// and appended to for each further page.
        /// </summary>
        private List<TrainingRecordListViewItem> l_ItemsToDraw = new List<TrainingRecordListViewItem>();
        /// <summary>
        /// Optional other user whose record is shown. LoadLoggedInUserTrainingRecord ignores values
        /// of zero or less and falls back to the logged-in user.
        /// </summary>
        int? i_DescendantMultiUserId;
        /// <summary>
        /// Last row of the current ItemsSource, recomputed on each ItemAppearing event to detect
        /// the end of the list.
        /// </summary>
        TrainingRecordListViewItem nl_Last;
        /// <summary>
        /// Becomes false as soon as a draw adds no rows, which stops ItemAppearing from requesting
        /// more pages until the next draw adds rows.
        /// </summary>
        bool b_MoreToLoad = true;

        /// <summary>
        /// One recognizer shared by the close button of every filter panel that FilterScreen
        /// builds.
        /// </summary>
        TapGestureRecognizer tap_CloseScreen = new TapGestureRecognizer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravatec.Xamarin.Shell.StatsTimeline"/> class.
        /// </summary>
        /// <param name="dataManager">Data manager.</param>
        /// <param name="ParentPage">Parent page.</param>
        /// <param name="i_DescMuId">An optional MultiUserId if this is a subordinate of another user</param>
        public StatsTimeline(DataManager dataManager, Stats ParentPage, int? i_DescMuId = null) : base(false)
        {
            DataManager = dataManager;
            s_ParentPage = ParentPage;
            base.BackgroundColor = DataManager.Options.PageBackground;
            base.Padding = 0;
            // Uses the "Timeline" entry of PageTitles when the options define one, and the literal
            // "Timeline" otherwise.
            base.Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Timeline") ? DataManager.Options.PageTitles["Timeline"] : "Timeline";
            i_DescendantMultiUserId = i_DescMuId;

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
                
           if(DataManager.Options.BackgroundImage != null)
            {
                base.BackgroundImageSource = DataManager.Options.BackgroundImage;
            }

            // Single-column main grid. The rows added below hold the nav buttons, the search bar,
            // the list area and, for admins, the add button.
            g_Main = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent
            };

            // Rows 0 to 2 size to their content. Row 0 takes the nav buttons and row 1 the search
            // box and filter button.
            for (int i = 0; i < 3; i++)
            {
                g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            }

            // Row 3 takes the remaining height. The list, the no-records label and the loading
            // spinner all overlap in this row.
            g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

            // The nav buttons need both a multi-user login and a parent page. They go into row 0
            // by default, and ScrollNavButtonIntoView, ChangeMyStatsLabel and the add button look
            // for them as the first child of Content.
            if (DataManager.MultiUser != null && s_ParentPage != null)
            {
                g_Main.Children.Add(new StatsNavButtons(DataManager, s_ParentPage, StatsPage.Timeline));
            }

            e_Search = new CustomEntry()
            {
               Text= "",
               BackgroundColor = Color.White,
               TextColor = DataManager.Options.DarkText,
               HeightRequest = 45,
               PlaceholderColor = DataManager.Options.PlaceholderTextColour,
               IsEnabled = false,
               Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
               VerticalOptions = LayoutOptions.CenterAndExpand,
               Keyboard = Keyboard.Create(KeyboardFlags.None),
               AutomationId = "sts_tml_EntrySearch"
            };

            // Each edit logs the text and rebuilds from page 0. Clearing l_ItemsToDraw first makes
            // tr_Previous null in DrawTimeline, so the first visible row gets a year header.
            e_Search.TextChanged += (sender, e) =>
            {

                DataManager.RecordActivity(37, "Courses - Search Text Changed - " + e_Search.Text);

                i_CurrentPage = 0;
                l_ItemsToDraw.Clear();
                DrawTimeline();
            };

            // The 55-unit right margin leaves room for the 45-wide filter button and its 10-unit
            // right margin, which share this grid cell.
            Frame searchFrame = new Frame()
            {
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(10, 0, 10, 0),
                Content = e_Search,
                HeightRequest = 50,
                Margin = new Thickness(0, 0, 55, 0)

            };

            Frame fr_FilterButton = new Frame()
            {
                HeightRequest = 45,
                WidthRequest = 45,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 10, 10, 10),
                AutomationId = "sts_tml_OptionsButton"
            };

            Grid g_Icon = new Grid()
            {
                Padding = 0,
                Margin = 0
            };

            g_Icon.Children.Add(new CachedImageExtended()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreOptions.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize= true,
                HeightRequest = 35,
                Margin = 10
            });
             
            g_Icon.Children.Add(
                   new BoxView() { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, HeightRequest = 30 }
               );

            fr_FilterButton.Content = g_Icon;

            // The search frame and the filter button occupy the same cell of row 1; the button
            // aligns to the end, inside the space the frame's margin leaves free.
            g_Main.Children.Add(searchFrame, 0, 1);
            g_Main.Children.Add(fr_FilterButton, 0, 1);

            fr_FilterButton.GestureRecognizers.Add(tap_MoreOptions);

            // Each tap on the filter button builds and shows a new filter panel over the page.
            tap_MoreOptions.Tapped += (sender, e) =>
            {
                FilterScreen();
            };

            // The add button appears only when TrainingRecordAdmin has a value equal to 1. It then
            // gets its own row below the list.
            if (DataManager.MultiUser != null && DataManager.MultiUser.TrainingRecordAdmin.HasValue == true && DataManager.MultiUser.TrainingRecordAdmin.Value == 1)
            {
                this.btn_AddTrainingRecord = new Button()
                {
                    Text = "Add Training Record",
                    BackgroundColor = DataManager.Options.ButtonBackground,
                    FontFamily = dataManager.Options.TextFamily,
                    TextColor = DataManager.Options.ButtonText,
                    FontSize = 15,
                    CornerRadius = 0,
                    AutomationId = "sts_tml_AddTrainingButton"
                };

                btn_AddTrainingRecord.Clicked += (object sender, EventArgs e) =>
                {
                    // IsNavigating is cleared only in OnAppearing, so at most one history page is
                    // pushed per visit to this page.
                    if (IsNavigating)
                    {
                        return;
                    }

                    IsNavigating = true;

                    btn_AddTrainingRecord.IsEnabled = false;

                    // Viewing one's own record gives the fixed title. Anyone else's record starts
                    // with an empty title, which the nav buttons may fill in below.
                    string sName = DataManager.MultiUser.MultiUserId == i_CurrentMultiUserId ? "My Training Record" : "";

                    // StatsNavButtons is handled as a ScrollView whose content is a StackLayout.
                    // The first Label in it supplies the name, so label text X gives the title
                    // "X's  Training Record", with the two spaces of the literal. With no label
                    // the title stays empty.
                    if (sName.Length == 0 && ((Grid)Content).Children[0] is StatsNavButtons)
                    {
                        Label lbl_ParentName = (Label)((StackLayout)((ScrollView)((Grid)Content).Children[0]).Content).Children.FirstOrDefault(f => f is Label);

                        if (lbl_ParentName != null)
                        {
                            sName = lbl_ParentName.Text + "'s  Training Record";
                        }
                    }

                    DataManager.RecordActivity(34, "Stats - Training Record - Add Training Record Button");

                    // Opens the history page for the record being viewed, not necessarily the
                    // logged-in user's record.
                    Navigation.PushAsync(new TrainingRecordHistory(DataManager, i_CurrentMultiUserId, sName));
                    System.Threading.Tasks.Task.Delay(500);
                    btn_AddTrainingRecord.IsEnabled = true;
                };

                // A fixed 50-unit row added after the four existing rows, so it becomes row 4 and
                // sits below the list.
                g_Main.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Absolute) });

                g_Main.Children.Add(
                        new Frame()
                        {
                            HasShadow = false,
                            BackgroundColor = DataManager.Options.Transparent,
                            Padding = 3,
                            Content = btn_AddTrainingRecord
                        },
                        0, 4);
            }

            // Every row has a fixed height of 60 and is drawn by the ListViewRowWithIconMoreText
            // template.
            lv_List = new ListView()
            {
                RowHeight = 60,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "sts_tml_Listview"
            };

            AutomationProperties.SetIsInAccessibleTree(lv_List, false);

            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewRowWithIconMoreText));
            lv_List.ItemTapped += ItemClicked;

            // Incremental loading: when the last bound row scrolls into view and b_MoreToLoad is
            // true, the page index advances and DrawTimeline appends the next 30 records' rows to
            // the existing ones.
            lv_List.ItemAppearing += (sender, e2) =>
            {
                var item = e2.Item as TrainingRecordListViewItem;

                nl_Last = lv_List.ItemsSource.Cast<TrainingRecordListViewItem>().Last();

                if (item == nl_Last && b_MoreToLoad)
                {
                    i_CurrentPage++;
                    DrawTimeline();
                }
            };

            g_Main.Children.Add(lv_List, 0, 3);
            
            // Shares row 3 with the list. Its text colour switches to AltPrimary when a page
            // background image is set.
            lbl_NoRecordsMsg = new Label()
            {
                Text = "No Records",
                IsVisible = false,
                FontSize = 16,
                TextColor = DataManager.Options.PageBackgroundImageSource != null ? DataManager.Options.AltPrimary : DataManager.Options.DarkText,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            g_Main.Children.Add(lbl_NoRecordsMsg, 0, 3);

            // Visible and running from construction. Only a finished draw or an empty result hides
            // it.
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

            g_Main.Children.Add(ai_Loading, 0, 3);

            // With a background image, g_Main is layered over the image inside another grid.
            // Content's first child is then the image, so the checks for StatsNavButtons as
            // Content's first child find nothing.
            if (dataManager.Options.PageBackgroundImageSource != null)
            {
                Grid g_Background = new Grid();

                Image img_PageBackground = new Image()
                {
                    Source = dataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                };

                g_Background.Children.Add(img_PageBackground);
                g_Background.Children.Add(g_Main);

                Content = g_Background;
            }
            else
            {
                this.Content = g_Main;
            }
            
            // Starts loading as soon as the layout exists. The search box stays disabled until the
            // first draw completes.
            GetData();
        }
        
        /// <summary>
        /// Loads the record, first filling the shared product list when it is empty, because
        /// DrawTimeline needs that list to pick icons and hide e-Learning rows.
        /// </summary>
        async void GetData()
        {

            // When the product list is empty, only a page without a parent fetches it. With a
            // parent page set, this branch starts no load.
            if (DataManager.l_ProductsUsed.Count == 0)
            {
                if (s_ParentPage == null)
                {
                    try
                    {
                        // A false success flag leaves the page without a load. An exception shows
                        // the API fault message for this endpoint.
                        var (success, result) = await DataManager.api.CallApiAsync<List<ProductsUsed>>($"/v1/courses/AllProducts");
                        if (success)
                        {
                            GetProductsUsedCompleted(result);
                        }
                    }
                    catch
                    {
                        DataManager.APIFaultMessage("Courses/AllProducts");
                    }
                }
            }
            else
            {
                // Products are already cached, so the record can load straight away.
                LoadLoggedInUserTrainingRecord(i_DescendantMultiUserId);
            }           
        }

        /// <summary>
        /// Chooses whose record to load and starts the load. Example: with a multi-user login, an
        /// argument of 0 or null loads the logged-in MultiUserId, an argument of 57 loads 57, and
        /// with no multi-user login the id is 0.
        /// </summary>
        internal void LoadLoggedInUserTrainingRecord(int? i_DescendantMultiUserId=null)
        {            
            var muid = DataManager.MultiUser == null ? 0 
            : i_DescendantMultiUserId.HasValue && i_DescendantMultiUserId.Value > 0 ? i_DescendantMultiUserId.Value 
            : DataManager.MultiUser.MultiUserId;

            // The display name comes from SingleUser when present, otherwise from MultiUser.
            var n = DataManager.SingleUser == null ? DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname 
            : DataManager.SingleUser.Firstname + " " + DataManager.SingleUser.Surname;
            
            var p = DataManager.MultiUser == null || string.IsNullOrWhiteSpace(DataManager.MultiUser.Position) ? "" : DataManager.MultiUser.Position;
            // Old rows are dropped before the request, so the next draw starts with no previous
            // row and no stale entries.
            l_ItemsToDraw.Clear();
            LoadTrainingRecord(muid, n, p);
        }

        /// <summary>
        /// Stores the fetched products on the shared DataManager and then loads the record on the
        /// main thread.
        /// </summary>
        void GetProductsUsedCompleted(List<Forms.ProductsUsed> result)
        {
            try
            {
                DataManager.l_ProductsUsed = result;
                // Only active products are kept. DrawTimeline hides any e-Learning record whose
                // ProductId has no active product.
                DataManager.l_ProductsUsed = DataManager.l_ProductsUsed.Where(w => w.Active).ToList();
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoadLoggedInUserTrainingRecord(i_DescendantMultiUserId);                   
                });
            }
            catch (Exception ex)
            {   
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Clears the add-button guard on every appearance. It reloads from page 0 only when the
        /// shared document list is empty.
        /// </summary>
        protected override void OnAppearing()
        {
            IsNavigating = false;

            if (DataManager.TrainingRecordDocuments.Count == 0)
            {
                i_CurrentPage = 0;
                GetData();
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Passes the request on to the nav buttons when they are Content's first child; otherwise
        /// it does nothing.
        /// </summary>
        internal void ScrollNavButtonIntoView(double deviceWidth)
        {
            if (((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
            }
        }

        /// <summary>
        /// Renames the "my stats" entry of the nav buttons when they are Content's first child. The
        /// default text is "MY STATS".
        /// </summary>
        internal void ChangeMyStatsLabel(string Name="MY STATS")
        {
            if (((Grid)Content).Children[0] is StatsNavButtons)
            {
                ((StatsNavButtons)((Grid)Content).Children[0]).ChangeMyStatsLabel(Name);
            }
        }
        
        /// <summary>
        /// Fetches the records and attached documents for one user. On success it stores both and
        /// triggers a draw, and on failure it alerts or shows a fault message.
        /// </summary>
        internal async void LoadTrainingRecord(int MultiUserId, string Name, string Position)
        {
            try
            {
                // One call returns both the record list and the list of training record documents
                // for the given user.
                var (success, results) = await DataManager.api.CallApiAsync<TrainingRecordResults>($"/v1/stats/LoadTrainingRecord?MultiUserId={MultiUserId}");
                if (success && results != null)
                {
                    // Replaces the shared document list. DrawTimeline uses it for the document
                    // icon, ItemClicked to open documents, and OnAppearing to decide whether to
                    // reload.
                    DataManager.TrainingRecordDocuments = results.l_TrainingRecordDocuments;
                    // Stores the records and posts the draw to the main thread, or posts the
                    // no-records state when the list is empty.
                    GetMultiUserTrainingRecordsCompleted(results.l_MIRIVOTrainingRecords); 
                    i_CurrentMultiUserId = MultiUserId;
                    // The list is detached and the spinner shown. The posted draw, or the
                    // no-records handler, later hides the spinner again.
                    lv_List.ItemsSource = null;
                    ai_Loading.IsVisible = true;
                    ai_Loading.IsRunning = true;
                    lbl_NoRecordsMsg.IsVisible = false;
                }
                else
                {
                    // Covers both a failed call and a null result. Existing rows stay as they
                    // were.
                    DisplayAlert("Oops", "Something went wrong", "OK");
                }
            }
            catch (Core.Exceptions.InvalidArgumentException e)
            {
                e.ToString();

                // The fault message appears only when the timeline is the parent's current tab.
                // Without a parent page, the message is always shown.
                if (s_ParentPage == null || s_ParentPage.CurrentPage.GetType() == typeof(StatsTimeline))
                {
                    DataManager.APIFaultMessage("Stats/LoadTrainingRecord");
                }
                return;
            }
            catch (Core.Exceptions.InvalidTypeException e)
            {
                e.ToString();

                if (s_ParentPage == null || s_ParentPage.CurrentPage.GetType() == typeof(StatsTimeline))
                {
                    DataManager.APIFaultMessage("Stats/LoadTrainingRecord");
                }
                return;
            }
            catch(Exception e)
            {
                e.ToString();

                if (s_ParentPage == null || s_ParentPage.CurrentPage.GetType() == typeof(StatsTimeline))
                {
                    DataManager.APIFaultMessage("Stats/LoadTrainingRecord");
                }
            }
        }
        
        
        /// <summary>
        /// Replaces l_MIRIVO and schedules the matching UI update on the main thread. i_CurrentPage
        /// is not reset here; OnAppearing sets it to 0 before calling GetData.
        /// </summary>
        void GetMultiUserTrainingRecordsCompleted(List<Forms.MIRIVOTrainingRecord> result)
        {
            try
            {
                l_MIRIVO = result;

                if (l_MIRIVO != null && l_MIRIVO.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        l_ItemsToDraw.Clear();
                        DrawTimeline();
                    });
                }
                else
                {
                    // A null or empty list shows the no-records label and stops the spinner
                    // without drawing.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        lbl_NoRecordsMsg.IsVisible = true;
                        ai_Loading.IsRunning = false;
                        ai_Loading.IsVisible = false;
                    });
                }
            }
            catch (Exception ex)
            {                
                DataManager.GenericFaultHandling(ex);
            }
        }

        /// <summary>
        /// Builds one page of rows from l_MIRIVO. It applies the search text, sorts newest first,
        /// takes the page, then applies the category filter, inserts year headers, chooses icons,
        /// hides some records, and binds the grown list on the main thread.
        /// </summary>
        void DrawTimeline()
        {
            // Continues from the last row already drawn, so a page that starts in the same year as
            // the previous page ended gets no second header. After a clear this is null and the
            // first row gets a header.
            MIRIVOTrainingRecord tr_Previous = l_ItemsToDraw.LastOrDefault();

            // A null entry text counts as empty, and an empty search term matches every
            // description.
            string s_Search = "";

            if (e_Search.Text != null)
            {
                s_Search = e_Search.Text;
            }

            List<TrainingRecordListViewItem> l_ItemsToDrawBatch = new List<TrainingRecordListViewItem>();
            
            // The search is case-insensitive on Description or Supplier. Records with a null
            // Description or a blank StartDate are left out. Sorting uses the parsed StartDate
            // descending, and Skip/Take then pick 30 records: page 0 gives records 1 to 30, page 1
            // gives records 31 to 60.
            var take = l_MIRIVO
                .Where(w => w.Description != null
                && (w.Description.ToLower().Contains(s_Search.ToLower()) || w.Supplier.ToLower().Contains(s_Search.ToLower()))
                && !string.IsNullOrWhiteSpace(w.StartDate))
                .OrderByDescending(o => o.StartDate.GetMirivoDateTime().Value).ToList()
                .Skip(i_CurrentPage * i_PageSize)
                .Take(i_PageSize)
                ;

            foreach (var tr in take)
            {
                if (tr != null)
                {
                    // Builds the row from the record. Text fields go through ConvertUnicode, and
                    // CurrentFilter is worked out from the record's original Supplier.
                    var tritem = new TrainingRecordListViewItem()
                    {
                        BackgroundColour = Color.White,
                        Description = tr.Description.ConvertUnicode(),
                        EndDate = tr.EndDate,
                        MultiUserId = tr.MultiUserId,
                        Outcome = tr.Outcome.ConvertUnicode(),
                        ProductId = tr.ProductId,
                        StartDate = tr.StartDate,
                        Supplier = tr.Supplier.ConvertUnicode(),
                        DividerColour = Color.LightGray,
                        dm = this.DataManager,
                        CurrentFilter = GetFilterState(DataManager, tr.Supplier)
                    };

                    // Applied after paging, so a page can add fewer than 30 rows, or none, when
                    // its records fall outside FilterStates.
                    if (FilterStates == null || FilterStates.Contains(tritem.CurrentFilter))
                    {

                        // A header row comes first whenever the year changes. Example: after a
                        // 2021 row, a 2020 record adds a 2020 header, while another 2021 record
                        // does not.
                        if (tr_Previous == null || tr.StartDate.GetMirivoDateTime().Value.Year != tr_Previous.StartDate.GetMirivoDateTime().Value.Year)
                        {
                            // A header row carries only the start date, set to show the date
                            // instead of the default layout, on the page background colour.
                            var y = new TrainingRecordListViewItem()
                            {
                                StartDate = tr.StartDate,
                                ShowDate = true,
                                ShowDefault = false,
                                BackgroundColour = this.DataManager.Options.PageBackground,
                                dm = this.DataManager
                            };

                            l_ItemsToDrawBatch.Add(y);
                        }

                        // Updated for every row that passes the filter, including rows that the
                        // switch below then hides, so the next year comparison uses this record.
                        tr_Previous = tr;

                        // && binds tighter than ||, so the icon appears when a matching document
                        // exists, or whenever the supplier is the Resource or News supplier,
                        // whatever the document list holds.
                        if (DataManager.TrainingRecordDocuments != null && DataManager.TrainingRecordDocuments.Any(t => t.TrainingRecordId == tr.ProductId) || (tr.Supplier == "*BRAVATEC e-Learning Resource" || tr.Supplier == "*BRAVATEC e-Learning News"))
                        {
                            // The document marker is a 38 by 38 cell holding a grey
                            // training-record icon, placed as the row's right icon.
                            Grid g_doc = new Grid()
                            {
                                Margin = new Thickness(0, 0, 5, 0),
                                RowDefinitions =
                                {
                                    new RowDefinition() { Height = new GridLength(38, GridUnitType.Absolute)}
                                },
                                ColumnDefinitions =
                                {
                                    new ColumnDefinition() { Width = new GridLength(38, GridUnitType.Absolute)}
                                },
                                VerticalOptions = LayoutOptions.Center
                            };

                            g_doc.Children.Add(
                                new CachedImageExtended()
                                {
                                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.menu_trainingrecord_grey.png"),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    DownsampleToViewSize= true
                                },
                                0, 0);

                            tritem.RightIcon = g_doc;

                        }

                        // When b_IsActive ends up true, the row is left out of both the batch and
                        // l_GlobalItemstoDraw.
                        bool b_IsActive;
                        b_IsActive = false;

                        // Bundled icons keep 12 units of padding. Rows that get a remote product
                        // image set it to 0 below.
                        tritem.IconPadding = 12;

                        switch (tr.Supplier)
                        {
                            case "*BRAVATEC e-Learning":
                            case "*BRAVATEC e-Learning Custom":

                                // "Part Complete" is shown as "Incomplete", with the end date set
                                // to today in yyyyMMdd form, for example 20240305.
                                if (tr.Outcome == "Part Complete")
                                {
                                    tritem.Outcome = "Incomplete";
                                    tritem.EndDate = DateTime.Now.ToString("yyyyMMdd");
                                }

                                if (tr.Supplier == "*BRAVATEC e-Learning")
                                {
                                    // Standard e-Learning rows take their icon from the matching
                                    // active product. A record with no matching active product is
                                    // hidden.
                                    var product = DataManager.l_ProductsUsed.FirstOrDefault(f => f.ProductId == tr.ProductId);

                                    if (product != null)
                                    {
                                        tritem.IconUrl = ImageSource.FromUri(new Uri(Forms.HelperMethods.GetUrl(product.IconUrl)));
                                        tritem.IconPadding = 0;
                                    }
                                    else
                                    {
                                        b_IsActive = true;
                                    }
                                }
                                else if (tr.Supplier == "*BRAVATEC e-Learning Custom")
                                {
                                    // Custom course rows match on CustomCourseId instead. With no
                                    // match, or if building the Uri throws, the row stays visible
                                    // with no icon set here.
                                    var product = DataManager.l_ProductsUsed.FirstOrDefault(f => f.CustomCourseId == tr.ProductId);

                                    if (product != null)
                                    {
                                        try
                                        {
                                            tritem.IconUrl = ImageSource.FromUri(new Uri(Forms.HelperMethods.GetUrl(product.ImageUrl)));
                                            tritem.IconPadding = 0;
                                        }
                                        catch { }
                                    }
                                }
                                break;
                            case "*BRAVATEC e-Learning Complaint":
                                // Complaint rows are shown, with their icon, only when
                                // ComplaintsAdmin has a value equal to 1; otherwise they are
                                // hidden.
                                if (!DataManager.MultiUser.ComplaintsAdmin.HasValue || DataManager.MultiUser.ComplaintsAdmin.Value != 1)
                                {
                                    b_IsActive = true;
                                }
                                else
                                {
                                    tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_complaint.png");
                                }

                                break;
                            case "*BRAVATEC e-Learning Incident":
                                // Incident rows follow the same rule using IncidentAdmin.
                                if (!DataManager.MultiUser.IncidentAdmin.HasValue || DataManager.MultiUser.IncidentAdmin.Value != 1)
                                {
                                    b_IsActive = true;
                                }
                                else
                                {
                                    tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_incident.png");
                                }

                                break;
                            case "*BRAVATEC e-Learning Enforcement Liaison":
                                // Enforcement liaison rows follow the same rule using
                                // EnforcementLiaisonAdmin.
                                if (!DataManager.MultiUser.EnforcementLiaisonAdmin.HasValue || DataManager.MultiUser.EnforcementLiaisonAdmin.Value != 1)
                                {
                                    b_IsActive = true;
                                }
                                else
                                {
                                    tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_enforcement_liaison.png");
                                }

                                break;
                            case "*BRAVATEC e-Learning Enquiry":
                                // Enquiry rows follow the same rule using EnquiriesAdmin.
                                if (!DataManager.MultiUser.EnquiriesAdmin.HasValue || DataManager.MultiUser.EnquiriesAdmin.Value != 1)
                                {
                                    b_IsActive = true;
                                }
                                else
                                {
                                    tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_enquiry.png");
                                }

                                break;
                            case "*BRAVATEC e-Learning News":
                                // News rows are hidden when MultiId equals this value and get the
                                // news icon otherwise.
                                if (DataManager.MultiUser.MultiId == 2805)
                                {
                                    b_IsActive = true;
                                }
                                else
                                {
                                    tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_news.png");
                                }
                                break;
                            case "*BRAVATEC Appraisal":
                                // The row's Supplier is rewritten, but CurrentFilter was already
                                // computed from the original supplier, so the row still filters as
                                // "Appraisal". The description depends on MultiId.
                                tritem.Supplier = "*BRAVATEC e-Learning Appraisal*";

                                if (DataManager.MultiUser.MultiId == 29517)
                                {
                                    tritem.Description = "Review";
                                }
                                else if (DataManager.MultiUser.MultiId == 18870)
                                {
                                    tritem.Description = "PDR";
                                }
                                else
                                {
                                    tritem.Description = "Appraisal";
                                }

                                tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_appraisal.png");
                                break;
                            case "*BRAVATEC e-Learning Resource":
                                tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_resource.png");
                                break;
                            case "*BRAVATEC Role":
                                tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_role.png");
                                break;
                            case "*BRAVATEC Event":
                                tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_event.png");
                                break;
                            // Any supplier not listed, such as ordinary training records, is shown
                            // with the news icon.
                            default:
                                tritem.IconUrl = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_news.png");
                                break;
                        }

                        // A visible row is added both to the panel's category source and to this
                        // page's batch.
                        if (!b_IsActive)
                        {
                            l_GlobalItemstoDraw.Add(tritem);
                            l_ItemsToDrawBatch.Add(tritem);
                        }
                    }

                }
            }

            // An empty batch, for example when every record on the page was filtered out or
            // hidden, stops further paging even if later pages hold matching records.
            b_MoreToLoad = l_ItemsToDrawBatch.Count > 0;

            l_ItemsToDraw.AddRange(l_ItemsToDrawBatch);

            // Resetting ItemsSource to null before assigning the same list is needed. A List<T>
            // gives no change notices, and assigning the same instance again would not rebind the
            // list.
            Device.BeginInvokeOnMainThread(() =>
            {
                lv_List.ItemsSource = null;
                // The search box stays disabled until the first draw completes. This stops a
                // TextChanged redraw from running before l_MIRIVO is loaded.
                e_Search.IsEnabled = true;
                lv_List.ItemsSource = l_ItemsToDraw;
                // The no-records label shows whenever the accumulated rows are empty, including
                // when a filter or search excludes everything.
                lbl_NoRecordsMsg.IsVisible = l_ItemsToDraw.Count == 0;
                ai_Loading.IsRunning = false;
                ai_Loading.IsVisible = false;
            });           
        }

        /// <summary>
        /// Maps a supplier string to the category label used by the filter panel and FilterStates.
        /// Example: the Custom supplier maps to "Custom Courses". The dm argument is used only for
        /// the Resource label.
        /// </summary>
        string GetFilterState(DataManager dm, string Supplier)
        {
            switch(Supplier)
            {
                case "*BRAVATEC e-Learning":
                    return "eLearning";
                case "*BRAVATEC e-Learning Custom":
                    return "Custom Courses";
                case "*BRAVATEC e-Learning Complaint":
                    return "Complaints";
                case "*BRAVATEC e-Learning Incident":
                    return "Incident";
                case "*BRAVATEC e-Learning Enforcement Liaison":
                    return "Enforcement Liaison";
                case "*BRAVATEC e-Learning Enquiry":
                    return "Enquiry";
                case "*BRAVATEC e-Learning News":
                    return "News Items";
                case "*BRAVATEC Appraisal":
                    return "Appraisal";
                case "*BRAVATEC e-Learning Resource":
                    // Follows any renamed bookshelf page. Example: a "Bookshelf" title of
                    // "Library" gives "Library items".
                    return dm.Options.PageTitles != null && dm.Options.PageTitles.Keys.Contains("Bookshelf") 
                        ? $"{dm.Options.PageTitles["Bookshelf"]} items" : "Bookshelf items";
                case "*BRAVATEC Role":
                    return "Roles";
                case "*BRAVATEC Event":
                    return "Events";
                // Every supplier not listed shares the "Training Records" category.
                default:
                    return "Training Records";
            }
        }

        /// <summary>
        /// Builds a new panel over the whole page with an All checkbox and one checkbox per
        /// category seen so far. Changes are held in temporaryFilterStates until Apply.
        /// </summary>
        void FilterScreen()
        {
            // Starts editing from a copy of the applied filter. When FilterStates is null,
            // temporaryFilterStates is left as it is.
            if (FilterStates != null)
            {
                temporaryFilterStates = FilterStates.ToList();
            }

            Frame fr_FilterScreen = new Frame() { Padding = new Thickness(5, 0, 5, 0), Margin = 5, BackgroundColor = Color.White, BorderColor = Color.Gray };

            // Three rows: a 60-unit title bar, a scrolling area for the options, and a 70-unit row
            // for the Apply button.
            Grid g_FilterFrame = new Grid()
            {
                Margin = 10,
                RowDefinitions =
                {
                    new RowDefinition(){ Height  = new GridLength(60, GridUnitType.Absolute)},
                    new RowDefinition(){ Height  = new GridLength(1, GridUnitType.Star)},
                    new RowDefinition(){ Height  = new GridLength(70, GridUnitType.Absolute)},
                }
            };

            fr_FilterScreen.Content = g_FilterFrame;
            
            g_FilterFrame.Children.Add(new FontLabel()
            {
                Text = "Filters",
                TextColor = DataManager.Options.DarkText,
                FontSize = 20,
                FontFamily = DataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
            });

            // The close button sits at the end of the title row and shares the first grid cell
            // with the "Filters" label.
            Frame fr_FilterCloseButton = new Frame()
            {
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = Color.LightGray,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 10, 10, 10),
                AutomationId = "sts_tml_FilterClose"
            };

            Grid g_IconClose = new Grid()
            {
                Padding = 0,
                Margin = 0
            };

            g_IconClose.Children.Add(new CachedImageExtended()
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize= true,
                HeightRequest = 30,
                Margin = 10
            });

            g_IconClose.Children.Add(new BoxView() { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill });

            fr_FilterCloseButton.Content = g_IconClose;

            g_FilterFrame.Children.Add(fr_FilterCloseButton);

            fr_FilterCloseButton.GestureRecognizers.Add(tap_CloseScreen);

            // Closing without saving keeps the applied FilterStates but still redraws from page 0.
            tap_CloseScreen.Tapped += (sender, e) =>
            {
                CloseFilterScreen(fr_FilterScreen, false);
            };

            StackLayout stl_FilterOptions = new StackLayout();

            // One entry per distinct CurrentFilter, in the order each category first appears in
            // l_GlobalItemstoDraw.
            List<TrainingRecordListViewItem> CurrentFiltersAvailable = l_GlobalItemstoDraw.GroupBy(s => s.CurrentFilter).Select(s => s.First()).ToList();

            // The ClassId "All" lets sw_State_Checked tell the All row apart from the category
            // rows.
            Grid g_All = new Grid()
            {
                ClassId = "All",
                RowDefinitions =
                {
                    new RowDefinition(){ Height  = new GridLength(50, GridUnitType.Absolute)}
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(){ Width  = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition(){ Width  = new GridLength(75, GridUnitType.Absolute)},
                }
            };

            g_All.Children.Add(new FontLabel()
            {
                Text = "All",
                TextColor = DataManager.Options.DarkText,
                FontSize = 14,
                FontFamily = DataManager.Options.TextFamilyLight,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10, 0, 0, 0)
            });

            // All starts checked only when no filter is applied.
            Checkbox sw_All = new Checkbox()
            {
                ClassId = "All",
                IsChecked = FilterStates == null,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(0, 0, 0, 0),
                AutomationId = "sts_tml_AllCheckBox"
            };

            g_All.Children.Add(sw_All, 1, 0);

            stl_FilterOptions.Children.Add(g_All);

            // All and every category checkbox share one handler, which tells them apart by
            // ClassId.
            sw_All.OnCheckChanged += sw_State_Checked;

            // Categories with blank labels get no checkbox.
            foreach (TrainingRecordListViewItem tr in CurrentFiltersAvailable.Where(w => !string.IsNullOrWhiteSpace(w.CurrentFilter)))
            {
                // The category label doubles as the ClassId of both the grid and the checkbox, and
                // it is the value stored in the filter lists.
                Grid g_New = new Grid()
                {
                    ClassId = tr.CurrentFilter,
                    RowDefinitions =
                    {
                        new RowDefinition(){ Height  = new GridLength(50, GridUnitType.Absolute)}
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(){ Width  = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition(){ Width  = new GridLength(75, GridUnitType.Absolute)},
                    }
                };

                g_New.Children.Add(new FontLabel()
                {
                    Text = tr.CurrentFilter,
                    TextColor = DataManager.Options.DarkText,
                    FontSize = 14,
                    FontFamily = DataManager.Options.TextFamilyLight,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(10, 0, 0, 0)
                });

                // Checked when nothing is filtered or when this category is in the applied filter.
                Checkbox sw_State = new Checkbox()
                {
                    ClassId = tr.CurrentFilter,
                    IsChecked = FilterStates == null || (FilterStates != null && FilterStates.Contains(tr.CurrentFilter)),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Margin = new Thickness(0, 0, 0, 0),
                    AutomationId = "sts_tml_" + tr.CurrentFilter + "CheckBox"
                };

                g_New.Children.Add(sw_State, 1, 0);

                sw_State.OnCheckChanged += sw_State_Checked;

                stl_FilterOptions.Children.Add(g_New);
            }

            ScrollView sv_Filters = new ScrollView();
            sv_Filters.Content = stl_FilterOptions;

            g_FilterFrame.Children.Add(sv_Filters, 0, 1);

            // The field is replaced by a new button each time the panel opens.
            btn_ApplyFilters = new BackgroundButton()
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
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "sts_tml_ApplyFiltersBtn"
            };


            g_FilterFrame.Children.Add(btn_ApplyFilters, 0, 2);

            // Apply copies the working selection into FilterStates before closing.
            btn_ApplyFilters.Clicked += (sender, e) =>
            {
                CloseFilterScreen(fr_FilterScreen, true);
            };

            // Spans every row from 0 to the current row count. Example: with the add button there
            // are 5 rows, so the panel covers rows 0 to 4 and hides the list underneath.
            if (!g_Main.Children.Contains(fr_FilterScreen))
            {
                g_Main.Children.Add(fr_FilterScreen, 0, 1, 0, g_Main.RowDefinitions.Count);
            }
        }

        /// <summary>
        /// Hides the panel and redraws from page 0. With SaveFilter true it first copies
        /// temporaryFilterStates into FilterStates, so later checkbox edits do not change the
        /// applied list.
        /// </summary>
        void CloseFilterScreen(Frame fr_FilterScreen, bool SaveFilter)
        {
            if (SaveFilter)
            {                
                if (temporaryFilterStates != null)
                {
                    FilterStates = temporaryFilterStates.ToList();
                }
                else
                {
                    FilterStates = null;
                }
            }

            // Fades out over 250 ms. The timer below then hides the panel and restores its
            // opacity.
            fr_FilterScreen.FadeTo(0, 250);

            // Returning false makes the timer run only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                fr_FilterScreen.IsVisible = false;
                fr_FilterScreen.Opacity = 1;
                return false;
            });

            // Always resets paging and redraws, whether the panel was applied or cancelled.
            i_CurrentPage = 0;
            l_ItemsToDraw.Clear();
            DrawTimeline();
        }

        /// <summary>
        /// Keeps temporaryFilterStates in step with the checkboxes. Null means all categories; a
        /// list means only the listed ones. It finds sibling checkboxes through the checkbox's
        /// parent grid and that grid's parent StackLayout.
        /// </summary>
        void sw_State_Checked(object sender, EventArgs e)
        {
            Checkbox sw_Sender = (Checkbox)sender;
            Grid g_Parent = (Grid)sw_Sender.Parent;
            StackLayout s_Parent = (StackLayout)g_Parent.Parent;

            // Checking All ticks every category box and clears the selection back to null.
            // Unchecking All directly changes nothing.
            if (sw_Sender.ClassId == "All")
            {
                if (sw_Sender.IsChecked == true)
                {
                    foreach (Grid w in s_Parent.Children.Where(w => w is Grid && w.ClassId != g_Parent.ClassId))
                    {
                        Checkbox state = (Checkbox)w.Children.FirstOrDefault(f => f is Checkbox);

                        if (state != null)
                        {
                            state.IsChecked = true;
                        }
                    }
                    // Set after the loop, so any entries the category boxes' own handlers may have
                    // added while being ticked are discarded.
                    temporaryFilterStates = null;
                }
            }
            else
            {
                // Unchecking a category also unticks All.
                if (sw_Sender.IsChecked == false)
                {
                    foreach (Grid w in s_Parent.Children.Where(w => w is Grid && w.ClassId == "All"))
                    {
                        Checkbox state = (Checkbox)w.Children.FirstOrDefault(f => f is Checkbox);

                        if (state != null)
                        {
                            state.IsChecked = false;
                        }
                    }

                    // Going from "all" to an explicit list collects the other ticked categories.
                    // Example: with A, B and C ticked, unticking B gives [A, C].
                    if (temporaryFilterStates == null)
                    {
                        foreach (Grid w in s_Parent.Children.Where(w => w is Grid && w.ClassId != "All" && w.ClassId != sw_Sender.ClassId))
                        {
                            Checkbox state = (Checkbox)w.Children.FirstOrDefault(f => f is Checkbox);

                            if (state != null)
                            {
                                if (state.IsChecked)
                                {
                                    if (temporaryFilterStates == null)
                                    {
                                        temporaryFilterStates = new List<string>() { state.ClassId };
                                    }
                                    else
                                    {
                                        temporaryFilterStates.Add(state.ClassId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {                       
                        // Removing the last listed category gives an empty list, which becomes
                        // null and so means all categories again.
                        temporaryFilterStates.Remove(sw_Sender.ClassId);

                        if (temporaryFilterStates.Count == 0)
                        {
                            temporaryFilterStates = null;
                        }
                    }
                }
                else
                {
                    // Ticking a category adds its label. Starting from null, the list holds only
                    // that category.
                    if (temporaryFilterStates == null)
                    {
                        temporaryFilterStates = new List<string>() { sw_Sender.ClassId };
                    }
                    else
                    {
                        temporaryFilterStates.Add(sw_Sender.ClassId);
                    }
                }
            }
        }

        /// <summary>
        /// Opens whatever the tapped row points to. The news, resource and document checks are
        /// independent, so one row can trigger more than one of them.
        /// </summary>
        async void ItemClicked(object sender, ItemTappedEventArgs e)
        {
            // List items are TrainingRecordListViewItem, which is used as an MIRIVOTrainingRecord
            // elsewhere in this class.
            var tr = e.Item as MIRIVOTrainingRecord;
            ((ListView)sender).SelectedItem = null;

            // While a previous tap is still being handled, further taps are ignored.
            if (_rowAction)
            {
                return;
            }

            _rowAction = true;
            // Fallback release after 8 seconds in case no other path clears the guard.
            Device.StartTimer(TimeSpan.FromSeconds(8), () =>
            {
                _rowAction = false;
                return false;
            });

            if (tr.Supplier == "*BRAVATEC e-Learning News")
            {
                try
                {
                    // The call is awaited so the tap handler does not block the screen.
                    var (success, news) = await DataManager.api.CallApiAsync<NewsWithReadFlag>($"/v1/news/Id?Id={tr.ProductId}&MultiUserId={DataManager.MultiUser.MultiUserId}");
                    
                    if (success)
                    {
                        // A successful call with no item means the news is not available to this
                        // user. The guard is released and an alert is shown.
                        if(news == null)
                        {
                            _rowAction = false;
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert(tr.Description, "News item has been made inactive or is not currently assigned to your account", "OK");
                            });
                            return;
                        }

                        // Video and image news store a file name. A second call looks up its media
                        // URL, keyed by news id and content.
                        if ((new string[] { "Video", "Image" }).Contains(news.NewsType))
                        {
                            try
                            {
                                var (azSuccess, results) = await DataManager.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=newsmedia&Filename=" + news.NewsId.ToString() + "_" + news.NewsContent);

                                // Only a non-empty first value replaces NewsContent; otherwise the
                                // original content is passed on.
                                if (results != null && results.Count > 0 && !string.IsNullOrWhiteSpace(results.Values.First()))
                                {
                                    news.NewsContent = results.Values.First();
                                }

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    HelperMethods.OpenNewsItem(DataManager, news);
                                    // Taps are accepted again 3 seconds after the news item opens.
                                    Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                                    {
                                        _rowAction = false;
                                        return false;
                                    });
                                });
                            }
                            catch
                            {
                                // On a lookup failure only the fault message appears; the 8-second
                                // timer releases the guard.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    DataManager.APIFaultMessage("News/AzureUrl");
                                });
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                HelperMethods.OpenNewsItem(DataManager, news);
                                Device.StartTimer(TimeSpan.FromSeconds(3), () =>
                                {
                                    _rowAction = false;
                                    return false;
                                });
                            });
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Any failure of the news call or its handling releases the guard straight
                    // away.
                    DataManager.GenericFaultHandling(ex);
                    _rowAction = false;                    
                }
            }

            if (tr.Supplier == "*BRAVATEC e-Learning Resource")
            {
                // Gets the resource manager for this product and prepares the resource to open.
                ResourceManager rm = ResourceManager.GetManager(tr.ProductId);

                // Removing before adding keeps exactly one OnResourceLoad subscription, however
                // often the same resource is tapped.
                rm.ResourceOpened -= OnResourceLoad;
                rm.ResourceOpened += OnResourceLoad;

                rm.PrepareOpen();
            }

            if (DataManager.TrainingRecordDocuments != null && 
                DataManager.TrainingRecordDocuments.Any(t => t.TrainingRecordId == tr.ProductId))
            {               
                // The first document entry whose TrainingRecordId matches the ProductId supplies
                // the container type for the lookup.
                var document = DataManager.TrainingRecordDocuments.FirstOrDefault(t => t.TrainingRecordId == tr.ProductId);

                try
                {
                    var (success, documents) = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/misc/Documents?MultiUserId={DataManager.MultiUser.MultiUserId}&Container={document.DocumentType}&ItemId={document.TrainingRecordId}");
                    
                    if (success)
                    {
                        // With no documents returned, the guard is released and nothing opens.
                        if(documents == null || documents.Count() == 0)
                        {
                            _rowAction = false;
                            return;
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Only the first returned document is opened.
                            await Navigation.PushAsync(new ViewDocument(DataManager, documents[0]));
                        });

                    }
                }
                catch
                {
                    // The guard stays set until the 8-second timer runs.
                    DataManager.APIFaultMessage("Misc/Documents");
                }

               
            }
        }

        private void OnResourceLoad(object sender, EventArgs args)
        {
        }

    }
}
