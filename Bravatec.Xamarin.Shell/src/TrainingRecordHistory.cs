/*
 * Shows one user's training records as a list and lets the user add a record, open one for editing
 * or archive one through a row's context action. The constructor builds a header, the list and an
 * add button, then loads the records from the API and passes them to DrawListView. DrawListView
 * turns each active record into a TrainingRecordView, which keeps references back to this page and
 * to the full record list. ListViewTrainingRecord is the cell template that binds to those view
 * properties. Archiving sends a DELETE with Active set to 0, marks the matching record inactive in
 * the shared list and asks the page to redraw, which filters that record out.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using System.Linq;
using TrainingRecord = Bravatec.Core.Models.Sql.Tables.TrainingRecord;

namespace Bravatec.Xamarin.Shell

{
public class TrainingRecordHistory : MenuContainerPage
{
    Grid g_Main;
    /// <summary>
    /// The user id is used in the load query and passed to every add/edit page this page opens.
    /// </summary>
    int i_CurrentMultiUserId;
    Button btn_Add;
    ListView lv_List;
    DataManager DataManager;
    /// <summary>
    /// Set by the first tap on the add button or on a row and cleared only in OnAppearing, so later
    /// taps are ignored until this page is shown again.
    /// </summary>
    bool IsNavigating;
    ActivityIndicator ai_Loader;
    ILoadingOverlayControl _overlayController;
    /// <summary>
    /// This one list instance is reused: DrawListView clears it, refills it and assigns it as the
    /// list's ItemsSource.
    /// </summary>
    List<TrainingRecordView> l_ItemsToDraw = new List<TrainingRecordView>();

    /// <summary>
    /// Shortcut for the dependency service
    /// </summary>
    public ILoadingOverlayControl OverlayController => _overlayController ??= DependencyService.Get<ILoadingOverlayControl>();

    /// <summary>
    /// Holds every record returned by the API, inactive ones included; DrawListView filters them
    /// for display.
    /// </summary>
    internal List<TrainingRecord> l_TrainingRecords = new List<TrainingRecord>();

    /// <summary>
    /// Builds the whole layout first and then loads the records, blocking until the API call
    /// returns; Name becomes the page title and is also passed to the add page.
    /// </summary>
    public TrainingRecordHistory(DataManager dataManager, int MultiUserId, string Name) : base(false)
        {
            ai_Loader = new ActivityIndicator
            {
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            DataManager = dataManager;
            BackgroundColor = DataManager.Options.PageBackground;
            Padding = 0;
            Title = Name;
            
            i_CurrentMultiUserId = MultiUserId;

            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);

            g_Main = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = 0,
                BackgroundColor = Color.Transparent
            };

            // The three rows are a 50-unit header, a star-sized list area and a 50-unit add
            // button.
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            Grid g_Header = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                BackgroundColor = Color.White
            };

            // The 3:1:1 ratio matches the columns in ListViewTrainingRecord so headings line up
            // with cell values; on a 500-unit width the columns get 300, 100 and 100.
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Header.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            g_Header.Children.Add(new FontLabel
            {
                Text = "Description",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamilyLight,
                FontSize = 15,

                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            });


            g_Header.Children.Add(new FontLabel
            {
                Text = "Start Date",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamilyLight,
                FontSize = 15,

                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            }, 1, 0);


            g_Header.Children.Add(new FontLabel
            {
                Text = "End Date",
                TextColor = DataManager.Options.DarkGrey,
                FontFamily = DataManager.Options.TextFamilyLight,
                FontSize = 15,

                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            }, 2, 0);


            // The one-unit line spans all three columns of row 0 and sits at the bottom of the
            // header.
            g_Header.Children.Add(new BoxView()
            {
                BackgroundColor = Color.LightGray,
                HeightRequest = 1,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            }, 0, 3, 0, 1);

            g_Main.Children.Add(g_Header);

            // The loader and the list share row 1, and DrawListView removes the loader once items
            // are assigned, so the loader shows only until the list has been drawn.
            g_Main.Children.Add(ai_Loader, 0, 1);

            lv_List = new ListView(ListViewCachingStrategy.RetainElement)
            {
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                RowHeight = 60,
                AutomationId = "sts_trec_RecListView"
            };

            AutomationProperties.SetIsInAccessibleTree(lv_List, false);

            // Each row is created from ListViewTrainingRecord, and its binding context is the
            // TrainingRecordView for that row.
            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewTrainingRecord));

            g_Main.Children.Add(lv_List, 0, 1);

            lv_List.ItemTapped += Lv_List_ItemTapped;

            btn_Add = new Button
            {
                Text = HelperMethods.GetTranslationText("Add new", DataManager),
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = 15,
                FontFamily = DataManager.Options.TextFamily,
                CornerRadius = 0,
                AutomationId = "sts_trec_AddNewBtn"
            };

            g_Main.Children.Add(btn_Add, 0, 2);

            btn_Add.Clicked += (object sender, EventArgs e) =>
            {
                // Drops repeat clicks while a push is already pending.
                if (IsNavigating)
                {
                    return;
                }

                IsNavigating = true;

                // The overlay is shown and its text set only when it isn't already visible.
                if (OverlayController is not null && OverlayController.IsOverlayVisible() == false)
                {
                    OverlayController.ShowOverlay();
                    OverlayController.ChangeOverlayText("Loading...");
                }
                // The push runs once, 100 ms later, on the timer; returning false stops the timer
                // from repeating.
                Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
                {
                    Navigation.PushAsync(new TrainingRecordAddEdit(DataManager, i_CurrentMultiUserId, Name, this));
                    return false;
                });
            };

            Content = g_Main;

            //call api
            try
            {
                (bool success, List<TrainingRecord> data) = Task.Run(async () =>
                    await dataManager.api.CallApiAsync<List<TrainingRecord>>(string.Format("/v1/misc/TrainingRecord?MuId={0}&TrainingRecordId={1}", i_CurrentMultiUserId, null), RequestMethod.GET, null, null, false)).Result;

                // The request above formats a null TrainingRecordId as an empty value, so the
                // query carries only MuId. Only a successful response replaces l_TrainingRecords
                // and draws the list.
                if (success)
                {
                    l_TrainingRecords = data;
                    DrawListView(l_TrainingRecords);
                }
            }
            catch (Exception e)
            {
                // Any exception from the call is reported through APIFaultMessage with the
                // endpoint name; the list stays empty and the loader stays in place.
                DataManager.APIFaultMessage("misc/TrainingRecord");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the tap guard each time the page appears, for example after returning from
            // the add/edit page, so taps work again.
            IsNavigating = false;
        }

        void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast to TrainingRecord; its id is logged and its description and
            // data are passed to the edit page.
            TrainingRecord tr = e.Item as TrainingRecord;

            ((ListView)sender).SelectedItem = null;

            // The selection above is cleared before this guard, so a row never stays highlighted,
            // even when the tap is ignored.
            if (IsNavigating)
            {
                return;
            }

            IsNavigating = true;

            if (OverlayController is not null && OverlayController.IsOverlayVisible() == false)
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Loading Training Record");
            }

            // Logs a view activity that carries the record id before the edit page is opened.
            DataManager.RecordActivity(RecordType.View, "Stats - Training Record - Load TrainingRecordId:" + tr.TrainingRecordId);

            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                // The edit page's title is the record's description, and the record itself is
                // passed along for editing.
                Navigation.PushAsync(new TrainingRecordAddEdit(DataManager, i_CurrentMultiUserId, tr.Description, this, tr));
                return false;
            });
        }

        /// <summary>
        /// Handles a completed asynchronous data-access call by reading the record list from the
        /// result and drawing it; any exception goes to GenericFaultHandling instead of the API
        /// fault message.
        /// </summary>
        void GetTrainingRecordCompleted(IAsyncResult result)
        {
            try
            {
                l_TrainingRecords = DataManager.DataAccess.GetList<TrainingRecord>(result);
                DrawListView(l_TrainingRecords);
            }
            catch (Exception e)
            {
                DataManager.GenericFaultHandling(e);
            }
        }

        /// <summary>
        /// Rebuilds the displayed rows from a raw record list. ItemsSource is cleared first because
        /// the same l_ItemsToDraw instance is assigned again below, so that assignment counts as a
        /// change to the bound property.
        /// </summary>
        internal void DrawListView(List<TrainingRecord> l_Training_Records)
        {
            lv_List.ItemsSource = null;
            l_ItemsToDraw.Clear();

            // Keeps records whose Active is null or 1 and drops any other value. Active values
            // null, 1, 0 and 2 keep only the first two. Rows are sorted by TrainingRecordId
            // descending, so the highest id comes first.
            foreach (TrainingRecord tr in l_Training_Records.Where(w => !w.Active.HasValue || (w.Active.HasValue && w.Active.Value == 1)).OrderByDescending(o => o.TrainingRecordId))
            {
                // Copies the record, running ConvertUnicode on the text fields, and attaches the
                // DataManager, this page and the full unfiltered list so the row can archive
                // itself and trigger a redraw.
                TrainingRecordView trw = new TrainingRecordView
                {
                    Description = tr.Description.ConvertUnicode(),
                    Department = tr.Department.ConvertUnicode(),
                    Location = tr.Location.ConvertUnicode(),
                    Comments = tr.Comments.ConvertUnicode(),

                    CreateDate = tr.CreateDate,
                    CreateId = tr.CreateId,
                    AmendDate = tr.AmendDate,
                    AmendId = tr.AmendId,

                    Active = tr.Active,
                    EndDate = tr.EndDate,
                    MultiUserId = tr.MultiUserId,
                    Outcome = tr.Outcome.ConvertUnicode(),
                    ProductId = tr.ProductId,
                    StartDate = tr.StartDate,
                    Supplier = tr.Supplier.ConvertUnicode(),
                    dm = DataManager,
                    TrainingRecordId = tr.TrainingRecordId,
                    tr_Parent = this,
                    l_ParentRecords = l_Training_Records
                };

                l_ItemsToDraw.Add(trw);
            }
            // The list update and loader removal are queued on the main thread whichever thread
            // called DrawListView; on later redraws the loader is no longer a child, and Remove
            // simply finds nothing to remove.
            Device.BeginInvokeOnMainThread(() =>
            {
                lv_List.ItemsSource = l_ItemsToDraw;
                                
                g_Main.Children.Remove(ai_Loader);
            });
        }
    }

    /// <summary>
    /// The row model for the list adds display properties and the archive command to a training
    /// record, plus the references needed to update the parent list.
    /// </summary>
    public class TrainingRecordView : TrainingRecord
    {

        public List<TrainingRecord> l_ParentRecords { get; set; }
        public TrainingRecordHistory tr_Parent { get; set; }
        public DataManager dm { get; set; }
        public string DescriptionText => Description.ConvertUnicode();
        /// <summary>
        /// Dates are shown as two-digit day, two-digit month and two-digit year, separated by
        /// slashes.
        /// </summary>
        public string StartDateText => StartDate.ToString("dd/MM/yy");
        public string EndDateText => EndDate.ToString("dd/MM/yy");
        /// <summary>
        /// The colours come from the DataManager's options, so dm must be set before the cell
        /// binds.
        /// </summary>
        public Color DescriptionColor => dm.Options.DarkerGrey;
        public Color DateColor => dm.Options.DarkGrey;
        /// <summary>
        /// Applies the same active rule as the filter in DrawListView; the cell binds its
        /// visibility to this, so an archived row hides as soon as the change is raised.
        /// </summary>
        public bool ShowTrainingRecord => !Active.HasValue || (Active.HasValue && Active == 1);

        /// <summary>
        /// Guards against running the archive twice; the command's can-execute delegate also reads
        /// it.
        /// </summary>
        bool _navigating;
        public bool Navigating
        {
            get { return _navigating; }
            set { _navigating = value; }
        }

        Command _RemoveTrainingRecord;
        /// <summary>
        /// The command is created on first access and then reused for the life of the row.
        /// </summary>
        public Command RemoveTrainingRecord => _RemoveTrainingRecord ??= new Command(ExecuteRemoveTrainingRecord, () => !Navigating);
        /// <summary>
        /// Archives the record through the API with a blocking call, then updates the row, the
        /// shared list and the page.
        /// </summary>
        void ExecuteRemoveTrainingRecord()
        {
            if (Navigating) { return; }
            Navigating = true;

            //call api - delete history
            try
            {
                // Builds the request from the row's own values with Active set to 0, AmendId set
                // to the current user and AmendDate set to now; the create fields are kept as they
                // were.
                TrainingRecord tr_Delete = new TrainingRecord
                {
                    MultiUserId = MultiUserId,
                    Description = Description,
                    StartDate = StartDate,
                    EndDate = EndDate,
                    Outcome = Outcome,
                    Supplier = Supplier,
                    Location = Location,
                    Active = 0,
                    CreateId = CreateId,
                    CreateDate = CreateDate,
                    AmendId = dm.MultiUser.MultiUserId,
                    AmendDate = DateTime.Now,
                    Comments = Comments,
                    TrainingRecordId = TrainingRecordId
                };

                (bool success, IdObj data) = Task.Run(async () =>
                    await dm.api.CallApiAsync<IdObj>("/v1/misc/TrainingRecord", RequestMethod.DELETE, tr_Delete, null, false)).Result;

                // The archive counts as done only when the call reports success and returns a
                // non-null IdObj.
                if (success && data != null)
                {
                    // Raising the change for ShowTrainingRecord makes the bound cell hide itself
                    // right away.
                    Active = 0;
                    OnPropertyChanged("ShowTrainingRecord");

                    // The matching record in the shared list is also marked inactive, so the
                    // redraw below filters it out.
                    l_ParentRecords.FirstOrDefault(f => f.TrainingRecordId == TrainingRecordId).Active = 0;

                    //refresh the list
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Redraws the page from the shared list and shows a translated
                        // confirmation, both on the main thread.
                        tr_Parent.DrawListView(l_ParentRecords);
                        Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Removed", dm), HelperMethods.GetTranslationText("Training Record has been removed", dm), "OK");
                    });

                    // Clears the guard so the row can take another archive command.
                    Navigating = false;
                }
            }
            catch (Exception e)
            {
                // Exceptions from the DELETE call are reported through APIFaultMessage with the
                // endpoint name.
                dm.APIFaultMessage("misc/TrainingRecord");
            }
        }


    }

    /// <summary>
    /// Cell template for one training record row, bound to the TrainingRecordView that the list
    /// sets as its binding context.
    /// </summary>
    public class ListViewTrainingRecord : ViewCell
    {
        public ListViewTrainingRecord()
        {
            Grid g_Rec = new Grid();

            // The 3:1:1 column ratio mirrors the page header so each value sits under its heading.
            g_Rec.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            g_Rec.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_Rec.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Hides the whole row when the record is no longer active.
            g_Rec.SetBinding(VisualElement.IsVisibleProperty, "ShowTrainingRecord");

            // Up to three lines of description fit within the list's 60-unit row height.
            Label lbl_Description = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0),
                MaxLines = 3
            };

            lbl_Description.SetBinding(Label.TextProperty, "DescriptionText");
            lbl_Description.SetBinding(Label.TextColorProperty, "DescriptionColor");

            g_Rec.Children.Add(lbl_Description);

            Label lbl_StartDate = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };

            lbl_StartDate.SetBinding(Label.TextProperty, "StartDateText");
            lbl_StartDate.SetBinding(Label.TextColorProperty, "DateColor");
            g_Rec.Children.Add(lbl_StartDate, 1, 0);

            Label lbl_EndDate = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };

            lbl_EndDate.SetBinding(Label.TextProperty, "EndDateText");
            lbl_EndDate.SetBinding(Label.TextColorProperty, "DateColor");
            g_Rec.Children.Add(lbl_EndDate, 2, 0);

            // A light separator line across all three columns at the bottom of the row.
            g_Rec.Children.Add(new BoxView()
            {
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("F0F0F0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
            }, 0, 3, 0, 1);


            View = g_Rec;

            // The Archive context action is marked destructive and runs the row's
            // RemoveTrainingRecord command.
            MenuItem mi_Archive = new MenuItem { IsDestructive = true, Text = "Archive" };

            // ClassId carries the record id, and the command is taken from the bound
            // TrainingRecordView.
            mi_Archive.SetBinding(ClassIdProperty, "TrainingRecordId");
            mi_Archive.SetBinding(MenuItem.CommandProperty, "RemoveTrainingRecord");

            ContextActions.Add(mi_Archive);
        }


    }



}
