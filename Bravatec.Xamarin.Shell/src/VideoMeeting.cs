/*
 * Builds a page that creates, edits or shows a single video call, and that can also cancel it,
 * join it or add it to a device calendar. The constructor looks at the VideoCall passed in and at
 * the current user, and from those builds either the editable form or the read-only form. It then
 * waits on the API for the user directory and the call's invitees, and AddRecipient turns each
 * invitee into a row backed by the shared l_Attendees list. Send Invite and Cancel Call send the
 * form to the API and then patch the Events object passed in, setting its VideoCallChange flag.
 * Join and Add To Calendar are built only after the invitees are loaded, because who sees them
 * depends on l_Attendees.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.DeviceInfo;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// All page state lives in fields shared by the two form builders, the loaders and the
    /// recipient handlers. When the read-only form is built, the time pickers, btn_Invite,
    /// acp_Picker and bv_KeyboardPlaceholder stay null. The handlers that use them are therefore
    /// either wired only in the editable form or check btn_Invite for null.
    /// </summary>
    public class VideoMeeting : MenuContainerPage
    {

        DataManager dm;

        /// <summary>
        /// Attendees chosen for the call, with no duplicate Ids (AddRecipient rejects repeats).
        /// Each entry has a matching row in sl_Recipients whose ClassId is Type-Id. The Id values
        /// are what the invite request sends.
        /// </summary>
        readonly List<Recipient> l_Attendees = new List<Recipient>();

        CustomEntry e_VideoCallName;
        DatePickerExtended dp_VideoStartTime, dp_VideoEndTime;
        TimePickerExtended tp_VideoStartTime, tp_VideoEndTime;
        TimePicker tp_VideoStartTimeIOS, tp_VideoEndTimeIOS;

        AutoCompletePickerAmended acp_Picker;
        /// <summary>
        /// Latest search text of three or more characters. GetValidRecipients compares its query
        /// against this before calling the API.
        /// </summary>
        string s_RecipientSearch;

        ActivityIndicator ai_Recipient;
        ScrollView sv_RecipientsScroller;
        StackLayout sl_Recipients;

        BackgroundButton btn_Invite, btn_AddToCalendar, btn_Join;

        /// <summary>
        /// The call being viewed or edited; null means a new call is being created. A successful
        /// edit, a cancellation or a fetched URL updates this object in place.
        /// </summary>
        VideoCall ex_VideoCall;

        Grid g_Body;

        /// <summary>
        /// In the read-only form this holds the title and dates. In the editable form of an
        /// existing call it is an empty row-3 stack. For a new call it stays null, which stops
        /// AddJoinAndCalendarInvite from attaching any buttons.
        /// </summary>
        StackLayout sl_Details;

        List<MultiUser> allMuids = new List<MultiUser>();

        /// <summary>
        /// NewCall is true only when no VideoCall was passed. Editable is true for new calls, and
        /// for existing calls only when the current user created the call, it starts more than ten
        /// minutes from now and it isn't cancelled.
        /// </summary>
        bool Editable = false, NewCall = false;

        /// <summary>
        /// Set when the Android time handler moves a picked time onto a quarter hour, so that one
        /// notice can be shown and the flag cleared.
        /// </summary>
        bool b_TimePickedIntervalChanged = false;

        /// <summary>
        /// Events object from the caller. Successful edits, creations and cancellations change its
        /// lists in memory and set VideoCallChange.
        /// </summary>
        Events ev_Events;
        /// <summary>
        /// Maps a user id to the suggestion text shown by the search picker. It is rebuilt from
        /// scratch for every search result, and key -1 is used for the no-match entry.
        /// </summary>
        Dictionary<int, string> recipientDictionary = new Dictionary<int, string>();

        /// <summary>
        /// A 400-unit spacer in the recipient-list row. It is visible only while the search entry
        /// has focus, which makes the star row taller so the page can scroll further.
        /// </summary>
        BoxView bv_KeyboardPlaceholder;

        FontLabel lbl_CantFind;

        /// <summary>
        /// Looked up each time Join is tapped. A null result means no native browser is launched.
        /// </summary>
        INativeBrowserService service;

        /// <summary>
        /// Builds the whole page synchronously. The loaders called at the end wait on their API
        /// results, so attendee rows are already queued on the main thread when the constructor
        /// returns.
        /// </summary>
        public VideoMeeting(DataManager dataManager, VideoCall existingVideoCall, Events ev) : base(false)
        {
            // Back button and navigation bar follow the shared DataManager options.
            NavigationPage.SetHasBackButton(this, dataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);

            dm = dataManager;
            // ai_Recipient is shown only while a recipient search runs. It starts hidden, and only
            // the editable form adds it to the grid.
            ai_Recipient = new ActivityIndicator { Color = Color.Gray };
            ai_Recipient.HorizontalOptions = LayoutOptions.Center;
            ai_Recipient.VerticalOptions = LayoutOptions.Center;
            ai_Recipient.IsRunning = false;
            ai_Recipient.IsVisible = false;

            ev_Events = ev;

            ex_VideoCall = existingVideoCall;

            // Example: an existing call created by the current user that starts at 14:00 is
            // editable at 13:45 but not at 13:55, because Start_Date must be later than now plus
            // ten minutes. A new call (null) is always editable.
            Editable = existingVideoCall != null ? existingVideoCall != null && existingVideoCall.Created_By_Id == dataManager.MultiUser.MultiUserId && existingVideoCall.Start_Date > DateTime.Now.AddMinutes(10) && !ex_VideoCall.Cancelled : true;

            NewCall = ex_VideoCall == null;

            Title = "New call";
            // An existing call shows its own title, or Cancelled when it has been cancelled,
            // instead of the default New call.
            if (!NewCall){
                if (ex_VideoCall.Cancelled)
                    Title = "Cancelled";
                else
                    Title = ex_VideoCall.Title;
            }

            ScrollView sv_Main = new ScrollView();
            sv_Main.BackgroundColor = Color.White;

            g_Body = new Grid() { Padding = 0, RowSpacing = 0, BackgroundColor = Color.White };

            // Both builders add their rows to g_Body and create sl_Recipients and
            // sv_RecipientsScroller. The loaders below need those, so the form must be built
            // before loading starts.
            if (NewCall || Editable)
                FormForCreationAndEditing();
            else
                ReadOnlyForm();

            sv_Main.Content = g_Body;
            Content = sv_Main;

            // When the cached user list is empty, the full directory is loaded first, because
            // GetInvitees resolves invitee names from dm.l_AllMuIds. Otherwise an existing call
            // loads its invitees at once, and a new call only removes the loading spinner.
            if (dm.l_AllMuIds.Count == 0)
                GetAllUsers();
            else if (!NewCall)
                GetInvitees();
            else
                Device.BeginInvokeOnMainThread(() => RemoveIndicator());
        }

        #region Form Layout
        /// <summary>
        /// Builds the seven-row layout used for new calls and for calls the current user may still
        /// edit. The rows are title, start, end, details (existing calls only), recipient search,
        /// recipient list and action buttons. Dates and times are enabled only for new calls, so
        /// editing an existing call changes its attendees alone. The Send Invite handler checks all
        /// values and sends them.
        /// </summary>
        void FormForCreationAndEditing()
        {
            // Row indices used below: 0 title, 1 start, 2 end, 3 details, 4 search, 5 recipient
            // list (takes the remaining height), 6 buttons.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            Grid g_Title = new Grid
            {
                HeightRequest = 60,
                Padding = new Thickness(0, 5),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            g_Title.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            g_Title.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            CachedImageExtended i_CallPic = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_edit.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = 5,
            };

            Frame f_CallPic = new Frame
            {
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                HorizontalOptions = LayoutOptions.Start,
                CornerRadius = 5,
                WidthRequest = 50,
                IsClippedToBounds = true,
                HeightRequest = 60,
                Content = i_CallPic,
                HasShadow = false,
                Margin = new Thickness(5, 5, 2, 5)

            };
            g_Title.Children.Add(f_CallPic);

            // Title entry limited to 40 characters. An existing call's title is shown here, but it
            // is covered below so it can't be edited.
            e_VideoCallName = new CustomEntry
            {
                BackgroundColor = NewCall ? Color.White : Color.FromHex("FAFAFA"),
                TextColor = dm.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = dm.Options.PlaceholderTextColour,
                Placeholder = HelperMethods.GetTranslationText("Video Title", dm),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                FontSize = 16,
                Margin = new Thickness(5, 0, 5, 0),
                MaxLength = 40,
                Text = ex_VideoCall?.Title != null ? ex_VideoCall?.Title : "",
                AutomationId = "evnts_VideoMeeting_NameEntry"
            };
            // Any change to the title re-enables Send Invite when the page is editable.
            e_VideoCallName.TextChanged += SendInviteButtonEnabled;
            g_Title.Children.Add(e_VideoCallName, 1, 0);
            // This transparent BoxView goes into the same cell after the entry, so it lies on top
            // of the entry and takes its taps, which leaves an existing call's title read-only.
            if (!NewCall)
                g_Title.Children.Add(new BoxView { BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand }, 1, 0);

            g_Body.Children.Add(g_Title);


            // Added without a row, so it goes into row 0, and VerticalOptions End puts the border
            // under the title.
            BoxView bv_TitleBorder = new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("EDEDED"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5, 5, 5, 0), VerticalOptions = LayoutOptions.End };
            g_Body.Children.Add(bv_TitleBorder);

            Grid g_StartDate = new Grid
            {
                HeightRequest = 60,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            g_StartDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            g_StartDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_StartDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110, GridUnitType.Absolute) });

            CachedImageExtended i_Start = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_event.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = 10,
            };

            Frame f_Start = new Frame
            {
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                HorizontalOptions = LayoutOptions.Start,
                CornerRadius = 5,
                HeightRequest = 60,
                Content = i_Start,
                HasShadow = false,
                Margin = new Thickness(5, 5, 2, 5)
            };
            g_StartDate.Children.Add(f_Start);

            // Start date may range from today to two years ahead. It defaults to the existing
            // call's start date, or to today for a new call.
            dp_VideoStartTime = new DatePickerExtended
            {
                BackgroundColor = (Device.RuntimePlatform.Equals("iOS") ? (AppInfo.RequestedTheme == AppTheme.Dark ? Color.FromHex("686868") : Color.White) : Color.FromHex("F2F2F2")),
                TextColor = (Device.RuntimePlatform.Equals("iOS") && AppInfo.RequestedTheme == AppTheme.Dark ? Color.White : Color.Black),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Date = ex_VideoCall?.Start_Date == null ? DateTime.Now.Date : ex_VideoCall.Start_Date.Date,
                Format = "dd/MM/yyyy",
                MaximumDate = DateTime.Now.Date.AddYears(2),
                FontSize = 15,
                MinimumDate = DateTime.Now.Date,
                Margin = new Thickness(0, 0),
                AutomationId = "evnts_VideoMeeting_StartDatePicker",
            };
            dp_VideoStartTime.DateSelected += SendInviteButtonEnabled;

            // The frame is enabled only for new calls, which disables the picker inside it for
            // existing calls.
            Frame dp_VideoStartTimeFrame = new Frame
            {
                IsEnabled = NewCall,
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                CornerRadius = 5,
                Content = dp_VideoStartTime,
                HasShadow = false,
                Margin = new Thickness(5, 5, 2, 5)
            };
            g_StartDate.Children.Add(dp_VideoStartTimeFrame, 1, 0);

            // For a new call the time still carries the seconds from DateTime.Now; the invite
            // handler strips them when it builds the start.
            tp_VideoStartTime = new TimePickerExtended()
            {
                HeightRequest = 40,
                BackgroundColor = (Device.RuntimePlatform.Equals("iOS") ? (AppInfo.RequestedTheme == AppTheme.Dark ? Color.FromHex("686868") : Color.White) : Color.FromHex("F2F2F2")),
                TextColor = Color.Black,
                PlaceholderTextColor = Color.Black,
                Time = ex_VideoCall?.Start_Date == null ? DateTime.Now.TimeOfDay : ex_VideoCall.Start_Date.TimeOfDay,
                Margin = new Thickness(0, 0),
                FontSize = 15,
                AutomationId = "evnts_VideoMeeting_StartTimePicker",
            };
            // Focusing the time picker counts as a change for enabling Send Invite.
            tp_VideoStartTime.Focused += SendInviteButtonEnabled;

            Frame tp_VideoStartTimeFrame = new Frame
            {
                IsEnabled = NewCall,
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                CornerRadius = 5,
                Content = tp_VideoStartTime,
                HasShadow = false,
                Margin = new Thickness(2, 5, 5, 5)
            };
            g_StartDate.Children.Add(tp_VideoStartTimeFrame, 2, 0);

            g_Body.Children.Add(g_StartDate, 0, 1);

            Grid g_EndDate = new Grid
            {
                HeightRequest = 60,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            g_EndDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
            g_EndDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            g_EndDate.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(110, GridUnitType.Absolute) });

            CachedImageExtended i_EndDate = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_arrow.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = 10,
            };

            g_EndDate.Children.Add(i_EndDate);

            // End date defaults to today for a new call. The quarter-hour loop below may move it
            // to the next day.
            dp_VideoEndTime = new DatePickerExtended
            {
                BackgroundColor = (Device.RuntimePlatform.Equals("iOS") ? (AppInfo.RequestedTheme == AppTheme.Dark ? Color.FromHex("686868") : Color.White) : Color.FromHex("F2F2F2")),
                TextColor = (Device.RuntimePlatform.Equals("iOS") && AppInfo.RequestedTheme == AppTheme.Dark ? Color.White : Color.Black),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Date = ex_VideoCall?.End_Date == null ? DateTime.Now.Date : ex_VideoCall.End_Date,
                Format = "dd/MM/yyyy",
                MaximumDate = DateTime.Now.Date.AddYears(2),
                FontSize = 15,
                MinimumDate = DateTime.Now.Date,
                Margin = new Thickness(0, 0),
                AutomationId = "evnts_VideoMeeting_EndDatePicker",
            };
            dp_VideoEndTime.DateSelected += SendInviteButtonEnabled;

            Frame dp_VideoEndTimeFrame = new Frame
            {
                IsEnabled = NewCall,
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                CornerRadius = 5,
                Content = dp_VideoEndTime,
                HasShadow = false,
                Margin = new Thickness(5, 5, 2, 5)
            };
            g_EndDate.Children.Add(dp_VideoEndTimeFrame, 1, 0);


            tp_VideoEndTime = new TimePickerExtended()
            {
                HeightRequest = 40,
                Time = ex_VideoCall?.End_Date == null ? DateTime.Now.TimeOfDay : ex_VideoCall.End_Date.TimeOfDay,
                BackgroundColor = (Device.RuntimePlatform.Equals("iOS") ? (AppInfo.RequestedTheme == AppTheme.Dark ? Color.FromHex("686868") : Color.White) : Color.FromHex("F2F2F2")),
                TextColor = dm.Options.DarkText,
                Margin = new Thickness(0, 0),
                FontSize = 15,
                AutomationId = "evnts_VideoMeeting_EndTimePicker",
            };
            tp_VideoEndTime.Focused += SendInviteButtonEnabled;

            // Only a new call gets a computed default time; an existing call keeps its stored
            // times.
            if (ex_VideoCall == null)
            {
                // Make default time the next 00, 15, 30 or 45 minutes + 15 minutes from now
                List<int> l_100hs = new List<int>() { 0, 15, 30, 45 };

                // Only the start picker's minutes are tested, and the end picker is advanced in
                // step so both stay aligned. Seconds are ignored, so 10:15:30 already counts as on
                // a quarter. Near midnight, AddMinutesWithinDay turns 23:59 plus one minute into
                // 00:00 and moves both dates to the next day.
                while (!l_100hs.Contains(tp_VideoStartTime.Time.Minutes))
                {
                    tp_VideoStartTime.Time = AddMinutesWithinDay(dp_VideoStartTime, tp_VideoStartTime.Time, 1);
                    tp_VideoEndTime.Time = AddMinutesWithinDay(dp_VideoEndTime, tp_VideoEndTime.Time, 1);
                }

                // With the clock at 10:07 the loop leaves both times at 10:15, and this step makes
                // the end 10:30.
                tp_VideoEndTime.Time = AddMinutesWithinDay(dp_VideoEndTime, tp_VideoEndTime.Time, 15);
            }

            Frame tp_VideoEndTimeFrame = new Frame
            {
                IsEnabled = NewCall,
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                CornerRadius = 5,
                Content = tp_VideoEndTime,
                HasShadow = false,
                Margin = new Thickness(2, 5, 5, 5)
            };
            g_EndDate.Children.Add(tp_VideoEndTimeFrame, 2, 0);
            // An existing call gets row 3 for sl_Details, which AddJoinAndCalendarInvite may later
            // fill with Join and Add To Calendar buttons.
            if (!NewCall)
            {
                sl_Details = new StackLayout { BackgroundColor = Color.Transparent };
                g_Body.Children.Add(sl_Details, 0, 3);
                g_Body.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("EDEDED"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5, 5, 5, 0), VerticalOptions = LayoutOptions.End }, 0, 3);
            }

            // The start and end rows share their cells with border BoxViews, which VerticalOptions
            // End places at the bottom of each cell.
            g_Body.Children.Add(g_EndDate, 0, 2);
            g_Body.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("EDEDED"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5, 5, 5, 0), VerticalOptions = LayoutOptions.End }, 0, 2);

            Frame f_Invitees = new Frame
            {
                BackgroundColor = Color.FromHex("EDEDED"),
                Padding = 1,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Start,
                IsClippedToBounds = true,
                HeightRequest = 30,
                CornerRadius = 5,
                HasShadow = false,
                Margin = new Thickness(5, 10, 2, 35)
            };
            f_Invitees.Content = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_role.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                WidthRequest = 30,
                Margin = 5,
                Aspect = Aspect.AspectFit
            };

            g_Body.Children.Add(f_Invitees, 0, 4);

            lbl_CantFind = new FontLabel
            {
                Text = "Can't find recipient?",
                TextColor = Color.DarkGray,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(60, 0, 5, 5),
                AutomationId = "evnts_VideoMeeting_CantFindRecipientLbl"
            };
            g_Body.Children.Add(lbl_CantFind, 0, 4);
            // Opens SearchList with the Ids already chosen and a reference to this page.
            // AddRecipient and RemoveRecipient are internal, so other classes in the assembly can
            // call them.
            lbl_CantFind.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(sender => Navigation.PushAsync(new SearchList(dm, l_Attendees.Select(s => s.Id).ToList(), null, this))) });

            g_Body.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = Color.FromHex("EDEDED"), HorizontalOptions = LayoutOptions.FillAndExpand, Margin = new Thickness(5, 5, 5, 0), VerticalOptions = LayoutOptions.End }, 0, 4);

            bv_KeyboardPlaceholder = new BoxView
            {
                IsVisible = false,
                ClassId = "KeyboardPlaceholder",
                HeightRequest = 400,
                BackgroundColor = Color.Transparent
            };
            g_Body.Children.Add(bv_KeyboardPlaceholder, 0, 5);

            // Holds one Grid per attendee. RemoveRecipient casts every child to Grid, so only Grid
            // rows may be added here.
            sl_Recipients = new StackLayout
            {
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 2),
                Spacing = 2
            };

            sv_RecipientsScroller = new ScrollView { Orientation = ScrollOrientation.Vertical, Padding = 0, Margin = new Thickness(10, 5, 10, 10), Content = sl_Recipients };
            g_Body.Children.Add(sv_RecipientsScroller, 0, 5);

            // Loading spinner for the recipient list. It is added before ai_Recipient, so
            // RemoveIndicator, which removes the first ActivityIndicator in g_Body, takes this one
            // and leaves the search indicator in place.
            g_Body.Children.Add(new ActivityIndicator { Color = Color.Gray, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsVisible = true, IsRunning = true }, 0, 5);

            // The search entry is enabled only on an editable page. It spans row 4 with a left
            // margin of 60, which keeps the invitees icon visible.
            acp_Picker = new AutoCompletePickerAmended(dm.Options, true, null, "Start typing... (find first name or surname)")
            {
                IsEnabled = Editable,
                IsVisible = true,
                BackgroundColor = Color.White,
                Margin = new Thickness(60, 10, 5, 5),
                VerticalOptions = LayoutOptions.Start,
                AutomationId = "evnts_VideoMeeting_RecipientSearch"
            };
            g_Body.Children.Add(acp_Picker, 0, 1, 4, 5);
            acp_Picker.TextChanged += Acp_Picker_TextChanged;
            acp_Picker.ItemSelected += Acp_Picker_ItemSelected;
            // Focus and unfocus share one handler, which reads b_Focus to show or hide the spacer.
            acp_Picker.IsEntryFocused += Acp_Picker_Focused;
            acp_Picker.IsEntryUnFocused += Acp_Picker_Focused;

            // The search indicator sits centred over row 4, where results appear.
            g_Body.Children.Add(ai_Recipient, 0, 4);

            Grid buttonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 5),
            };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            BackgroundButton btn_Discard = new BackgroundButton { Text = HelperMethods.GetTranslationText("Discard", dm) };
            btn_Discard.BackgroundColor = dm.Options.LightGrey;
            btn_Discard.TextColor = dm.Options.DarkText;
            btn_Discard.FontSize = 15;
            btn_Discard.CornerRadius = 5;
            btn_Discard.AutomationId = "evnts_VideoMeeting_DiscardBtn";
            // For an existing call the left button cancels the call instead of discarding it. It
            // stays disabled when the call is already cancelled.
            if (!NewCall)
            {
                btn_Discard.Text = HelperMethods.GetTranslationText("Cancel Call", dm);
                if (ex_VideoCall.Cancelled)
                    btn_Discard.IsEnabled = false;
            }

            buttonGrid.Children.Add(btn_Discard);

            btn_Discard.Clicked += async (sender, e) =>
            {
                // The dialog title is built from the button text, e.g. Cancel Call Video Meeting?
                // for an existing call.
                bool confirmed = await DisplayAlert($"{btn_Discard.Text} Video Meeting?", "Are you sure?", "Continue", "Cancel");
                if (!confirmed)
                    return;

                // A new call is discarded, and an existing call is cancelled.
                if (NewCall)
                    await Navigation.PopAsync();
                else
                {
                    // Disabled before the request so a second tap can't send it again.
                    btn_Discard.IsEnabled = false;
                    (bool success, IdObj JustIdObj) = Task.Run(async () => await dm.api.CallApiAsync<IdObj>($"/v1/misc/GenericBit?ParentId={ex_VideoCall.Id}&TableId=17&KeyId=1477&Active=true", RequestMethod.Put)).Result;
                    if (success)
                    {
                        // Only a positive Id in the response counts as a cancellation. Anything
                        // else re-enables the button and shows an error.
                        if (JustIdObj != null && JustIdObj?.Id > 0)
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // The shared Events object, its matching event row and
                                // ex_VideoCall are all updated in memory rather than reloaded from
                                // the API.
                                ev_Events.VideoCallChange = true;
                                Events_View ev_Vc = ev_Events.l_AllEvents.FirstOrDefault(f => f.VideoCallId == ex_VideoCall.Id);
                                if (ev_Vc != null)
                                    ev_Vc.Cancelled = 1;

                                ex_VideoCall.Cancelled = true;
                                ex_VideoCall.Cancelled_Date = DateTime.Now;

                                await DisplayAlert("Cancelled", "Your meeting has been cancelled successfully", "OK");
                                await Navigation.PopAsync();
                            });
                        else
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                btn_Discard.IsEnabled = true;
                                DisplayAlert("Oops!", "Something went wrong. Please try again", "OK");
                            });
                    }
                }

            };

            btn_Invite = new BackgroundButton { Text = HelperMethods.GetTranslationText("Send Invite", dm) };
            btn_Invite.BackgroundColor = dm.Options.Primary;
            btn_Invite.TextColor = Color.White;
            btn_Invite.FontSize = 15;
            btn_Invite.CornerRadius = 5;
            btn_Invite.AutomationId = "evnts_VideoMeeting_InviteBtn";
            if (!NewCall)
                btn_Invite.Text = HelperMethods.GetTranslationText("Edit Invitees", dm);

            buttonGrid.Children.Add(btn_Invite, 1, 0);

            btn_Invite.Clicked += (sender, e) =>
                                  {
                                      if (string.IsNullOrWhiteSpace(e_VideoCallName.Text))
                                      {
                                          DisplayAlert("Title", "No title given", "OK");
                                          return;
                                      }

                                      // Combines the picked date and time and removes seconds and
                                      // milliseconds, so a time of 10:15:42.300 on the picked day
                                      // becomes 10:15:00.
                                      DateTime start = dp_VideoStartTime.Date.Add(tp_VideoStartTime.Time).AddSeconds(-tp_VideoStartTime.Time.Seconds).AddMilliseconds(-tp_VideoStartTime.Time.Milliseconds);
                                      DateTime end = dp_VideoEndTime.Date.Add(tp_VideoEndTime.Time).AddSeconds(-tp_VideoStartTime.Time.Seconds).AddMilliseconds(-tp_VideoStartTime.Time.Milliseconds);
                                      // Only the calendar dates are compared here. The time-of-day
                                      // order is checked further down, and only when both fall on
                                      // the same day.
                                      if (start.Date > end.Date)
                                      {
                                          DisplayAlert("Dates", "End date must be set after the Start date", "OK");
                                          return;
                                      }

                                      // Rejects a start earlier today. TotalMinutes counts seconds
                                      // as a fraction, so a 10:15 start is already rejected at
                                      // 10:15:30 (615 is less than 615.5).
                                      if (start.Date == DateTime.Now.Date && start.TimeOfDay.TotalMinutes < DateTime.Now.TimeOfDay.TotalMinutes)
                                      {
                                          DisplayAlert("Start Time", "Start time must be set in the future", "OK");
                                          return;
                                      }

                                      if (start.Date == end.Date)
                                      {
                                          // An end equal to the start is rejected as well as an
                                          // earlier one.
                                          if (start.TimeOfDay.TotalMinutes >= end.TimeOfDay.TotalMinutes)
                                          {
                                              DisplayAlert("Time", "End time must be set after the Start time", "OK");
                                              return;
                                          }
                                      }

                                      // Checked last, so title and time errors are reported before
                                      // a missing attendee.
                                      if (l_Attendees.Count == 0)
                                      {
                                          DisplayAlert("No attendees", "No attendees at present", "OK");
                                          return;
                                      }


                                      // Disabled and relabelled while the request runs. Id is set
                                      // only for an existing call.
                                      btn_Invite.IsEnabled = false;

                                      int? Id = null;
                                      if (!NewCall)
                                      {
                                          btn_Invite.Text = "Editing Call";
                                          Id = ex_VideoCall.Id;
                                      }
                                      else
                                          btn_Invite.Text = "Creating Call";

                                      // The request runs inside a main-thread lambda, so the
                                      // alerts and navigation below can be called directly.
                                      // Exceptions thrown inside are caught at the end of this
                                      // lambda.
                                      Device.BeginInvokeOnMainThread(async () =>
                                                                     {
                                                                         try
                                                                         {
                                                                             // Attendees are reduced to their Ids. Id is null for
                                                                             // a new call and holds the call's Id for an edit.
                                                                             VideoCallMeeting JustVideoCallMeeting = new VideoCallMeeting { Start_Date = start, End_Date = end, Title = e_VideoCallName.Text, l_Attendees = l_Attendees.Select(t => t.Id).ToList(), Id = NewCall ? null : Id};
                                                                             (bool Success, bool CreatedOk) = await dm.api.CallApiAsync<bool>("/v1/events/VideoMeeting", RequestMethod.Put, JustVideoCallMeeting);
                                                                             // Both the request result and the returned bool must
                                                                             // be true. Otherwise a generic error is shown and
                                                                             // the page stays open.
                                                                             if (Success & CreatedOk)
                                                                             {
                                                                                 // A non-null Id means an existing call was edited:
                                                                                 // the matching event row and ex_VideoCall are
                                                                                 // updated locally before the page is popped.
                                                                                 if (Id != null)
                                                                                 {
                                                                                     await DisplayAlert("Success", "Your call has been updated successfully", "OK");
                                                                                     ev_Events.VideoCallChange = true;
                                                                                     Events_View ev_Vc = ev_Events.l_AllEvents.FirstOrDefault(f => f.VideoCallId == ex_VideoCall.Id);
                                                                                     if (ev_Vc != null)
                                                                                     {
                                                                                         ev_Vc.CourseName = e_VideoCallName.Text;
                                                                                         ev_Vc.EventDate = start;
                                                                                         // StartDate holds the text form of the date, as
                                                                                         // two-digit day, month and year.
                                                                                         ev_Vc.StartDate = start.ToString("dd/MM/yy");
                                                                                         ev_Vc.EventEndDate = end;
                                                                                     }

                                                                                     ex_VideoCall.Start_Date = start;
                                                                                     ex_VideoCall.End_Date = end;
                                                                                     ex_VideoCall.Title = e_VideoCallName.Text;
                                                                                     await Navigation.PopAsync();
                                                                                 }
                                                                                 else
                                                                                 {
                                                                                     await DisplayAlert("Success", "Your call has been created successfully", "OK");
                                                                                     ev_Events.VideoCallChange = true;
                                                                                     // The create response is only a bool and carries no
                                                                                     // Id. So the call list is fetched again by posting a
                                                                                     // VideoCallType entry carrying the current user's
                                                                                     // id, and the new call's Id is taken from that list.
                                                                                     List<VideoCallType> calls = new List<VideoCallType> { new VideoCallType { Type = 2, Id = dm.MultiUser.MultiUserId } };
                                                                                     (bool Success_VideoCalls, List<VideoCall> l_VideoCalls) = await dm.api.CallApiAsync<List<VideoCall>>($"/v1/events/VideoCalls", RequestMethod.Post, calls);
                                                                                     if (Success_VideoCalls)
                                                                                     {
                                                                                         ev_Events.l_VideoCalls = l_VideoCalls;

                                                                                         // OrderBy on a bool puts false before true and keeps
                                                                                         // list order within each group. LastOrDefault
                                                                                         // therefore returns the last listed call created by
                                                                                         // the current user, or the last call overall if none
                                                                                         // was. That call's Id and creator fill the new
                                                                                         // Events_View row.
                                                                                         VideoCall x_VideoCall = ev_Events.l_VideoCalls.OrderBy(o => o.Created_By_Id == dm.MultiUser.MultiUserId).LastOrDefault();
                                                                                         if (x_VideoCall != null)
                                                                                             ev_Events.l_AllEvents.Add(
                                                                                                                       new Events_View
                                                                                                                       {
                                                                                                                           Cancelled = 0,
                                                                                                                           CourseName = e_VideoCallName.Text,
                                                                                                                           EventDate = start,
                                                                                                                           StartDate = start.ToString("dd/MM/yy"),
                                                                                                                           EventEndDate = end,
                                                                                                                           VenueName = "Video Call",
                                                                                                                           CourseType = "Video Call",
                                                                                                                           EventCourseActive = 1,
                                                                                                                           VideoCallId = x_VideoCall.Id,
                                                                                                                           Organiser = x_VideoCall.Created_By,
                                                                                                                           EventCourseId = -2
                                                                                                                       });

                                                                                         // The page is popped only after the refreshed list
                                                                                         // arrives. If that fetch fails, the page stays open.
                                                                                         Device.BeginInvokeOnMainThread(() => Navigation.PopAsync());
                                                                                     }
                                                                                 }
                                                                             }
                                                                             else
                                                                             {
                                                                                 await DisplayAlert("Oops!", "Something went wrong", "OK");
                                                                                 return;
                                                                             }
                                                                         }
                                                                         catch (Exception ex)
                                                                         {
                                                                             try
                                                                             {
                                                                                 // Pulls the server text out of a message shaped like
                                                                                 // {"Message":"Bad date"}. The start is 10 characters
                                                                                 // after Message, which skips the colon and quotes,
                                                                                 // and the last two characters (quote and brace) are
                                                                                 // dropped, leaving Bad date.
                                                                                 string actual_ErrorMessage = ex.Message.Substring(ex.Message.IndexOf("Message") + 10);
                                                                                 actual_ErrorMessage = actual_ErrorMessage.Substring(0, actual_ErrorMessage.Length - 2);

                                                                                 await DisplayAlert("Oops!", actual_ErrorMessage, "OK");
                                                                             }
                                                                             catch
                                                                             {
                                                                                 // Any failure while cutting the message apart, such
                                                                                 // as text too short for the substrings, falls back
                                                                                 // to the generic alert.
                                                                                 await DisplayAlert("Oops!", "Something went wrong", "OK");
                                                                             }
                                                                         }
                                                                     });
                                  };

            g_Body.Children.Add(buttonGrid, 0, 6);


            // Only Android time pickers get the quarter-hour snapping handler. On other platforms
            // any minute can be picked.
            if (Device.RuntimePlatform == "Android" && tp_VideoStartTime != null)
            {
                tp_VideoStartTime.PropertyChanged += StartTimePicker_PropertyChanged;
                tp_VideoEndTime.PropertyChanged += StartTimePicker_PropertyChanged;
            }

        }

        /// <summary>
        /// Adds minutes to a time of day and keeps the result under 24 hours by moving the given
        /// date picker forward by whole days. For example, 23:59 plus 1 minute gives 1.00:00, so
        /// the picker's date advances one day and 00:00 is returned.
        /// </summary>
        TimeSpan AddMinutesWithinDay(DatePickerExtended datePicker, TimeSpan time, int minutes)
        {
            TimeSpan result = time + TimeSpan.FromMinutes(minutes);
            if (result.Days > 0)
            {
                datePicker.Date = datePicker.Date.AddDays(result.Days);
                result = result - TimeSpan.FromDays(result.Days);
            }
            return result;
        }

        /// <summary>
        /// Shows the keyboard spacer while the search entry has focus and hides it otherwise.
        /// </summary>
        void Acp_Picker_Focused(object sender, AutoCompleteFocusEventArgs e)
            {
                if (e.b_Focus)
                    bv_KeyboardPlaceholder.IsVisible = true;
                else
                    bv_KeyboardPlaceholder.IsVisible = false;
            }

        /// <summary>
        /// Builds a three-row view for calls the user can't edit: a details stack with title and
        /// dates, an Attendees label, and the scrollable recipient list with its loading spinner.
        /// It reads ex_VideoCall directly, so it is used only when a call was passed in.
        /// AddRecipient gives its rows no remove target because Editable is false.
        /// </summary>
        void ReadOnlyForm()
        {
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            //Details
            sl_Details = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(15),
                Spacing = 10
            };
            sl_Details.Children.Add(new FontLabel
            {
                Text = ex_VideoCall.Title,
                TextColor = dm.Options.Secondary,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = 22,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 15)
            });

            sl_Details.Children.Add(new FontLabel
            {
                Text = "Start",
                TextColor = Color.LightGray,
                FontFamily = dm.Options.TextFamily,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            });
            // dd MMM yyyy, HH:mm gives a 24-hour time and an abbreviated month name.
            sl_Details.Children.Add(new FontLabel
            {
                Text = ex_VideoCall.Start_Date.ToString("dd MMM yyyy, HH:mm"),
                TextColor = dm.Options.Secondary,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 15)
            });

            sl_Details.Children.Add(new FontLabel
            {
                Text = "End",
                TextColor = Color.LightGray,
                FontFamily = dm.Options.TextFamily,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            });
            sl_Details.Children.Add(new FontLabel
            {
                Text = ex_VideoCall.End_Date.ToString("dd MMM yyyy, HH:mm"),
                TextColor = dm.Options.Secondary,
                FontFamily = dm.Options.TextFamilyBold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 15)
            });
            // Added without a row index, so the details stack takes row 0;
            // AddJoinAndCalendarInvite may append buttons to it later.
            g_Body.Children.Add(sl_Details);

            g_Body.Children.Add(new FontLabel
            {
                Margin = new Thickness(15, 10),
                Text = "Attendees",
                TextColor = Color.LightGray,
                FontFamily = dm.Options.TextFamily,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            }, 0, 1);


            sl_Recipients = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 2),
                Spacing = 2
            };

            sv_RecipientsScroller = new ScrollView { Orientation = ScrollOrientation.Vertical, Padding = 0, Margin = new Thickness(10, 5, 10, 10), Content = sl_Recipients };
            g_Body.Children.Add(sv_RecipientsScroller, 0, 2);

            // The only ActivityIndicator in this layout, so RemoveIndicator removes this one once
            // the invitees have loaded.
            g_Body.Children.Add(new ActivityIndicator { Color = Color.Gray, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, IsVisible = true, IsRunning = true }, 0, 2);
        }
        #endregion

        #region Call Buttons

        /// <summary>
        /// Builds the Join and Add To Calendar buttons for an existing call and appends them to
        /// sl_Details. GetInvitees calls it after queuing the attendee rows, because both
        /// visibility rules check whether the current user is the creator or in l_Attendees.
        /// </summary>
        void AddJoinAndCalendarInvite()
        {
            Grid buttonGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 5),
                ColumnSpacing = 10
            };
            // Starts with one 3-star column. When Join is shown, a 1-star column is inserted
            // before it, giving Join a quarter of the width and the calendar button three
            // quarters.
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            // A participant may join from ten minutes before Start_Date until End_Date, unless the
            // call is cancelled. For a 14:00 to 15:00 call that means after 13:50 and before
            // 15:00.
            bool JustJoin = ex_VideoCall != null && (ex_VideoCall.Created_By_Id == dm.MultiUser.MultiUserId || l_Attendees.Any(a => a.Id == dm.MultiUser.MultiUserId)) && ex_VideoCall.Start_Date < DateTime.Now.AddMinutes(10) && ex_VideoCall.End_Date > DateTime.Now && !ex_VideoCall.Cancelled;
            // The calendar button shows only while the start is still ahead. Between 13:50 and
            // 14:00 in the example above, both buttons appear side by side.
            bool Invitee = ex_VideoCall != null && (ex_VideoCall.Created_By_Id == dm.MultiUser.MultiUserId || l_Attendees.Any(a => a.Id == dm.MultiUser.MultiUserId)) && ex_VideoCall.Start_Date > DateTime.Now && !ex_VideoCall.Cancelled;

            if (JustJoin)
            {
                buttonGrid.ColumnDefinitions.Insert(0, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                btn_Join = new BackgroundButton
                {
                    FontFamily = dm.Options.TextFamily,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    Text = "Join",
                    BackgroundColor = dm.Options.Primary,
                    TextColor = Color.White,
                    CornerRadius = 5,
                    AutomationId = "evnts_VideoMeeting_JoinBtn"
                };

                buttonGrid.Children.Add(btn_Join);

                btn_Join.Clicked += async (sender, e) =>
                {
                    btn_Join.IsEnabled = false;

                    // displayName is used only in the Android iframe URL, where %20 is the encoded
                    // space between first name and surname.
                    string displayName = $"{dm.MultiUser.Firstname}%20{dm.MultiUser.Surname}";

                    // A missing URL is fetched by a GET carrying two VideoCallType entries: the
                    // current user's id and the call's Id. The first returned call's External_Url
                    // is stored on ex_VideoCall before OpenWhereby reads it. If the fetch fails or
                    // returns nothing, OpenWhereby isn't called.
                    if (ex_VideoCall.External_Url == null)
                    {
                        List<VideoCallType> calls = new List<VideoCallType> { new VideoCallType { Type = 2, Id = dm.MultiUser.MultiUserId }, new VideoCallType { Id = ex_VideoCall.Id, Type = 189 } };
                        (bool Success, List<VideoCall> l_VideoCalls) = Task.Run(async () => await dm.api.CallApiAsync<List<VideoCall>>($"/v1/events/VideoCalls", RequestMethod.Get, calls)).Result;
                        if (Success && l_VideoCalls.Count > 0)
                        {
                            VideoCall returnedData = l_VideoCalls[0];
                            ex_VideoCall.External_Url = returnedData.External_Url;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                OpenWhereby(displayName);
                            });

                        }
                    }
                    else
                    {
                        OpenWhereby(displayName);
                    }

                    // The button stays disabled for half a second, so taps in that window are
                    // ignored.
                    await Task.Delay(500);
                    btn_Join.IsEnabled = true;

                    // After OpenWhereby, the same URL is also passed to a native embedded browser
                    // when a platform INativeBrowserService is registered. If none is registered,
                    // the handler ends here.
                    service = DependencyService.Get<INativeBrowserService>();
                    if (service == null)
                        return;

                    service.LaunchNativeEmbeddedBrowser(ex_VideoCall.External_Url);
                };
            }

            if (Invitee)
            {
                Frame f_VideoCall = new Frame
                {
                    BackgroundColor = Color.FromHex("EDEDED"),
                    HorizontalOptions = LayoutOptions.Start,
                    CornerRadius = 10,
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Margin = new Thickness(0),
                    Padding = 4
                };


                Grid g_Link = new Grid
                {
                    BackgroundColor = Color.FromHex("EDEDED"),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Absolute) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
                };

                f_VideoCall.Content = g_Link;


                g_Link.Children.Add(new CachedImageExtended
                {
                    Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.icon_role.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    DownsampleToViewSize = true,
                    HeightRequest = 30,
                    WidthRequest = 30,
                    Margin = 5
                });

                // Its text colour and background match the surrounding grey tile, so the button
                // reads as part of the tile.
                btn_AddToCalendar = new BackgroundButton
                {

                    FontFamily = dm.Options.TextFamily,
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    Text = "Add To Calendar",
                    BackgroundColor = Color.FromHex("EDEDED"),
                    TextColor = dm.Options.Secondary,
                    CornerRadius = 0,
                    AutomationId = "evnts_VideoMeeting_AddToCalBtn"
                };

                g_Link.Children.Add(btn_AddToCalendar, 1, 0);
                // Placed in the last column, which is column 1 when Join was inserted and column 0
                // otherwise.
                buttonGrid.Children.Add(g_Link, buttonGrid.ColumnDefinitions.Count - 1, 0);

                btn_AddToCalendar.Clicked += async (sender, e) =>
                {
                    try
                    {
                        // Checks the calendar permission, requests it if needed and checks again.
                        // If access is still not granted, the user is told and sent to the app
                        // settings, and nothing is added.
                        Plugin.Permissions.Abstractions.PermissionStatus writeCalStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
                        if (writeCalStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                        {
                            await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
                            if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                            {
                                await DisplayAlert("Permission required", "Before we can add events to your calendar, you'll first need to grant us the calendar permission from your settings menu.", "OK");
                                CrossPermissions.Current.OpenAppSettings();
                                return;
                            }
                        }

                        IList<Calendar> calendars = await CrossCalendars.Current.GetCalendarsAsync();
                        // Only calendars that can edit events are offered, labelled AccountName -
                        // Name. The same label is rebuilt below to find the chosen calendar.
                        var calendarNames = calendars.Where(calendar => calendar.CanEditEvents).Select(calendar => calendar.AccountName + " - " + calendar.Name);
                        if (!calendarNames.Any())
                        {
                            await DisplayAlert("No Writable Calendar Found", "Unfortunately, we couldn't find any writable calendars on this device.", "OK");
                            return;
                        }

                        // The event copies the call's title and times and leaves the description
                        // empty.
                        var calendarEvent = new CalendarEvent
                        {
                            Name = ex_VideoCall.Title,
                            Start = ex_VideoCall.Start_Date,
                            End = ex_VideoCall.End_Date,
                            Location = "Video Call",
                            Description = ""
                        };

                        // The action sheet must run on the main thread, so choosing and saving
                        // happen inside InvokeOnMainThreadAsync, which the handler awaits.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            string selectedName = await DisplayActionSheet("Select Calendar", "Cancel", null, calendarNames.ToArray());
                            Calendar calendar = null;
                            if (selectedName != null)
                            {
                                // Matches the chosen label back to a calendar. With duplicate
                                // labels the last match wins, and when nothing matches no event is
                                // saved.
                                foreach (Calendar c in calendars)
                                {
                                    if (selectedName.Equals($"{c.AccountName} - {c.Name}"))
                                    {
                                        calendar = c;
                                    }
                                }

                                if (calendar != null)
                                {
                                    await CrossCalendars.Current.AddOrUpdateEventAsync(calendar, calendarEvent);
                                    await DisplayAlert("Meeting Created", "The meeting has been added to your calender", "OK");
                                }
                            }
                        });


                    }
                    catch (Exception ex)
                    {
                        // Any exception from permissions, calendar lookup or saving ends in this
                        // single generic alert.
                        await DisplayAlert("Something went wrong", "An error occurred when adding the meeting to your calendar, sorry for the inconvinence", "OK");
                    }
                };
            }

            // A new call has no sl_Details, so these buttons appear only for existing calls.
            // Nothing is added when neither rule holds.
            if ((Invitee || JustJoin) && sl_Details != null)
                sl_Details.Children.Add(buttonGrid);
        }

        /// <summary>
        /// Opens the call's External_Url. On Android it first makes sure camera and microphone
        /// permissions are granted, then pushes a page whose web view hosts the meeting in an
        /// iframe. On any other platform it opens the URL in the system browser. As an async void
        /// method, its callers go on without waiting for it.
        /// </summary>
        async void OpenWhereby(string displayName)
        {
            if (Device.RuntimePlatform.Equals("Android"))
            {
                (bool success, Permission[] nonGrantedPermissions) = await MediaController.EnsurePermissions(new[] { Permission.Camera, Permission.Microphone });
                if (!success)
                {
                    AlertNonGrantedPermissions(nonGrantedPermissions);
                    return;
                }

                VideoCallWebView wv_Meeting = new VideoCallWebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                // The query adds embed, iframeSource, displayName and skipMediaPermissionPrompt to
                // the URL. The allow attribute grants the iframe camera, microphone, fullscreen
                // and speaker access.
                string source = $"<div><iframe style=\"width:99%;height:100%;margin:0px;border:none;padding:0px;\" src=\"{ex_VideoCall.External_Url}?embed&iframeSource=cpllearning&displayName={displayName}&skipMediaPermissionPrompt\" allow=\"camera;microphone;fullscreen;speaker;\" /></div >";
                wv_Meeting.Source = new HtmlWebViewSource
                {
                    Html = $"<html><head><style type=\"text/css\">html, body {{ background: tranparent; }}</style></head><body>{source}</body></html>"
                };

                await Navigation.PushAsync(new ContentPage()
                {
                    Title = "Whereby",
                    Content = wv_Meeting
                });
            }
            else
            {
                // Major versions above 12 open the URL directly. Older ones first show a warning,
                // and the URL is opened only when OK is chosen.
                if (CrossDeviceInfo.Current.VersionNumber.Major > 12)
                    Device.OpenUri(new Uri(ex_VideoCall.External_Url));
                else
                {
                    var confirm = await DisplayAlert("Warning", $"Video Calls work in Safari on iOS 13 or above. You may have to download the whereby app to access your calls otherwise", "OK", "Cancel");
                    if (confirm)
                    {
                        Device.OpenUri(new Uri(ex_VideoCall.External_Url));
                    }
                }
            }

        }

        /// <summary>
        /// Lists the missing permissions by their translated names and offers to open the app
        /// settings. Settings failures are reported in an alert rather than thrown.
        /// </summary>
        async void AlertNonGrantedPermissions(Permission[] nonGrantedPermissions)
        {
            string missingPermissions = "";
            // Builds a comma-joined list without spaces, so Camera and Microphone give
            // Camera,Microphone after translation.
            for (int i = 0; i < nonGrantedPermissions.Count(); i++)
            {
                missingPermissions += HelperMethods.GetTranslationText(nonGrantedPermissions[i].ToString(), dm);
                if (i != nonGrantedPermissions.Count() - 1)
                    missingPermissions += ",";
            }

            string content = "";
            // Only iOS adds the extra request line before the notice.
            if (Device.RuntimePlatform.Equals("iOS"))
                content += $"{HelperMethods.GetTranslationText("Enable us to access your camera and microphone", dm)}.\n\n";

            content += $"NB. {HelperMethods.GetTranslationText("Could not Join as the following permissions are not granted", dm)}:";

            // Accept is Cancel and cancel is Yes, so result is true when Cancel is tapped. Tapping
            // Yes returns false and goes on to OpenAppSettings below.
            bool result = await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dm), $"{content} {missingPermissions}\n\n{HelperMethods.GetTranslationText("Would you like to open your settings to grant these permissions now", dm)}", HelperMethods.GetTranslationText("Cancel", dm), HelperMethods.GetTranslationText("Yes", dm));
            if (result)
                return;

            try
            {
                CrossPermissions.Current.OpenAppSettings();
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Notice", $"Failed to open settings: {e.Message}", "Close");
            }
        }
        #endregion

        #region TimePickerX
        /// <summary>
        /// Runs on every property change of either Android time picker and snaps its Time up to the
        /// next quarter hour. It caps the time at 23:45 (1425 minutes) so rounding never passes
        /// midnight: 10:07 becomes 10:15, and 23:50 becomes 23:45. Setting Time raises this handler
        /// again, but the new value already ends on a quarter, so Time isn't changed a second time.
        /// </summary>
        void StartTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            TimePickerExtended defaultTime = (TimePickerExtended)sender;
            List<int> l_100hs = new List<int>() { 0, 15, 30, 45 };

            TimeSpan setTime = defaultTime.Time;
            // The flag is set only when the minutes are off a quarter, so the notice appears only
            // when a picked time was actually moved.
            if (!l_100hs.Contains(setTime.Minutes))
                b_TimePickedIntervalChanged = true;

            if (setTime > TimeSpan.FromMinutes(1425))
                setTime = TimeSpan.FromMinutes(1425);
            else
                while (!l_100hs.Contains(setTime.Minutes))
                    setTime += TimeSpan.FromMinutes(1);

            defaultTime.Time = setTime;

            if (b_TimePickedIntervalChanged)
            {
                DisplayAlert("Time Change", "Chats set at 15 minute intervals", "OK");
                b_TimePickedIntervalChanged = false;
            }


        }
        #endregion

        #region Searcher/Recipients

        /// <summary>
        /// Wired to the title, date and time-picker events. It enables Send Invite only on an
        /// editable page where the button exists.
        /// </summary>
        void SendInviteButtonEnabled(object sender, EventArgs e)
        {
            if (Editable && btn_Invite != null)
                btn_Invite.IsEnabled = true;

        }

        /// <summary>
        /// A chosen suggestion becomes a User recipient with the suggestion's Id and text.
        /// </summary>
        void Acp_Picker_ItemSelected(object sender, AutoCompleteItemSelectedEventArgs e) => RecipientChanged(e.Id, e.Text);
        /// <summary>
        /// Searches only from three characters up. Shorter text clears the suggestions.
        /// </summary>
        void Acp_Picker_TextChanged(object sender, AutoCompleteTextChangedEventArgs e)
        {
            if (e.NewTextValue.Length > 2)
            {
                s_RecipientSearch = e.NewTextValue;
                GetValidRecipients(e.NewTextValue);
            }
            else
                acp_Picker.ItemSource = null;
        }
        /// <summary>
        /// Adds the chosen user, then clears the search text with TextChanged detached, so clearing
        /// doesn't run the short-text branch.
        /// </summary>
        void RecipientChanged(int id, string text) // selected person from list
        {
            AddRecipient(new Recipient { Id = id, Description = text, Type = "User" }, false);

            acp_Picker.TextChanged -= Acp_Picker_TextChanged;
            acp_Picker.Text = "";
            acp_Picker.TextChanged += Acp_Picker_TextChanged;
        }


        /// <summary>
        /// Loads the user directory synchronously into dm.l_AllMuIds, then continues the
        /// constructor's chain: invitees for an existing call, or only removing the spinner for a
        /// new one. If the request fails, the cached list is left as it was and the chain still
        /// continues.
        /// </summary>
        void GetAllUsers()
        {
            (bool success, List<MultiUser> l_AllUsers) = Task.Run(async () => await dm.api.CallApiAsync<List<MultiUser>>($"/v1/misc/Users?DescendantsBased=false")).Result;
            if (success)
                dm.l_AllMuIds = l_AllUsers;

            if (!NewCall)
                GetInvitees();
            else
                Device.BeginInvokeOnMainThread(() => RemoveIndicator());
        }

        /// <summary>
        /// Fetches the call's invitee links synchronously and adds one row per link whose Link_Id
        /// is found in dm.l_AllMuIds; unknown Ids are skipped. When someone other than the creator
        /// is viewing, the creator is added first with a (Meeting creator) label. With no links
        /// only the spinner is removed, and no Join or calendar buttons are built.
        /// </summary>
        void GetInvitees()
        {
            (bool success, List<GenericLink> l_GenericLink) = Task.Run(async () => await dm.api.CallApiAsync<List<GenericLink>>($"/v1/misc/GenericLink?keyId=1475&linkTableId=2&objectTableId=17&objectIds={ex_VideoCall.Id}")).Result;

            if (success)
                if (l_GenericLink.Count > 0)
                {
                    // The creator is added by Created_By_Id from the directory and is skipped when
                    // not found there.
                    if (ex_VideoCall.Created_By_Id != dm.MultiUser.MultiUserId)
                    {
                        MultiUser findCreator = dm.l_AllMuIds.FirstOrDefault(a => a.MultiUserId == ex_VideoCall.Created_By_Id);
                        if (findCreator != null)
                            AddRecipient(
                                         new Recipient
                                         {
                                             Id = ex_VideoCall.Created_By_Id,
                                             Type = "User",
                                             Description = $"{findCreator.Firstname} {findCreator.Surname} (Meeting creator)"
                                         }, true);
                    }
                    // AllowRecipient is true here, so the current user may appear in the list and
                    // loading doesn't enable Send Invite. An Id already present, such as the
                    // creator, is rejected as a duplicate.
                    foreach (GenericLink gl in l_GenericLink)
                    {
                        MultiUser fromInvitees = dm.l_AllMuIds.FirstOrDefault(a => a.MultiUserId == gl.Link_Id);

                        if (fromInvitees != null)
                            AddRecipient(new Recipient { Id = gl.Link_Id, Type = "User", Description = $"{fromInvitees.Firstname} {fromInvitees.Surname}" }, true);
                    }

                    // Queued after the AddRecipient calls, so l_Attendees is filled before
                    // AddJoinAndCalendarInvite checks membership.
                    Device.BeginInvokeOnMainThread(() =>
                                                   {
                                                       RemoveIndicator();
                                                       AddJoinAndCalendarInvite();
                                                   });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() => RemoveIndicator());
                }

        }

        /// <summary>
        /// Removes the first ActivityIndicator child of g_Body, if there is one. The order in which
        /// the form builders add their indicators decides which one that is.
        /// </summary>
        void RemoveIndicator()
        {
            if (g_Body.Children.Any(a => a is ActivityIndicator))
            {
                View x = g_Body.Children.FirstOrDefault(f => f is ActivityIndicator);
                int index = g_Body.Children.IndexOf(x);
                g_Body.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// Runs the autocomplete query synchronously and passes the results to the picker on the
        /// main thread as an id-to-label map. Each label has the form Firstname Surname -
        /// (SiteName), and the site part is left out when SiteName is blank.
        /// </summary>
        void GetValidRecipients(string query)
        {
            // Returns early when the query no longer equals the latest stored search text.
            if (query != s_RecipientSearch)
                return;

            // The indicator is switched on through the main-thread queue before the waiting
            // request starts.
            Device.BeginInvokeOnMainThread(() => ChangeActivityLoader(true));
            (bool success, List<MultiUserSummary> l_Return) = Task.Run(async () => await dm.api.CallApiAsync<List<MultiUserSummary>>("/v1/misc/AutoCompleteUsers?SearchTerm=" + query)).Result;

            if (success)
                Device.BeginInvokeOnMainThread(() =>
                {
                    List<MultiUserSummary> foundRecipients = l_Return;
                    ChangeActivityLoader(false);

                    // A new dictionary for each result, so suggestions from an earlier search
                    // never remain.
                    recipientDictionary = new Dictionary<int, string>();

                    foreach (var r in foundRecipients)
                        recipientDictionary.Add(r.MultiUserId, r.Firstname + " " + r.Surname + (!string.IsNullOrWhiteSpace(r.SiteName) ? " - (" + r.SiteName + ")" : ""));

                    if (foundRecipients.Count == 0 && !ai_Recipient.IsRunning)
                    {
                        // When there are no results, a single entry with key -1 shows No match
                        // found. The loader was switched off just above, so IsRunning is false at
                        // this point.
                        recipientDictionary.Add(-1, "No match found");
                    }
                    acp_Picker.ItemSource = recipientDictionary;
                });
        }

        void ChangeActivityLoader(bool On)
        {
            ai_Recipient.IsRunning = On;
            ai_Recipient.IsVisible = On;
        }

        /// <summary>
        /// Adds one attendee row on the main thread after rejecting the current user (unless
        /// AllowRecipient is true) and any Id already in l_Attendees. The row's ClassId is Type-Id,
        /// e.g. User-42, and RemoveRecipient and the remove tap parse it to find the row again.
        /// AllowRecipient is true for loaded invitees and false for user-added recipients, which
        /// decides whether Send Invite is enabled.
        /// </summary>
        internal void AddRecipient(Recipient RecipientInfo, bool AllowRecipient)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (RecipientInfo.Id == dm.MultiUser.MultiUserId && !AllowRecipient)
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Notice", dm), HelperMethods.GetTranslationText("You are already part of this chat", dm), HelperMethods.GetTranslationText("Close", dm));
                    return;
                }

                if (l_Attendees.Any(c => c.Id == RecipientInfo.Id))
                {
                    DisplayAlert(HelperMethods.GetTranslationText("Notice", dm), HelperMethods.GetTranslationText("This recipient is already in the list", dm), HelperMethods.GetTranslationText("Close", dm));
                    return;
                }

                l_Attendees.Add(RecipientInfo);

                Grid g_Recipient = new Grid
                {
                    Padding = 0,
                    ColumnSpacing = 0,
                    ClassId = $"{RecipientInfo.Type}-{RecipientInfo.Id}",
                    HeightRequest = 50,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = new GridLength(55, GridUnitType.Absolute)},
                        new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                        new ColumnDefinition {Width = new GridLength(50, GridUnitType.Absolute)}
                    }
                };
                // A white background spanning all three columns of the row.
                g_Recipient.Children.Add(new BoxView { BackgroundColor = Color.White }, 0, 3, 0, 1);

                // Initials are the first letters of the first two words, so Firstname Surname
                // gives FS; a single word gives one letter.
                string[] splitname = RecipientInfo.Description.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string initials = splitname[0].Substring(0, 1);

                if (splitname.Length > 1)
                    initials += splitname[1].Substring(0, 1);

                Button b_Recipient = new Button
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 44,
                    WidthRequest = 44,
                    CornerRadius = 22,
                    BorderColor = Color.White,
                    BorderWidth = 0,
                    BackgroundColor = Color.FromHex("C9005C"),
                    TextColor = Color.White,
                    FontSize = 11,
                    Margin = new Thickness(5, 0, 5, 5),
                    Text = initials,
                    AutomationId = "evnts_VideoMeeting_RecipientListBtn"
                };
                g_Recipient.Children.Add(b_Recipient);


                StackLayout sl_RecipientText = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 2
                };
                g_Recipient.Children.Add(sl_RecipientText, 1, 0);

                sl_RecipientText.Children.Add(new Label
                {
                    Text = RecipientInfo.Description,
                    FontSize = Device.RuntimePlatform.Equals("iOS") ? 14 : 13,
                    TextColor = dm.Options.DarkText,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(3, 0),
                    BackgroundColor = dm.Options.Transparent,
                    Margin = new Thickness(5, 0, 5, -20),
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                });

                // The site name comes from dm.l_AllUsers, a separate list from dm.l_AllMuIds.
                // Users not found there show No site.
                MultiUserSummary fromInternalUsers = dm.l_AllUsers.FirstOrDefault(f => f.MultiUserId == RecipientInfo.Id);
                sl_RecipientText.Children.Add(new Label
                {
                    Text = !string.IsNullOrWhiteSpace(fromInternalUsers?.SiteName) ? fromInternalUsers?.SiteName : "No site",
                    FontSize = Device.RuntimePlatform.Equals("iOS") ? 14 : 13,
                    TextColor = Color.LightGray,
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(3, 0),
                    BackgroundColor = dm.Options.Transparent,
                    Margin = new Thickness(5, 20, 5, 0)
                });

                // Only an editable page gets the X remove target. Rows on a read-only page leave
                // the third column empty.
                if (Editable)
                {
                    g_Recipient.Children.Add(new Label { Text = "X", FontAttributes = FontAttributes.Bold, FontSize = 12, TextColor = dm.Options.DarkText, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center }, 2, 0);

                    // A transparent box over the X takes the tap and carries the same ClassId as
                    // the row.
                    BoxView bv_RemoveBtnHit = new BoxView
                    {
                        ClassId = $"{RecipientInfo.Type}-{RecipientInfo.Id}",
                        BackgroundColor = dm.Options.Transparent,
                        AutomationId = "evnts_VideoMeeting_RemoveBtn"
                    };
                    g_Recipient.Children.Add(bv_RemoveBtnHit, 2, 0);

                    bv_RemoveBtnHit.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command((object sender) => {

                        // The Id is recovered from ClassId: the text before the first hyphen is
                        // the type, and the rest is parsed as the Id, so User-42 gives User and
                        // 42.
                        string _classId = bv_RemoveBtnHit.ClassId;
                        string s_Type = _classId.Substring(0, _classId.IndexOf("-"));
                        int i_Id = int.Parse(_classId.Substring(s_Type.Length + 1));

                        // An existing call must keep at least one attendee. A new call may be
                        // emptied, and Send Invite then refuses it with a no-attendees alert.
                        if (!NewCall && l_Attendees.Count == 1)
                        {
                            DisplayAlert("Warning", "You must have at least one attendee", "OK");
                            return;
                        }
                        RemoveRecipient(new Recipient { Id = i_Id, Type = s_Type });
                    })});
                }

                sl_Recipients.Children.Add(g_Recipient);
                sv_RecipientsScroller.IsVisible = true;

                // Only recipients added by the user on an editable page enable Send Invite. Loaded
                // invitees leave its state unchanged.
                if (btn_Invite != null)
                    if (!btn_Invite.IsEnabled && Editable && !AllowRecipient)
                        btn_Invite.IsEnabled = true;
            });
        }

        /// <summary>
        /// Removes the attendee with matching Id and Type from l_Attendees, and its row from
        /// sl_Recipients, on the main thread. Either one may be missing without error.
        /// </summary>
        internal void RemoveRecipient(Recipient RecipientInfo)
            {
                Device.BeginInvokeOnMainThread(() =>
                {

                    Recipient toRemovefromList = l_Attendees.FirstOrDefault(f => f.Id == RecipientInfo.Id && f.Type == RecipientInfo.Type);
                    if (toRemovefromList != null)
                        l_Attendees.Remove(toRemovefromList);

                    // Rows are matched by the Type-Id ClassId set in AddRecipient. Cast<Grid>
                    // relies on sl_Recipients holding only Grid rows.
                    Grid y_Recipient = sl_Recipients.Children.Cast<Grid>().FirstOrDefault(f => f.ClassId == RecipientInfo.Type + "-" + RecipientInfo.Id);
                    if (y_Recipient != null)
                        sl_Recipients.Children.Remove(y_Recipient);

                    // The scroller stays visible only if it already was and rows remain. Once
                    // hidden, it is shown again by the next AddRecipient.
                    sv_RecipientsScroller.IsVisible = sv_RecipientsScroller.IsVisible && sl_Recipients.Children.Count != 0;

                    // Any removal on an editable page re-enables Send Invite.
                    if (btn_Invite != null)
                        if (Editable)
                            btn_Invite.IsEnabled = true;

                });

            }
            #endregion
        }
    }
