/*
 * Builds and runs a page that adds a new training record for one user, or edits an existing one,
 * and attaches documents to it. The constructor builds three panes (General fields, Documents,
 * Comments) that share row 1 of g_Main. It then blocks on two api calls: one loads suggestion
 * values, and one lists the edited record's documents. Typing in an autocomplete field filters
 * l_AllExistingValues into that field's suggestions, and tapping a header swaps the visible pane.
 * Save runs InsertTrainingRecord, which validates the form, posts the record and stores the
 * returned id in returnId. InsertDocumentsV2 then uploads the files in fileUploads against that
 * id, and SuccessAndNavigateBack finally updates the parent history page and pops this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using Xamarin.Forms;
using TrainingRecord = Bravatec.Core.Models.Sql.Tables.TrainingRecord;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Whether tr_TrainingRecordId is null decides add versus edit across the constructor,
    /// InsertTrainingRecord and SuccessAndNavigateBack.
    /// </summary>
    public class TrainingRecordAddEdit : MenuContainerPage
    {
        /// <summary>
        /// Supplies the theme options, the current user, the multi-level configuration and the api
        /// client used by every call on this page.
        /// </summary>
        private DataManager DataManager;
        private AutoCompletePickerAmended e_Description;
        private AutoCompletePickerAmended e_Outcome;
        private AutoCompletePickerAmended e_Supplier;
        private AutoCompletePickerAmended e_Department;
        private AutoCompletePickerAmended e_Location;
        private DatePicker dp_StartDate;
        private DatePicker dp_EndDate;
        private Editor e_Comments;
        private Button btn_Save;
        private Button btn_Attach;
        private Grid g_Main;
        private Grid g_Comments;
        /// <summary>
        /// One recognizer is shared by all three header labels, so Tap_Headers_Tapped tells them
        /// apart by the tapped label's Text.
        /// </summary>
        private TapGestureRecognizer tap_Headers = new TapGestureRecognizer();
        private ScrollView sv_General = new ScrollView();
        /// <summary>
        /// The top margin of 60 leaves room for btn_Attach, which shares row 1 with this view on
        /// the Documents tab: the button's top margin of 10 plus its height of 45 ends at 55, just
        /// above the tiles.
        /// </summary>
        private ScrollView sv_Documents = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5, 60, 5, 5) };
        /// <summary>
        /// Holds the files picked on this page. The remove handler and InsertDocumentsV2 work from
        /// this list, and documents loaded from the server for an edited record are never put in
        /// it.
        /// </summary>
        List<FileUpload> fileUploads = new List<FileUpload>();
        /// <summary>
        /// While true, Btn_Attach_Clicked and the tile remove handler return without acting.
        /// </summary>
        private bool isUploading = false;
        FileUpload _currentFileUpload;
        private readonly ISettingsManager ism;
        ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved through DependencyService on first use and cached. It can still be null, so
        /// every use on this page checks it first.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
        private StackLayout sl_Docs = new StackLayout();
        /// <summary>
        /// Set when either date picker gains focus. A new record saved while this is still false
        /// shows the today's-date confirmation.
        /// </summary>
        private bool DatePickerFocused;
        private int i_CurrentMultiUserId;
        /// <summary>
        /// Loaded once in the constructor. Type_Id 1 to 5 line up with Description, Outcome,
        /// Supplier, Department and Location, both for suggestions and for the lock-down checks.
        /// The list stays empty if the load fails.
        /// </summary>
        private List<ExistingValues> l_AllExistingValues = new List<ExistingValues>();
        /// <summary>
        /// When a LockDown flag is true, Save rejects any text in that field that has no exact
        /// match among the loaded values of its type.
        /// </summary>
        private bool LockDownOutcome;
        private bool LockDownDescription;
        private bool LockDownSupplier;
        private bool LockDownDepartment;
        private bool LockDownLocation;
        /// <summary>
        /// Outcome preset taken from configuration. It stays empty unless the configured value
        /// splits into at least two parts.
        /// </summary>
        private string OutcomeHardcoded = "";
        private bool OutcomeDisabled;
        private StackLayout sl_FilterList = new StackLayout();
        /// <summary>
        /// Id returned by a successful save. InsertDocumentsV2 links files to it, and
        /// SuccessAndNavigateBack uses it as a new record's id. It is zero until a save returns an
        /// id.
        /// </summary>
        private int returnId;
        /// <summary>
        /// The record being edited, or null when adding a new one.
        /// </summary>
        private TrainingRecord tr_TrainingRecordId;
        /// <summary>
        /// The owning history page. On success its l_TrainingRecords list is updated and redrawn,
        /// and OnAppearing hides its overlay.
        /// </summary>
        private TrainingRecordHistory t_Parent;
        /// <summary>
        /// Suggestion map rebuilt on each text change. Keys run 0, 1, 2 and so on in display order,
        /// because each one is the map's Count at the moment of adding.
        /// </summary>
        private Dictionary<int, string> recipientDictionary = new Dictionary<int, string>();
        /// <summary>
        /// Builds the whole UI first, then blocks on the suggestion and document calls, so the page
        /// is fully populated before it is shown.
        /// </summary>
        public TrainingRecordAddEdit(DataManager dataManager, int MultiUserId, string Name, TrainingRecordHistory tt_Parent, TrainingRecord tr = null) : base(false)
        {
            DataManager = dataManager;
            BackgroundColor = Color.White;
            Padding = 0;
            Title = Name;
            if (DataManager.Options.ShowNavBarMenu)
            {
                NavigationPage.SetHasBackButton(this, false);
            }
            t_Parent = tt_Parent;
            tr_TrainingRecordId = tr;
            i_CurrentMultiUserId = MultiUserId;
            // Each lock-down flag is true when any multi-level configuration entry with that key
            // has the value "1"; any other value leaves it false.
            LockDownDescription = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 101 && a.Value == "1");
            LockDownOutcome = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1410 && a.Value == "1");
            LockDownSupplier = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1411 && a.Value == "1");
            LockDownDepartment = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1412 && a.Value == "1");
            LockDownLocation = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1413 && a.Value == "1");
            if (DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 1414))
            {
                // Uses the last entry with this key and splits its value on '|', dropping empty
                // parts. For example, "Pass|disabled" gives OutcomeHardcoded "Pass" and
                // OutcomeDisabled true, while a plain "Pass" has one part and leaves both at their
                // defaults.
                var splitOutcome = DataManager.MultiUser.GenericConfigMultiLevel.Last(l => l.Generic_Configuration_Key_Id == 1414).Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if (splitOutcome.Length > 1)
                {
                    OutcomeHardcoded = splitOutcome.First();
                    // The last part is compared case-insensitively, so "Disabled" also locks the
                    // Outcome field.
                    OutcomeDisabled = splitOutcome.Last().ToLower() == "disabled";
                }
            }
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
            NavigationPage.SetHasBackButton(this, true);
            ism = DependencyService.Get<ISettingsManager>();
            // Row 0 is the auto-sized header strip, row 1 the star-sized pane area, and row 2 a
            // fixed 50 units for the Save button.
            g_Main = new Grid { Padding = 5, BackgroundColor = Color.Transparent, RowSpacing = 0, ColumnSpacing = 0 };
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Main.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });
            var sv_List = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            sl_FilterList = new StackLayout { Margin = new Thickness(15, 20, 15, 5), Orientation = StackOrientation.Horizontal, Spacing = 15 };
            g_Main.Children.Add(sv_List);
            sv_List.Content = sl_FilterList;
            var col = new List<string>();
            col.Add("General");
            col.Add("Documents");
            col.Add("Comments");
            // Headers are added in the order General, Documents, Comments. InsertTrainingRecord
            // relies on this order, using Children[1] for Documents and Last() for Comments.
            foreach (var head in col)
            {
                // General starts highlighted, using the same colour choice Tap_Headers_Tapped
                // applies to a selected header; the others start in Secondary.
                var fl = new FontLabel { Text = head, TextColor = head == "General" ? DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary : DataManager.Options.Secondary, FontFamily = DataManager.Options.TextFamilyBold, FontSize = dataManager.Options.LargeTextSize, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, MaxLines = 1, AutomationId = "sts_trec_" + head };
                sl_FilterList.Children.Add(fl);
                fl.GestureRecognizers.Add(tap_Headers);
            }
            tap_Headers.Tapped += Tap_Headers_Tapped;
            btn_Save = new Button
            {
                Text = HelperMethods.GetTranslationText("Save", DataManager),
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                CornerRadius = 0,
                AutomationId = "sts_trec_SaveBtn"
            };
            g_Main.Children.Add(btn_Save, 0, 2);
            // InsertTrainingRecord disables this button once its checks pass, and FailedRecord
            // enables it again.
            btn_Save.Clicked += (sender, e) =>
            {
                InsertTrainingRecord();
            };
            // This is the General pane. The order of its children fixes the indexes
            // AutoComplete_TextChanged switches on: Description at 1, Outcome at 7, Supplier at 9,
            // Department at 11 and Location at 13, with labels, label grids and date pickers in
            // the positions between.
            var sl = new StackLayout { BackgroundColor = Color.Transparent, Padding = 15, Orientation = StackOrientation.Vertical, Spacing = 5 };
            sl.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 10, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Description ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(e.g. 'NCPLH')", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            // When editing, each autocomplete field gets the record's current value both through
            // its constructor and as Text.
            if (tr_TrainingRecordId != null)
            {
                e_Description = new AutoCompletePickerAmended(DataManager.Options, true, tr.Description) { AutomationId = "sts_trec_DescSearch" };
                e_Description.Text = tr.Description;
            }
            else
            {
                e_Description = new AutoCompletePickerAmended(DataManager.Options, true) { AutomationId = "sts_trec_DescSearch" };
            }
            e_Description.TextChanged += AutoComplete_TextChanged;
            e_Description.ItemSelected += AutoComplete_ItemSelected;
            sl.Children.Add(e_Description);
            sl.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Start Date", FontSize = dataManager.Options.PrimaryTextSize } } } });
            // Both date pickers default to today and cannot be set later than today.
            dp_StartDate = new DatePickerExtended { Format = "dd/MM/yyyy", Date = DateTime.Now.Date, HeightRequest = 42, MaximumDate = DateTime.Now.Date, FontSize = dataManager.Options.PrimaryTextSize, BackgroundColor = Color.Transparent, TextColor = DataManager.Options.DarkGrey, AutomationId = "sts_trec_StartDatePicker" };
            if (tr_TrainingRecordId != null)
            {
                dp_StartDate.Date = tr_TrainingRecordId.StartDate.Date;
            }
            dp_StartDate.Focused += Dp_Date_Focused;
            sl.Children.Add(dp_StartDate);
            sl.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "End Date ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(Not the renewal date)", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            dp_EndDate = new DatePickerExtended { Format = "dd/MM/yyyy", Date = DateTime.Now.Date, HeightRequest = 42, MaximumDate = DateTime.Now.Date, FontSize = dataManager.Options.PrimaryTextSize, BackgroundColor = Color.Transparent, TextColor = DataManager.Options.DarkGrey, AutomationId = "sts_trec_EndDatePicker" };
            sl.Children.Add(dp_EndDate);
            if (tr_TrainingRecordId != null)
            {
                dp_EndDate.Date = tr_TrainingRecordId.EndDate.Date;
            }
            dp_EndDate.Focused += Dp_Date_Focused;
            sl.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Outcome ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(e.g. 'Pass')", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            // A configured outcome wins over the record's own outcome. For example, with
            // "Pass|disabled" configured, editing a record whose outcome is "Fail" shows "Pass" in
            // a disabled field.
            if (OutcomeHardcoded.Length > 0 || !string.IsNullOrWhiteSpace(tr_TrainingRecordId?.Outcome))
            {
                var outcomeToUse = OutcomeHardcoded.Length > 0 ? OutcomeHardcoded : tr_TrainingRecordId?.Outcome;
                e_Outcome = new AutoCompletePickerAmended(DataManager.Options, true, outcomeToUse) { AutomationId = "sts_trec_OutcomeSearch" };
                e_Outcome.Text = outcomeToUse;
            }
            else
            {
                e_Outcome = new AutoCompletePickerAmended(DataManager.Options, true) { AutomationId = "sts_trec_OutcomeSearch" };
            }
            e_Outcome.IsEnabled = !OutcomeDisabled;
            e_Outcome.TextChanged += AutoComplete_TextChanged;
            e_Outcome.ItemSelected += AutoComplete_ItemSelected;
            sl.Children.Add(e_Outcome);
            var gsup = new Grid();
            gsup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gsup.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            gsup.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Supplier ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(e.g. 'BRAVATEC Training')", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            // Fields that are not locked down get an "Optional" hint in the second column of their
            // label grid; locked fields get no hint.
            if (!LockDownSupplier)
            {
                gsup.Children.Add(new FontLabel
                {
                    TextColor = dataManager.Options.DarkGrey,
                    FontFamily = dataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Optional",
                    FontSize = dataManager.Options.SmallTextSize,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 5)
                }, 1, 0);
            }
            sl.Children.Add(gsup);
            // Each label grid adds one child to sl, so the Supplier picker lands at index 9, after
            // the grid at 8.
            if (tr_TrainingRecordId != null)
            {
                e_Supplier = new AutoCompletePickerAmended(DataManager.Options, true, tr.Supplier) { AutomationId = "sts_trec_SupplierSearch" };
                e_Supplier.Text = tr.Supplier;
            }
            else
            {
                e_Supplier = new AutoCompletePickerAmended(DataManager.Options, true) { AutomationId = "sts_trec_SupplierSearch" };
            }
            e_Supplier.TextChanged += AutoComplete_TextChanged;
            e_Supplier.ItemSelected += AutoComplete_ItemSelected;
            sl.Children.Add(e_Supplier);
            var gdep = new Grid();
            gdep.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gdep.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            gdep.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Department ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(e.g. 'Accounts')", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            if (!LockDownDepartment)
            {
                gdep.Children.Add(new FontLabel
                {
                    TextColor = dataManager.Options.DarkGrey,
                    FontFamily = dataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Optional",
                    FontSize = dataManager.Options.SmallTextSize,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 5)
                }, 1, 0);
            }
            sl.Children.Add(gdep);
            if (tr_TrainingRecordId != null)
            {
                e_Department = new AutoCompletePickerAmended(DataManager.Options, true, tr.Department) { AutomationId = "sts_trec_DeptSearch" };
                e_Department.Text = tr.Department;
            }
            else
            {
                e_Department = new AutoCompletePickerAmended(DataManager.Options, true) { AutomationId = "sts_trec_DeptSearch" };
            }
            e_Department.TextChanged += AutoComplete_TextChanged;
            e_Department.ItemSelected += AutoComplete_ItemSelected;
            sl.Children.Add(e_Department);
            var gloc = new Grid();
            gloc.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gloc.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            gloc.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = dataManager.Options.TextFamily, Margin = new Thickness(5, 15, 5, 2), FormattedText = new FormattedString { Spans = { new Span { Text = "Location ", FontSize = dataManager.Options.PrimaryTextSize }, new Span { Text = "(e.g. 'Liverpool')", FontSize = dataManager.Options.SmallTextSize, TextColor = dataManager.Options.DarkGrey } } } });
            if (!LockDownLocation)
            {
                gloc.Children.Add(new FontLabel
                {
                    TextColor = dataManager.Options.DarkGrey,
                    FontFamily = dataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.End,
                    Text = "Optional",
                    FontSize = dataManager.Options.SmallTextSize,
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 5)
                }, 1, 0);
            }
            sl.Children.Add(gloc);
            if (tr_TrainingRecordId != null)
            {
                e_Location = new AutoCompletePickerAmended(DataManager.Options, true, tr.Location) { AutomationId = "sts_trec_LocSearch" };
                e_Location.Text = tr.Location;
            }
            else
            {
                e_Location = new AutoCompletePickerAmended(DataManager.Options, true) { AutomationId = "sts_trec_LocSearch" };
            }
            e_Location.TextChanged += AutoComplete_TextChanged;
            e_Location.ItemSelected += AutoComplete_ItemSelected;
            sl.Children.Add(e_Location);
            // The General pane goes into row 1 here, so it is the first pane shown.
            sv_General.Content = sl;
            g_Main.Children.Add(sv_General, 0, 1);
            // Comments pane: an auto-sized row for the caption and a star-sized row for the framed
            // editor.
            g_Comments = new Grid();
            g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Comments.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Comments.Children.Add(new FontLabel { TextColor = DataManager.Options.DarkText, FontFamily = DataManager.Options.TextFamily, Margin = new Thickness(15, 15, 15, 5), Text = "Your comment", FontSize = dataManager.Options.SecondaryTextSize });
            e_Comments = new Editor { TextColor = DataManager.Options.DarkText, HeightRequest = 70, Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence), FontFamily = dataManager.Options.TextFamily, FontSize = dataManager.Options.PrimaryTextSize, AutomationId = "sts_trec_CommentEditor", BackgroundColor = Color.White };
            if (tr_TrainingRecordId != null)
            {
                e_Comments.Text = tr.Comments;
            }
            e_Comments.BackgroundColor = Color.White;
            var g_comments_border = new Frame
            {
                HasShadow = false,
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(2),
                Content = e_Comments,
                BorderColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15),
            };
            g_Comments.Children.Add(g_comments_border, 0, 1);
            // Tiles added by AddToStack go into this horizontal stack inside sv_Documents.
            sl_Docs = new StackLayout { BackgroundColor = Color.Transparent, Padding = 15, Orientation = StackOrientation.Horizontal, Spacing = 5 };
            sv_Documents.Content = sl_Docs;
            btn_Attach = new Button
            {
                Text = HelperMethods.GetTranslationText("Attach Document", DataManager),
                BackgroundColor = DataManager.Options.ButtonBackground,
                TextColor = DataManager.Options.ButtonText,
                FontSize = dataManager.Options.PrimaryTextSize,
                FontFamily = DataManager.Options.TextFamily,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 45,
                Margin = new Thickness(5, 10, 5, 0),
                AutomationId = "sts_trec_AttachBtn"
            };
            btn_Attach.Clicked += Btn_Attach_Clicked;
            // With a background image, g_Main is layered over the image in an outer grid, and the
            // three panes get a light grey fill.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                var g_main = new Grid();
                g_main.Children.Add(new Image
                {
                    Source = DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                },
                0, 0);
                g_main.Children.Add(g_Main);
                g_Main.BackgroundColor = Color.Transparent;
                sl.BackgroundColor = Color.FromHex("F0F0F0");
                sl_Docs.BackgroundColor = Color.FromHex("F0F0F0");
                g_Comments.BackgroundColor = Color.FromHex("F0F0F0");
                Content = g_main;
            }
            else
            {
                Content = g_Main;
            }
            try
            {
                // The request runs on a worker thread and the constructor blocks on Result. Item1
                // is the success flag and Item2 the list of values.
                var existingValueResult = Task.Run(async () => await dataManager.api.CallApiAsync<List<ExistingValues>>("/v1/misc/TrainingRecordValue?MuId=" + i_CurrentMultiUserId)).Result;
                var success = existingValueResult.Item1;
                var existingInfo = existingValueResult.Item2;
                if (success)
                {
                    l_AllExistingValues = existingInfo;
                }
                // Hides any loading overlay still visible, queued to the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }
                });
            }
            catch (Exception)
            {
                // On an exception the list stays empty. Suggestions are then empty, and every
                // locked-down field rejects any non-blank entry, except an Outcome of "Pass".
                DataManager.APIFaultMessage("misc/TrainingRecordValue");
            }
            if (tr_TrainingRecordId != null)
            {
                try
                {
                    // Fetches all of the user's training-record documents and keeps those whose
                    // ItemId equals this record's id.
                    var documentsResult = Task.Run(async () => await dataManager.api.CallApiAsync<List<Documents>>("v1/misc/Documents?MultiUserId=" + i_CurrentMultiUserId + "&Container=trainingrecord")).Result;
                    var success = documentsResult.Item1;
                    var documentsToDisplay = documentsResult.Item2;
                    if (success)
                    {
                        var currentTrainingDocuments = documentsToDisplay.Where(w => w.ItemId == (int)tr_TrainingRecordId.TrainingRecordId).ToList();
                        if (currentTrainingDocuments != null && currentTrainingDocuments.Count > 0)
                        {
                            foreach (var doc in currentTrainingDocuments)
                            {
                                var docContainer = new FileUpload
                                {
                                    FileName = doc.FileName,
                                    UploadId = doc.DocumentId
                                };
                                // Server documents are shown as document tiles through AddToStack
                                // but are not added to fileUploads, so the remove handler ignores
                                // them and InsertDocumentsV2 never re-sends them.
                                AddToStack(docContainer, fromFile: false);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The callback returns false, so the timer fires once, hiding the parent page's
            // overlay a second after this page appears.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (t_Parent.OverlayController != null && t_Parent.OverlayController.IsOverlayVisible())
                {
                    t_Parent.OverlayController.HideOverlay();
                }
                return false;
            });
        }
        private void AutoComplete_ItemSelected(object sender, AutoCompleteItemSelectedEventArgs e)
        {
            var dg = (AutoCompletePickerAmended)sender;
        }
        /// <summary>
        /// Rebuilds the suggestions for the field being typed in. The field is identified by its
        /// index in the General pane, which maps to a Type_Id, and values are matched
        /// case-insensitively by substring.
        /// </summary>
        private void AutoComplete_TextChanged(object sender, AutoCompleteTextChangedEventArgs e)
        {
            var dg = (AutoCompletePickerAmended)sender;
            var dgparent = (StackLayout)dg.Parent;
            // Description (index 1) and any index not listed below both use Type_Id 1.
            var TypeId = 1;
            int index = dgparent.Children.IndexOf(dg);
            switch (index)
            {
                case 7:
                    TypeId = 2;
                    break;
                case 9:
                    TypeId = 3;
                    break;
                case 11:
                    TypeId = 4;
                    break;
                case 13:
                    TypeId = 5;
                    break;
                default:
                    break;
            }
            // Example: typing "ac" in Department (index 11, so Type_Id 4) keeps "Accounts" and
            // "Facilities" but drops "Sales". Empty text matches every value of the type.
            var filteredList = l_AllExistingValues.Where(w => w.Type_Id == TypeId && w.Value.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

            recipientDictionary = new Dictionary<int, string>();
            // For Outcome, "Pass" is pinned first whenever an exact "Pass" is among the matches,
            // ahead of the length ordering.
            var HardCodePass = "Pass";
            if (TypeId == 2 && filteredList.Any(a => a.Value == HardCodePass))
            {
                recipientDictionary.Add(recipientDictionary.Count, HardCodePass);
            }
            // Takes the six shortest matches. If "Pass" is among those six it is skipped as a
            // duplicate, giving six entries; if not, the pinned one makes seven.
            foreach (ExistingValues r in filteredList.OrderBy(o => o.Value.Length).Take(6))
            {
                if (r.Value == HardCodePass && TypeId == 2)
                {
                    if (recipientDictionary.Any(a => a.Value == HardCodePass))
                    {
                        continue;
                    }
                }
                recipientDictionary.Add((recipientDictionary.Count), r.Value);
            }
            // The map is handed to the field that fired. An index outside these five cases assigns
            // it to no field.
            switch (index)
            {
                case 1:
                    e_Description.ItemSource = recipientDictionary;
                    break;
                case 7:
                    e_Outcome.ItemSource = recipientDictionary;
                    break;
                case 9:
                    e_Supplier.ItemSource = recipientDictionary;
                    break;
                case 11:
                    e_Department.ItemSource = recipientDictionary;
                    break;
                case 13:
                    e_Location.ItemSource = recipientDictionary;
                    break;
            }
        }
        private void Dp_Date_Focused(object sender, FocusEventArgs e)
        {
            DatePickerFocused = true;
        }
        /// <summary>
        /// Lets the user pick a photo or a file. An extension of exactly "jpg" or "png" gives a
        /// preview tile; anything else, an upper-case extension included, gives a document tile
        /// with the file name.
        /// </summary>
        private async void Btn_Attach_Clicked(object sender, EventArgs e)
        {
            if (isUploading)
            {
                return;
            }
            var newUpload = await MediaController.GetFileUserActionAsync(DataManager, new[] { "Photos", "Files" });
            if (newUpload != null)
            {
                // The file joins fileUploads before its tile is queued, so the remove handler can
                // find it.
                fileUploads.Add(newUpload);
                AddToStack(fileUploads.Last(), !new[] { "jpg", "png" }.Contains(newUpload.FileExtention));
            }
        }
        /// <summary>
        /// Highlights the tapped header and swaps the pane in row 1 of g_Main. InsertTrainingRecord
        /// also calls it directly, passing a header label as sender and null as the event
        /// arguments, which are never read.
        /// </summary>
        private void Tap_Headers_Tapped(object sender, EventArgs e)
        {
            var freshLabel = (FontLabel)sender;
            var labels = ((StackLayout)freshLabel.Parent).Children.Where(w => w is FontLabel);
            foreach (FontLabel selectedLabel in labels)
            {
                if (selectedLabel == freshLabel)
                {
                    selectedLabel.TextColor = DataManager.Options.Primary == DataManager.Options.AltPrimary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                }
                else
                {
                    selectedLabel.TextColor = DataManager.Options.Secondary;
                }
            }
            switch (freshLabel.Text)
            {
                // Each case removes the other panes before adding its own, so row 1 holds one pane
                // at a time, plus the attach button on the Documents tab.
                case "General":
                    g_Main.Children.Remove(g_Comments);
                    g_Main.Children.Remove(btn_Attach);
                    g_Main.Children.Remove(sv_Documents);
                    g_Main.Children.Add(sv_General, 0, 1);
                    break;
                case "Comments":
                    g_Main.Children.Remove(sv_General);
                    g_Main.Children.Remove(btn_Attach);
                    g_Main.Children.Remove(sv_Documents);
                    g_Main.Children.Add(g_Comments, 0, 1);
                    break;
                case "Documents":
                    g_Main.Children.Remove(sv_General);
                    g_Main.Children.Remove(g_Comments);
                    g_Main.Children.Add(sv_Documents, 0, 1);
                    g_Main.Children.Add(btn_Attach, 0, 1);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Runs the checks in a fixed order and stops at the first one the user fails or declines.
        /// It then posts the record, and when files are pending, hands over to InsertDocumentsV2.
        /// </summary>
        private async void InsertTrainingRecord()
        {
            // An empty or null Description stops the save; text made only of spaces passes this
            // check.
            if (e_Description.Text == null || e_Description.Text?.Length == 0)
            {
                await DisplayAlert("Warning", "Please give a Description", "OK");
                return;
            }
            // Under lock-down the text must equal a Type_Id 1 value exactly, with case counting.
            if (LockDownDescription && !l_AllExistingValues.Any(a => a.Type_Id == 1 && a.Value == e_Description.Text))
            {
                await DisplayAlert("Warning", "A Description must be picked from the list", "OK");
                return;
            }
            if (e_Outcome.Text == null || e_Outcome.Text?.Length == 0)
            {
                await DisplayAlert("Warning", "Please give an Outcome", "OK");
                return;
            }
            // "Pass" is accepted under lock-down even when the loaded values lack it, matching the
            // suggestion pinned in AutoComplete_TextChanged.
            if (LockDownOutcome && e_Outcome.Text != "Pass" && !l_AllExistingValues.Any(a => a.Type_Id == 2 && a.Value == e_Outcome.Text))
            {
                await DisplayAlert("Warning", "An Outcome must be picked from the list", "OK");
                return;
            }
            // Applies only to new records; when editing, the dates came from the record.
            if (tr_TrainingRecordId == null)
            {
                if (!DatePickerFocused)
                {
                    var ans = await DisplayAlert("Warning", "Both Start Date and End Date are set to today's date. Do you wish to proceed?", "Proceed", "Back");
                    if (!ans)
                    {
                        return;
                    }
                }
            }
            // Supplier, Department and Location are optional: blank passes even under lock-down,
            // and only non-blank text must match a loaded value.
            if (LockDownSupplier && !string.IsNullOrWhiteSpace(e_Supplier.Text) && !l_AllExistingValues.Any(a => a.Type_Id == 3 && a.Value == e_Supplier?.Text))
            {
                await DisplayAlert("Warning", "A Supplier must be picked from the list", "OK");
                return;
            }
            if (LockDownDepartment && !string.IsNullOrWhiteSpace(e_Department.Text) && !l_AllExistingValues.Any(a => a.Type_Id == 4 && a.Value == e_Department?.Text))
            {
                await DisplayAlert("Warning", "A Department must be picked from the list", "OK");
                return;
            }
            if (LockDownLocation && !string.IsNullOrWhiteSpace(e_Location.Text) && !l_AllExistingValues.Any(a => a.Type_Id == 5 && a.Value == e_Location?.Text))
            {
                await DisplayAlert("Warning", "A Location must be picked from the list", "OK");
                return;
            }
            if (string.IsNullOrWhiteSpace(e_Comments.Text))
            {
                // Declining switches to the Comments tab, since Last() of the header strip is the
                // Comments label.
                var ans = await DisplayAlert("Warning", "No comments were added. Do you wish to proceed?", "Proceed", "Back");
                if (!ans)
                {
                    Tap_Headers_Tapped(sl_FilterList.Children.Last(), null);
                    return;
                }
            }
            // Counts tiles on the Documents pane, which includes server documents when editing.
            // Declining switches to the Documents tab at Children[1].
            if (sl_Docs.Children.Count == 0)
            {
                var ans = await DisplayAlert("Warning", "No documents have been uploaded. Do you wish to proceed?", "Proceed", "Back");
                if (!ans)
                {
                    Tap_Headers_Tapped(sl_FilterList.Children[1], null);
                    return;
                }
            }
            // From here on Save stays disabled until FailedRecord runs or the page pops.
            btn_Save.IsEnabled = false;
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Adding Training Record");
            }
            // trecId has a value only when editing; below, it decides whether the original creator
            // and create date are kept.
            var trecId = (int?)null;
            if (tr_TrainingRecordId != null)
            {
                trecId = (int?)tr_TrainingRecordId.TrainingRecordId;
            }
            try
            {
                // A TrainingRecordId of 0 creates a new record. An existing id updates that
                // record, keeping its original creator and create date, while the amend fields
                // always take the current user and time. A new record already saved here, whose
                // document upload failed, is updated by saving again (returnId).
                var trObj = new TrainingRecord
                {
                    MultiUserId = i_CurrentMultiUserId,
                    Description = e_Description.Text,
                    StartDate = dp_StartDate.Date,
                    EndDate = dp_EndDate.Date,
                    Outcome = e_Outcome.Text,
                    Supplier = e_Supplier.Text,
                    Department = e_Department.Text,
                    Location = e_Location.Text,
                    Active = 1,
                    CreateId = trecId.HasValue ? tr_TrainingRecordId.CreateId : DataManager.MultiUser.MultiUserId,
                    CreateDate = trecId.HasValue ? tr_TrainingRecordId.CreateDate.Value : DateTime.Now,
                    AmendId = DataManager.MultiUser.MultiUserId,
                    AmendDate = (DateTime?)DateTime.Now,
                    Comments = e_Comments.Text,
                    TrainingRecordId = tr_TrainingRecordId != null ? tr_TrainingRecordId.TrainingRecordId : returnId
                };
                // Item1 is treated as success and Item2 carries the new or existing record's id.
                var performPostCall = await DataManager.api.CallApiAsync<IdObj>("/v1/misc/TrainingRecord", RequestMethod.post, trObj);
                var hadError = performPostCall.Item1;
                var idObj = performPostCall.Item2;
                // With success and an id above zero: pending files go to InsertDocumentsV2,
                // otherwise SuccessAndNavigateBack runs straight away. Success without an id, or
                // no success, calls FailedRecord.
                if (hadError)
                {
                    if (idObj != null)
                    {
                        returnId = idObj.Id;
                        if (returnId > 0)
                        {
                            if (fileUploads != null && fileUploads.Count > 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The overlay message changes before the uploads start.
                                    OverlayController.ChangeOverlayText("Linking attached document(s)");
                                });
                                await InsertDocumentsV2();
                            }
                            else
                            {
                                SuccessAndNavigateBack();
                            }
                        }
                    }
                    else
                    {
                        FailedRecord();
                    }
                }
                else
                {
                    FailedRecord();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                FailedRecord();
            }
        }
        /// <summary>
        /// Hides the overlay, shows a translated error and re-enables Save, all queued to the UI
        /// thread. Each caller returns right after calling it.
        /// </summary>
        private void FailedRecord()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (OverlayController != null && OverlayController.IsOverlayVisible())
                {
                    OverlayController.HideOverlay();
                }
                await DisplayAlert(HelperMethods.GetTranslationText("Oops...", DataManager), HelperMethods.GetTranslationText("An error occurred", DataManager), "OK");
                btn_Save.IsEnabled = true;
            });
        }
        /// <summary>
        /// Builds one 120 by 120 tile for an attachment and appends it to sl_Docs on the UI thread,
        /// so the tile appears after this call has returned.
        /// </summary>
        private void AddToStack(FileUpload upload, bool fromFile = false)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var imageContainer = new Grid { HeightRequest = 120, WidthRequest = 120, BackgroundColor = Color.Transparent };
                imageContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                var image = new CachedImageExtended
                {
                    DownsampleToViewSize = true,
                    HeightRequest = 120,
                    WidthRequest = 120,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Aspect = Aspect.AspectFill
                };
                // A preview needs bytes and fromFile false. The stream factory builds a new stream
                // from the bytes each time the image source opens it.
                if (upload.BytesToUpload.Count > 0 && !fromFile)
                {
                    image.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(upload.BytesToUpload.ToArray()); });
                }
                else
                {
                    // Document tile: a smaller fitted icon with a second row holding the file
                    // name, up to two lines. ClassId becomes "<UploadId>_<FileName>", which the
                    // tap handler sends as the file name to request a link.
                    image.HeightRequest = 90;
                    image.Aspect = Aspect.AspectFit;
                    image.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.BookDoc.png");
                    image.ClassId = upload.UploadId.ToString() + "_" + upload.FileName;
                    imageContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    imageContainer.Children.Add(new FontLabel { Text = upload.FileName, FontSize = DataManager.Options.PrimaryTextSize, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, MaxLines = 2 }, 0, 1);
                }
                TapGestureRecognizer tapImageRecognizer = new TapGestureRecognizer();
                image.GestureRecognizers.Add(tapImageRecognizer);
                tapImageRecognizer.Tapped += (sender, e2) =>
                {
                    var cie = (CachedImageExtended)sender;
                    // Preview tiles are never given a ClassId, so tapping them does nothing.
                    if (cie.ClassId == null)
                    {
                        return;
                    }
                    try
                    {
                        // Blocks on the request for the document's link and opens the first value
                        // in the returned dictionary. An empty result or any exception opens
                        // nothing.
                        var task = Task.Run(async () => await this.DataManager.api.CallApiAsync<Dictionary<string, string>>($"/v1/news/AzureUrl?ContainerName=documents&Filename=" + cie.ClassId)).Result.Item2;
                        var uriToOpen = task.Count > 0 ? task.First().Value : "";
                        if (!string.IsNullOrWhiteSpace(uriToOpen))
                        {
                            if (Device.RuntimePlatform == "iOS")
                            {
                                // On iOS, spaces in the link are escaped as %20 before it is
                                // opened.
                                uriToOpen = uriToOpen.Replace(" ", "%20");
                            }
                            Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(uriToOpen);
                        }
                    }
                    catch
                    {
                    }
                };
                var boxview = new BoxView { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = 20 };
                var removeBtn = new Grid { Margin = 5, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, HeightRequest = 20, WidthRequest = 20 };
                removeBtn.Children.Add(new CachedImageExtended { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Cross.png"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center });
                removeBtn.Children.Add(new BoxView { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand });
                TapGestureRecognizer deleteTap = new TapGestureRecognizer();
                deleteTap.Tapped += (sender, e) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Ignores the tap when the tile is gone, when the upload is not one
                        // pending in fileUploads, or while an upload runs.
                        if (sl_Docs == null || !sl_Docs.Children.Contains(imageContainer) || !fileUploads.Contains(upload) || isUploading)
                        {
                            return;
                        }
                        var ans = await DisplayAlert(HelperMethods.GetTranslationText("Notice", DataManager), HelperMethods.GetTranslationText("Are you sure you want to remove this image", DataManager) + "?", HelperMethods.GetTranslationText("Yes", DataManager), HelperMethods.GetTranslationText("Cancel", DataManager));
                        if (!ans)
                        {
                            return;
                        }
                        // Removing the tile and the pending entry together keeps the tile count
                        // and the upload list in step, so InsertDocumentsV2 will not send the
                        // removed file.
                        sl_Docs.Children.Remove(imageContainer);
                        fileUploads.Remove(upload);
                    });
                };
                removeBtn.GestureRecognizers.Add(deleteTap);
                imageContainer.Children.Add(image);
                imageContainer.Children.Add(boxview);
                // The cross appears only for uploads that carry bytes.
                if (upload.BytesToUpload.Count > 0)
                {
                    imageContainer.Children.Add(removeBtn);
                }
                sl_Docs.Children.Add(imageContainer);
            });
        }
        /// <summary>
        /// Mirrors the saved values into the parent's in-memory list instead of reloading it, then
        /// redraws the list, shows the success alert and pops this page.
        /// </summary>
        private void SuccessAndNavigateBack()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (OverlayController != null && OverlayController.IsOverlayVisible())
                {
                    OverlayController.HideOverlay();
                }
                if (tr_TrainingRecordId != null)
                {
                    // When editing, the old entry with the same id is removed before the rebuilt
                    // one is added, so the list holds one copy.
                    t_Parent.l_TrainingRecords.Remove(t_Parent.l_TrainingRecords.FirstOrDefault(f => f.TrainingRecordId == tr_TrainingRecordId.TrainingRecordId));
                }
                // Built from the current form values. Active is 1, ProductId is 0, and a new
                // record takes returnId as its id.
                t_Parent.l_TrainingRecords.Add(new TrainingRecord
                {
                    Active = 1,
                    Description = e_Description.Text,
                    Department = e_Department.Text,
                    Location = e_Location.Text,
                    Comments = e_Comments.Text,
                    CreateDate = tr_TrainingRecordId != null ? tr_TrainingRecordId.CreateDate : DateTime.Now,
                    CreateId = tr_TrainingRecordId != null ? tr_TrainingRecordId.CreateId : DataManager.MultiUser.MultiUserId,
                    AmendDate = (DateTime?)DateTime.Now,
                    AmendId = DataManager.MultiUser.MultiUserId,
                    EndDate = dp_EndDate.Date,
                    MultiUserId = i_CurrentMultiUserId,
                    Outcome = e_Outcome.Text,
                    ProductId = 0,
                    StartDate = dp_StartDate.Date,
                    Supplier = e_Supplier.Text,
                    TrainingRecordId = tr_TrainingRecordId != null ? tr_TrainingRecordId.TrainingRecordId : returnId
                });
                t_Parent.DrawListView(t_Parent.l_TrainingRecords);
                await DisplayAlert(HelperMethods.GetTranslationText("Success", DataManager), HelperMethods.GetTranslationText("Record saved successfully", DataManager), "OK");
                await Navigation.PopAsync();
            });
        }
        /// <summary>
        /// Uploads each attached file in turn, linking it to the saved record through returnId,
        /// which must be set first. Each upload is awaited before the next, and its bytes are
        /// dropped afterwards. The page navigates back after the last one; a failed upload stops
        /// there with the error instead, and Save again uploads the files not yet sent.
        /// </summary>
        private async Task InsertDocumentsV2()
        {
            // Files whose bytes were cleared by an earlier successful upload are skipped, so a
            // retried save sends only the rest.
            foreach (var doc in fileUploads.Where(w => w.BytesToUpload != null))
            {
                // Metadata sent with each file. ItemId ties the document to the training record
                // through returnId.
                var newDoc = new Documents
                {
                    MultiUserId = DataManager.MultiUser.MultiUserId,
                    FileName = doc.FileName,
                    FileExtension = doc.FileExtention,
                    ItemId = returnId,
                    DocumentType = "TrainingRecord",
                    CreateId = DataManager.MultiUser.MultiUserId
                };
                var saveDocumentResult = await MediaController.UploadFileDocApi(DataManager, doc, "documents", newDoc);
                // A null result counts as a failed upload; the files after this one are left
                // pending.
                if (saveDocumentResult == null)
                {
                    FailedRecord();
                    return;
                }
                // Clearing the bytes marks this file as sent for any later retry.
                doc.BytesToUpload = null;
            }
            // Reached once every remaining file has uploaded, or straight away when none had
            // bytes.
            SuccessAndNavigateBack();
        }
    }
}
