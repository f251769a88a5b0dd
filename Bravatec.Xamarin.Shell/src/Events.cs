/*
 * Builds an events screen entirely in code, with three tabs: a month-by-month events calendar, a
 * list of undated "register interest" events, and a list of booking requests to approve or
 * decline. The constructor lays out the page and starts GetSetup, which loads booking setup data
 * and splits the pending bookings into the user's own, the manager's and the team's lists.
 * GetSetup then calls LoopThroughGetEventsPaged, which pages course data into l_AllEvent and hands
 * off to DrawEvents or DrawPendingApprovals according to its type argument. The search text and
 * the filter fields are shared state that both draw methods read; the filter overlay writes them
 * and redraws when it closes. The active tab is never stored: it is read back from which tab label
 * carries the highlight colour. Approve and decline actions call the API synchronously and queue
 * records in l_PendingsToSave, which SubmitPendingEventCompleted reads from the front and
 * HideLoaderAndReDraw removes from the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Core.Models.Api.Event;
using Bravatec.Core.Models.Sql.Tables;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Page for the events tabs; all of its views are created in the constructor and kept in fields
    /// so that the draw and tab methods can later change their visibility, item sources and
    /// colours.
    /// </summary>
    public class Events : MenuContainerPage
    {
        /// <summary>
        /// Supplies the options (colours, fonts, label texts), the current multi-user record with
        /// its configuration list, and the api client behind every network call on this page.
        /// </summary>
        internal DataManager DataManager;

        /// <summary>
        /// g_Body has three rows: row 0 holds the search frame and the filter button, row 1 the tab
        /// strip, and row 2 the content, where g_CalendarBody, the pending-approvals scroll view,
        /// the no-events label and the spinner are stacked in the same cell.
        /// </summary>
        internal Grid g_Body, g_FutureBtn, g_PastBtn, g_CalendarBody;
        internal CustomEntry e_Search;

        internal ActivityIndicator ai_Loading;

        internal Label lbl_MonthBar, lbl_MyEvents, lbl_NoEvents, lbl_Past, lbl_Future, lbl_Requests, lbl_RegisterInterest;

        /// <summary>
        /// Cached after the first lookup through DependencyService; ApproveBooking and
        /// DeclineBooking check it for null before they show the overlay.
        /// </summary>
        ILoadingOverlayControl _overlayController;
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        internal ListView lv_List, lv_ApprovalList;

        internal StackLayout sl_Options, sl_EventList, sl_PendingApprovals;
        internal Frame f_SearchBorder;

        /// <summary>
        /// Set by GetSetup from a configuration value; LoopThroughGetEventsPaged declares its own
        /// local dt_Start, so the range it requests comes from dt_CalendarMonth, not from these
        /// fields.
        /// </summary>
        DateTime? dt_Start, dt_End;

        /// <summary>
        /// Month shown in the month bar; only its year and month are read. Tap_Month_Tapped moves
        /// it by one month per tap, and DrawEvents keeps only events in that year and month.
        /// </summary>
        DateTime dt_CalendarMonth = DateTime.Now;

        /// <summary>
        /// One recognizer serves both the back and the forward arrow grids; Tap_Month_Tapped tells
        /// them apart by the sender's ClassId.
        /// </summary>
        TapGestureRecognizer tap_Month = new TapGestureRecognizer(), tap_MoreOptions = new TapGestureRecognizer();

        internal Grid g_MonthBar = new Grid();

        internal Grid g_Banner;

        /// <summary>
        /// True on the Events tab and false on the Requests and Register Interest tabs; it decides
        /// whether the paging loop sends a From/To month range and whether DrawEvents zeroes the
        /// first column of each row.
        /// </summary>
        bool ShowEventsWithDate = true;

        Button btn_CreateVideoCall = new Button { Text = "New Video Call" };

        internal BackgroundButton btn_ApplyFilters;

        /// <summary>
        /// Null means the filter is off. FilterEventType and FilterVenue hold the picker text,
        /// FilterRequest holds "Team Requests" or null, and DrawPendingApprovals treats null as "My
        /// Requests".
        /// </summary>
        string FilterEventType, FilterVenue, FilterRequest;

        /// <summary>
        /// Null means every status is shown; otherwise it lists the status labels (the
        /// CurrentFilter strings) whose rows are kept. sw_AllState_IsChecked keeps it in step with
        /// the checkboxes.
        /// </summary>
        List<string> FilterStates;

        int i_PageSize = 1000;
        /// <summary>
        /// GetSetup resets this to 1, but the paging loop counts pages with its own local variable
        /// of the same name.
        /// </summary>
        int i_CurrentPage = 1;

        internal List<Documents> l_EventCourseNamesDocs = new List<Documents>();

        internal List<VideoCall> l_VideoCalls = new List<VideoCall>();

        internal List<EventConfig> l_CurrentEventConfig = new List<EventConfig>();

        internal List<EventBooking> l_CurrentEventBooking = new List<EventBooking>();

        /// <summary>
        /// Rebuilt from scratch on each DrawEvents call and bound to lv_List; l_ItemstoDrawPending
        /// is not assigned here.
        /// </summary>
        internal List<EventsListItem> l_ItemstoDraw, l_ItemstoDrawPending;

        /// <summary>
        /// Every pending booking from the setup call, plus the manager-approved events that
        /// GetSetup appends; DeclineBooking removes entries from it.
        /// </summary>
        List<EventPendingBooking> l_AllPendingBookings = new List<EventPendingBooking>();
        /// <summary>
        /// Pending bookings whose MultiUserId is the current user; used to find the user's own
        /// request for an event and, in DrawPendingApprovals, to tell own requests apart from
        /// others.
        /// </summary>
        internal List<EventPendingBooking> l_CurrentPendingBookings = new List<EventPendingBooking>();

        //Manager/Team
        internal List<EventPendingBooking> l_ManagerPendingBookings = new List<EventPendingBooking>();
        /// <summary>
        /// Pending bookings where the current user is neither the requester nor the manager;
        /// DrawPendingApprovals uses it when FilterRequest is "Team Requests".
        /// </summary>
        internal List<EventPendingBooking> l_TeamPendingBookings = new List<EventPendingBooking>();

        /// <summary>
        /// Set by GetSetup from the setup's BookingType text and the generic link lookup; they are
        /// internal, so other classes in the assembly can read them. b_PendingMulti is sent with
        /// each booking as PendingSystemOnly.
        /// </summary>
        internal bool b_PendingMulti, b_PendingMultiBookingForm, b_PendingMultiBookingFormBookStaff, b_PendingMultiAscendantSelect, b_DirectBookOverride;

        internal List<Events_View> l_AllEvents = new List<Events_View>();

        internal List<EventCourseNames> l_CourseNames = new List<EventCourseNames>();

        /// <summary>
        /// Courses fetched by LoopThroughGetEventsPaged. Each fetch clears the list first, so it
        /// always holds the result of the last type and month loaded.
        /// </summary>
        internal List<Course> l_AllEvent = new List<Course>();

        /// <summary>
        /// Items are appended on every DrawEvents call before the status filter is applied;
        /// FilterScreen groups this list by CurrentFilter to offer one checkbox per status seen.
        /// </summary>
        internal List<EventsListItem> l_GlobalItemstoDraw = new List<EventsListItem>();

        /// <summary>
        /// Same role as l_GlobalItemstoDraw for the Requests tab, filled by DrawPendingApprovals.
        /// </summary>
        internal List<EventsListItem> l_GlobalPendingItemstoDraw = new List<EventsListItem>();

        /// <summary>
        /// Queue of approved or declined records. ApproveBooking and DeclineBooking append to it,
        /// SubmitPendingEventCompleted reads element 0, and HideLoaderAndReDraw removes element 0.
        /// </summary>
        List<EventPendingBooking> l_PendingsToSave = new List<EventPendingBooking>();

        /// <summary>
        /// When it is true at OnAppearing, the page resets it and reloads the Events tab.
        /// </summary>
        internal bool VideoCallChange;

        /// <summary>
        /// Static, so once the hint banner is dismissed it stays hidden for every instance of this
        /// page for the rest of the process.
        /// </summary>
        public static bool HideHint;

        /// <summary>
        /// Tap recognizer for the filter overlay's close button; FilterScreen attaches it and adds
        /// a Tapped handler that closes that overlay.
        /// </summary>
        TapGestureRecognizer tap_CloseScreen = new TapGestureRecognizer();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Events label is set to Secondary first, because SwitchTab only reloads a tab
            // whose label is not already highlighted; without this the reload would be skipped
            // when Events is the active tab.
            if (VideoCallChange)
            {
                VideoCallChange = false;
                lbl_MyEvents.TextColor = DataManager.Options.Secondary;
                SwitchTab(Tab.Events);
            }

            // A copy of the stack is taken with ToList so that RemovePage does not change the
            // collection being looped over.
            var MainPageStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();

            foreach (Page page in MainPageStack)
            {
                // Pages of these types are removed from the stack unless they are the top page, so
                // going back from the top page skips past them. For a stack [root, Events,
                // EventDetails, EventRegister] only EventDetails is removed.
                if (page is EventDetails || page is EventRegister || page is DocumentsList || page is EventCancel || page is EventTrainerDates || page is GenericPopUp)
                {
                    if (page != MainPageStack.Last())
                    {
                        Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
            }
        }

        /// <summary>
        /// Guard against handling a second row tap while the first one is still opening a page;
        /// Lv_List_ItemTapped sets it and clears it again.
        /// </summary>
        bool RegisterClicked;

        public Events(DataManager dataManager) : base(false)
        {
            DataManager = dataManager;

            // Both navigation bar settings come from options, so the same page can be shown with
            // or without a bar and back button.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            //screen title
            Title = DataManager.Options.PageTitles != null && DataManager.Options.PageTitles.Keys.Contains("Events") ? DataManager.Options.PageTitles["Events"] : "Events";
            // The title is also the text of the Events tab label and, with "No " in front, the
            // default no-events message.
            BackgroundColor = dataManager.Options.PageBackground;

            g_Body = new Grid { Padding = 0, RowSpacing = 0 };
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Auto) });
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });

            // The search box starts disabled and is enabled by the first DrawEvents call, so no
            // search can run before any data has loaded.
            e_Search = new CustomEntry
            {
                BackgroundColor = Color.White,
                TextColor = DataManager.Options.DarkText,
                HeightRequest = 40,
                PlaceholderColor = DataManager.Options.PlaceholderTextColour,
                IsEnabled = false,
                Placeholder = HelperMethods.GetTranslationText("Search", DataManager),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Keyboard = Keyboard.Create(KeyboardFlags.None),
                AutomationId = "evnts_MainSearch"
            };
            // SwitchTab detaches this handler while it clears the text, so resetting the search
            // does not trigger a redraw.
            e_Search.TextChanged += E_Search_TextChanged;

            // The 50-unit right margin leaves room for the filter button, which is placed in the
            // same grid cell.
            f_SearchBorder = new Frame { HasShadow = false, BackgroundColor = Color.Transparent, Padding = new Thickness(10, 0), Content = e_Search, HeightRequest = 60, Margin = new Thickness(0, 0, 50, 0) };
            g_Body.Children.Add(f_SearchBorder);

            // The image is stacked under a transparent BoxView in a small grid, and the tap is
            // handled on the enclosing frame.
            var MoreOptions = new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.MoreOptions.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                HeightRequest = 30,
                Margin = 10,
                AutomationId = "evnts_FilterBtn",
            };

            var g_MoreOptions = new Grid
            {
                Margin = 0,
                Padding = 0,
            };
            g_MoreOptions.Children.Add(MoreOptions);
            g_MoreOptions.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30,
                AutomationId = "evnts_FilterBtn",
            });

            var MoreOptionsFrame = new Frame
            {
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = dataManager.Options.Primary,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Content = g_MoreOptions,
                Margin = new Thickness(0, 15, 10, 15),
                AutomationId = "evnts_FilterBtn",
            };

            MoreOptionsFrame.GestureRecognizers.Add(tap_MoreOptions);

            // The overlay is opened in request mode when the Requests label has the highlight
            // colour. That colour expression gives AltPrimary in both branches, since it falls
            // back to Primary only when the two are equal.
            tap_MoreOptions.Tapped += (sender, e) =>
            {
                FilterScreen(lbl_Requests.TextColor == (DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary) ? true : false);
            };

            g_Body.Children.Add(MoreOptionsFrame);

            // The tab labels and the video call button sit in a horizontal scroll view so they can
            // overflow on narrow screens.
            sl_Options = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 15, Spacing = 15 };

            var sv_Options = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            sv_Options.Content = sl_Options;

            g_Body.Children.Add(sv_Options, 0, 1);

            // Starts highlighted, which matches the first load: GetSetup fetches dated events for
            // the Events tab.
            lbl_MyEvents = new FontLabel
            {
                Text = Title,
                TextColor = DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "evnts_EventsHeader"
            };

            lbl_MyEvents.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Tab taps are ignored while the spinner runs. The spinner starts running, so
                    // the tabs stay inert until the first draw stops it.
                    if (!ai_Loading.IsRunning)
                    {
                        SwitchTab(Tab.Events);
                    }
                })
            });

            sl_Options.Children.Add(lbl_MyEvents);

            lbl_RegisterInterest = new FontLabel
            {
                Text = "Register Interest",
                TextColor = DataManager.Options.Secondary,
                FontFamily = DataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "evnts_RegInterestHeader"
            };

            lbl_RegisterInterest.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (!ai_Loading.IsRunning)
                    {
                        SwitchTab(Tab.RegisterInterest);
                    }
                })
            });

            sl_Options.Children.Add(lbl_RegisterInterest);

            lbl_Requests = new FontLabel
            {
                Text = "Requests",
                TextColor = DataManager.Options.Secondary,
                FontSize = dataManager.Options.LargeTextSize,
                FontFamily = DataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "evnts_RequestsHeader"
            };

            lbl_Requests.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    if (!ai_Loading.IsRunning)
                    {
                        SwitchTab(Tab.Requests);
                    }
                })
            });

            sl_Options.Children.Add(lbl_Requests);

            // Opens the video meeting page; the click handler disables the button for the push and
            // a short delay after it.
            btn_CreateVideoCall.Clicked += Btn_CreateVideoCall_Clicked;
            sl_Options.Children.Add(btn_CreateVideoCall);

            // Holds only the "No ... to be Approved" message; the request rows themselves are
            // shown by lv_ApprovalList inside g_CalendarBody.
            sl_PendingApprovals = new StackLayout { Padding = 5, Spacing = 0 };
            var sv_PendingApprovals = new ScrollView { Padding = 0, Margin = 0 };
            sv_PendingApprovals.Content = sl_PendingApprovals;

            // This scroll view and g_CalendarBody both occupy row 2; the tab methods switch which
            // list is visible rather than moving views between rows.
            g_Body.Children.Add(sv_PendingApprovals, 0, 2);

            g_CalendarBody = new Grid { Padding = 0, RowSpacing = 0, BackgroundColor = Color.Transparent };

            g_Body.Children.Add(g_CalendarBody, 0, 2);

            // Rows are the month bar, the list, and a 65-unit footer. GetSetup collapses the
            // footer to zero on success, and SwitchTab collapses the month bar row on the two
            // undated tabs.
            g_CalendarBody.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });
            g_CalendarBody.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            g_CalendarBody.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65, GridUnitType.Absolute) });

            g_MonthBar = new Grid
            {
                BackgroundColor = Color.White,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            // The fixed 80-unit side columns hold the back and forward arrows; the star column in
            // the middle holds the month title.
            g_MonthBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
            g_MonthBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            g_MonthBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });

            // Tap_Month_Tapped treats any ClassId other than "FWD" as going back, so this value
            // only has to differ from "FWD".
            var g_Back = new Grid
            {
                ClassId = "Back",
                HeightRequest = 30,
                IsClippedToBounds = true,
                AutomationId = "evnts_BackBtn"
            };
            g_Back.Children.Add(new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.arrows_left.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                Margin = 10,
                AutomationId = "evnts_BackBtn"
            });
            g_Back.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30,
                AutomationId = "evnts_BackBtn"
            });

            g_MonthBar.Children.Add(g_Back);
            g_Back.GestureRecognizers.Add(tap_Month);

            // Shows the current month at start; Tap_Month_Tapped rewrites it in the same "MMMM
            // yyyy" format after each move.
            lbl_MonthBar = new FontLabel
            {
                Text = DateTime.Now.ToString("MMMM yyyy"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                FontFamily = dataManager.Options.TextFamilyBold,
                FontSize = dataManager.Options.LargeTextSize,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "evnts_MonthTitleLbl"
            };

            g_MonthBar.Children.Add(lbl_MonthBar, 1, 0);

            var g_Fwd = new Grid
            {
                ClassId = "FWD",
                HeightRequest = 35,
                AutomationId = "evnts_FwdBtn"
            };
            g_Fwd.Children.Add(new CachedImageExtended
            {
                Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.arrows_right.png"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                DownsampleToViewSize = true,
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                Margin = 10,
                AutomationId = "evnts_FwdBtn"
            });
            g_Fwd.Children.Add(new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HeightRequest = 30,
                AutomationId = "evnts_FwdBtn"
            });

            g_MonthBar.Children.Add(g_Fwd, 2, 0);

            g_CalendarBody.Children.Add(g_MonthBar);
            g_Fwd.GestureRecognizers.Add(tap_Month);

            //ListView
            lv_List = new ListView(ListViewCachingStrategy.RetainElement)
            {
                RowHeight = 46,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "evnts_EventList"
            };
            // The list is taken out of the accessibility tree.
            AutomationProperties.SetIsInAccessibleTree(lv_List, false);

            lv_List.ItemTemplate = new DataTemplate(typeof(ListViewEvents));

            lv_List.ItemTapped += Lv_List_ItemTapped;

            g_CalendarBody.Children.Add(lv_List, 0, 1);

            // Starts hidden and is shown only on the Requests tab.
            lv_ApprovalList = new ListView(ListViewCachingStrategy.RetainElement) { RowHeight = 46, BackgroundColor = Color.Transparent, SeparatorVisibility = SeparatorVisibility.None, IsVisible = false, AutomationId = "evnts_ApprovalList" };
            AutomationProperties.SetIsInAccessibleTree(lv_ApprovalList, false);
            lv_ApprovalList.ItemTemplate = new DataTemplate(typeof(ListViewEventsApproval));
            // Replaces the plain template set just above; the selector chooses a cell type for
            // each row from its TypeOfAction.
            lv_ApprovalList.ItemTemplate = new EventsDataTemplateSelector
            {
                DefaultTemplate = new DataTemplate(typeof(ListViewEventsApproval)),
                AddContextTemplate = new DataTemplate(typeof(ListViewEventsNonApproval)),
                CancelApprovalTemplate = new DataTemplate(typeof(ListViewEventsCancelApproval))
            };
            g_CalendarBody.Children.Add(lv_ApprovalList, 0, 1);

            // Starts visible and running, which also keeps the tab labels from responding until a
            // draw method stops it.
            ai_Loading = new ActivityIndicator
            {
                IsVisible = true,
                IsRunning = true,
                WidthRequest = 30,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 125, 0, 0),
                Color = dataManager.Options.ActivityIndicatorColor
            };

            // Uses the configured no-events text when it is not blank; otherwise "No " followed by
            // the page title.
            lbl_NoEvents = new Label
            {
                Text = !string.IsNullOrWhiteSpace(dataManager.Options.NoEventsLabelText) ? dataManager.Options.NoEventsLabelText : ("No " + Title),
                IsVisible = false,
                FontSize = DataManager.Options.SecondaryTextSize,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 125, 0, 0),
                FontFamily = DataManager.Options.TextFamily
            };

            g_Body.Children.Add(lbl_NoEvents, 0, 2);
            // Moves the label above the row-2 children added before it.
            g_Body.RaiseChild(lbl_NoEvents);

            g_Body.Children.Add(ai_Loading, 0, 2);

            var tap_HideBanner = new TapGestureRecognizer();

            // Starts hidden and shifted 50 units up, its own height, so ShowBannerHint can slide
            // it down into view.
            g_Banner = new Grid
            {
                IsVisible = false,
                Margin = 0,
                BackgroundColor = dataManager.Options.Primary,
                HeightRequest = 50,
                TranslationY = -50,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = 0,
                AutomationId = "evnts_BannerBtn"
            };

            //Request Gestures - Hint Banner
            g_Banner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            g_Banner.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Absolute) });

            // The hint text depends on the platform: Android users are told to hold a row, others
            // to swipe left.
            g_Banner.Children.Add(new Label
            {
                Text = Device.RuntimePlatform == "Android" ? "To action a Request, hold down on the desired row" : "To action a Request, swipe left on the desired row",
                TextColor = dataManager.Options.TextOnPrimary,
                FontSize = this.DataManager.Options.SecondaryTextSize,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 5, 10, 0),
                FontFamily = this.DataManager.Options.TextFamily
            });

            g_Banner.Children.Add(new CachedImageExtended
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 5),
                Source = dataManager.Options.QuizBannerCross
            }, 1, 0);

            // A transparent cover spans both banner columns, so a tap anywhere on the banner, not
            // just on the cross, dismisses it.
            var bv_Cover = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };

            g_Banner.Children.Add(bv_Cover, 0, 2, 0, 1);

            g_Body.Children.Add(g_Banner);
            bv_Cover.GestureRecognizers.Add(tap_HideBanner);

            // The banner slides back up but IsVisible is left true; HideHint stops ShowBannerHint
            // from showing it again.
            tap_HideBanner.Tapped += (sender, e) =>
            {
                g_Banner.TranslateTo(0, -50, 500, Easing.CubicIn);
                HideHint = true;
            };

            // GetSetup is async void, so the constructor carries on without waiting for it; its
            // exceptions are handled inside it.
            GetSetup();

            tap_Month.Tapped += Tap_Month_Tapped;
            // With a background image, the image and g_Body share one cell of a wrapper grid, the
            // image first so it sits underneath.
            if (DataManager.Options.PageBackgroundImageSource != null)
            {
                var grid = new Grid();
                grid.Children.Add(new Image { Source = DataManager.Options.PageBackgroundImageSource, Aspect = Aspect.AspectFill }, 0, 0);
                grid.Children.Add(g_Body);
                Content = grid;
            }
            else
            {
                Content = g_Body;
            }
        }

        /// <summary>
        /// Loads per-user booking configuration and pending bookings, then starts the first events
        /// load; on any failure it draws an empty dated Events view instead.
        /// </summary>
        async void GetSetup()
        {
            try
            {
                // A generic link lookup for the user's MultiId; b_DirectBookOverride becomes true
                // when any returned link's Object_Id equals the user's PositionId.
                var (isSuccess, requestResult) = await DataManager.api.CallApiAsync<List<GenericLink>>($"/v1/misc/GenericLink?keyId=144&linkTableId=1&objectTableId=43&linkIds={DataManager.MultiUser.MultiId}");

                if (isSuccess && requestResult.Count > 0)
                {
                    b_DirectBookOverride = requestResult.Exists(t => t.Object_Id == DataManager.MultiUser.PositionId);
                }

                // On success all further state and view changes run inside one main-thread
                // callback, since they touch views and the lists the draw methods read.
                var (isSetupSuccess, Event_Setup) = await DataManager.api.CallApiAsync<EventsSetup>("/v1/events/Setup/Bookings");

                if (isSetupSuccess && Event_Setup != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        g_CalendarBody.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Absolute);

                        if (Event_Setup.BookingType != null)
                        {
                            // BookingType is compared in lower case. The exact text "pending
                            // system only" sets b_PendingMulti; any other text containing "pending
                            // system" is checked for each feature phrase on its own, so several
                            // flags can be set together.
                            if (Event_Setup.BookingType.ToLower() == "pending system only")
                            {
                                b_PendingMulti = true;
                            }
                            else if (Event_Setup.BookingType.ToLower().Contains("pending system"))
                            {
                                if (Event_Setup.BookingType.ToLower().Contains("booking form"))
                                {
                                    b_PendingMultiBookingForm = true;
                                }
                                if (Event_Setup.BookingType.ToLower().Contains("book staff button"))
                                {
                                    // HasDescendants is nullable; null is treated as false, so the
                                    // book-staff flag needs an explicit true.
                                    if (DataManager.MultiUser.HasDescendants != null && (bool)DataManager.MultiUser.HasDescendants)
                                    {
                                        b_PendingMultiBookingFormBookStaff = true;
                                    }
                                }
                                if (Event_Setup.BookingType.ToLower().Contains("ascendant only manager select"))
                                {
                                    b_PendingMultiAscendantSelect = true;
                                }
                            }
                        }

                        l_CurrentEventBooking = Event_Setup.l_EventBookings;

                        l_AllPendingBookings = Event_Setup.l_EventBookingPending;

                        // Splits the pending bookings for the current user. A booking with both
                        // MultiUserId and ManagerMultiUserId equal to the user goes into the
                        // current and the manager lists; the team list gets only bookings matching
                        // neither.
                        l_CurrentPendingBookings = l_AllPendingBookings.Where(w => w.MultiUserId == DataManager.MultiUser.MultiUserId).ToList();

                        l_ManagerPendingBookings = l_AllPendingBookings.Where(w => w.ManagerMultiUserId == DataManager.MultiUser.MultiUserId).ToList();

                        l_TeamPendingBookings = l_AllPendingBookings.Where(w => w.MultiUserId != DataManager.MultiUser.MultiUserId && !(w.ManagerMultiUserId == DataManager.MultiUser.MultiUserId)).ToList();

                        // Each manager-approved event becomes a pending-booking record marked
                        // approved now by the current user, with the booking name as first name
                        // and a blank surname, added to the all and manager lists.
                        foreach (ManagerApprovedEventBookings app in Event_Setup.l_ManagerApprovedEvents)
                        {
                            var epb = new EventPendingBooking
                            {
                                EventCourseId = app.EventCourseId,
                                MultiUserId = app.MultiUserId,
                                ManagerMultiUserId = DataManager.MultiUser.MultiUserId,
                                ManagerApprovedDate = DateTime.Now,
                                ManagerRejectedDate = null,
                                EmployeeFirstname = app.Booking_Full_Name,
                                EmployeeSurname = "",
                                Id = app.Id,
                                BookingId = app.EventBookingId
                            };
                            l_AllPendingBookings.Add(epb);
                            l_ManagerPendingBookings.Add(epb);
                        }

                        // Takes the last configuration entry with that key. Its value is parsed as
                        // a number of days added to today; for "30", dt_End is today plus 30 days.
                        // A non-numeric or zero value leaves dt_End null.
                        var get_Config_Max = DataManager.MultiUser.GenericConfigMultiLevel.LastOrDefault(la => la.Generic_Configuration_Key_Id == 852);

                        if (get_Config_Max != null)
                        {
                            dt_Start = DateTime.Now.Date;
                            int monthstoShow = 0;
                            int.TryParse(get_Config_Max.Value, out monthstoShow);
                            if (monthstoShow > 0)
                            {
                                dt_End = dt_Start.Value.AddDays(monthstoShow);
                            }
                        }

                        i_CurrentPage = 1;

                        // The first load uses type 5, which the paging loop passes on to
                        // DrawEvents(true).
                        LoopThroughGetEventsPaged(5);
                    });
                }
                else
                {
                    // A failed or empty setup still draws, so the spinner stops and the search box
                    // is enabled.
                    Device.BeginInvokeOnMainThread(() => DrawEvents(true));
                }
            }
            catch (Exception ex)
            {
                // The exception is only turned into a string and dropped; the page then draws an
                // empty events view.
                ex.ToString();
                Device.BeginInvokeOnMainThread(() => DrawEvents(true));
            }
        }

        /// <summary>
        /// The button stays disabled while the meeting page is pushed and for 1.5 seconds after, so
        /// repeated taps do not push several pages.
        /// </summary>
        async void Btn_CreateVideoCall_Clicked(object sender, EventArgs e)
        {
            btn_CreateVideoCall.IsEnabled = false;
            await Navigation.PushAsync(new VideoMeeting(DataManager, null, this));
            await Task.Delay(1500);
            btn_CreateVideoCall.IsEnabled = true;
        }

        async void Tap_Month_Tapped(object sender, EventArgs e)
        {
            // The sender is one of the two arrow grids; the first CachedImageExtended child is its
            // arrow image.
            Grid g_Sender = (Grid)sender;
            var ci_Child = (CachedImageExtended)g_Sender.Children.First(f => f is CachedImageExtended);
            // The arrow shrinks and grows back, about 700 ms in all, before the reload starts.
            await ci_Child.ScaleTo(0.8, 250);
            await Task.Delay(200);
            await ci_Child.ScaleTo(1, 250);

            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;

            // Both lists are emptied so that stale rows from the previous month are not shown
            // while the new month loads.
            lv_List.ItemsSource = null;
            lv_ApprovalList.ItemsSource = null;

            // AddMonths rolls the year over, so moving back from January gives December of the
            // previous year.
            if (g_Sender.ClassId == "FWD")
            {
                dt_CalendarMonth = dt_CalendarMonth.AddMonths(1);
            }
            else
            {
                dt_CalendarMonth = dt_CalendarMonth.AddMonths(-1);
            }

            lbl_MonthBar.Text = dt_CalendarMonth.ToString("MMMM yyyy");

            // Forces dated mode in case the flag was cleared, then reloads the new month with type
            // 5.
            ShowEventsWithDate = true;
            LoopThroughGetEventsPaged(5);
        }

        /// <summary>
        /// Redraws on each keystroke. When the Requests tab is not active the search is logged and
        /// events are redrawn; otherwise the request list is filtered.
        /// </summary>
        void E_Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (lbl_Requests.TextColor != (DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary))
            {
                DataManager.RecordActivity((int)LogActivityType.Search, "Events - Search Text Changed - " + e_Search.Text);
                DrawEvents(ShowEventsWithDate);
            }
            else
            {
                DrawPendingApprovals();
            }
        }

        /// <summary>
        /// Replaces l_AllEvent with every page the server returns for the given type and, in dated
        /// mode, the shown month; then draws according to the type. l_CourseIds limits the request
        /// to those courses.
        /// </summary>
        async void LoopThroughGetEventsPaged(int? EventsType, List<int> l_CourseIds = null)
        {
            try
            {
                l_AllEvent.Clear();
                // A local counter separate from the i_CurrentPage field; each call starts paging
                // from 1.
                var i_CurrentPage = 1;
                bool moreEvents = true;

                while (moreEvents)
                {
                    DateTime? dt_Start;
                    if (ShowEventsWithDate)
                    {
                        // Dated requests run from the 1st of the shown month to the 1st of the
                        // next month, whatever day dt_CalendarMonth holds.
                        dt_Start = new DateTime(dt_CalendarMonth.Year, dt_CalendarMonth.Month, 1);
                    }
                    else
                    {
                        dt_Start = null;
                    }

                    var EventParameters = new Event_View_Request
                    {
                        CurrentPage = i_CurrentPage,
                        PageSize = l_CourseIds != null ? l_CourseIds.Count + 1 : 500,
                        IncludeInactive = false,
                        Type = EventsType,
                        From = dt_Start,
                        To = dt_Start?.AddMonths(1),
                        CourseIds = l_CourseIds
                    };

                    var (successResult, requestResult) = await DataManager.api.CallApiAsync<Resultset>("/v2/event/events_view/", RequestMethod.POST, EventParameters);

                    if (successResult)
                    {
                        for (int i = 0; i < requestResult.Items.Count; i++)
                        {
                            l_AllEvent.Add((Course)requestResult.Items[i]);
                            // Start values equal to DateTime.MinValue are not converted, because
                            // DrawEvents picks undated events by that exact value; converting it
                            // to local time could change it.
                            if (l_AllEvent.LastOrDefault().Dates.FirstOrDefault().Start != DateTime.MinValue)
                            {
                                l_AllEvent.LastOrDefault().Dates.FirstOrDefault().Start = l_AllEvent.LastOrDefault().Dates.FirstOrDefault().Start.Value.ToLocalTime();
                            }
                            if (l_AllEvent.LastOrDefault().Dates.FirstOrDefault().End != null)
                            {
                                l_AllEvent.LastOrDefault().Dates.FirstOrDefault().End = l_AllEvent.LastOrDefault().Dates.FirstOrDefault().End.Value.ToLocalTime();
                            }
                        }

                        // The loop asks for another page only when exactly 50 items came back;
                        // with 50 it fetches page 2, with 12 it stops.
                        if (requestResult.Items.Count == 50)
                        {
                            i_CurrentPage++;
                            continue;
                        }

                        moreEvents = false;
                    }
                    else
                    {
                        // A failed page ends the loop; items from earlier pages stay in
                        // l_AllEvent.
                        moreEvents = false;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            // Type 1 draws the request list, type 6 draws undated events, and any other type draws
            // the shown month. The draw runs even after an exception, so the spinner is always
            // stopped.
            if (EventsType == 1)
            {
                DrawPendingApprovals();
            }
            else if (EventsType == 6)
            {
                DrawEvents(false);
            }
            else
            {
                DrawEvents(true);
            }
        }

        /// <summary>
        /// Builds a new filter overlay over the whole page. With Pending true it offers the
        /// request-type picker; otherwise event type and venue pickers. Both modes list one
        /// checkbox per status.
        /// </summary>
        void FilterScreen(bool Pending)
        {
            var theme = AppInfo.RequestedTheme;

            var fr_FilterScreen = new Frame { Padding = new Thickness(5, 0), Margin = 5, BackgroundColor = Color.White, BorderColor = Color.LightGray };

            var g_Filter = new Grid { Margin = new Thickness(10, 5) };
            g_Filter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });
            g_Filter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Auto) });
            g_Filter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1.0, GridUnitType.Star) });
            g_Filter.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });

            fr_FilterScreen.Content = g_Filter;

            g_Filter.Children.Add(new FontLabel
            {
                Text = "Filters",
                TextColor = DataManager.Options.DarkText,
                FontSize = DataManager.Options.LargeTextSize,
                FontFamily = DataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
            });

            var CloseScreenFrame = new Frame
            {
                HeightRequest = 40,
                WidthRequest = 40,
                IsClippedToBounds = true,
                BackgroundColor = Color.LightGray,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 10, 10, 10),
                Content = new Grid
                {
                    Children =
                    {
                        new CachedImageExtended
                        {
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Fill,
                            DownsampleToViewSize = true,
                            HeightRequest = 30,
                            Margin = 5
                        },
                        new BoxView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            BackgroundColor = Color.Transparent
                        }
                    }
                }
            };

            g_Filter.Children.Add(CloseScreenFrame);
            CloseScreenFrame.GestureRecognizers.Add(tap_CloseScreen);
            tap_CloseScreen.Tapped += (sender, e) =>
            {
                CloseFilterScreen(fr_FilterScreen, Pending);
            };

            var sl_Filters = new StackLayout { Spacing = 5 };

            // On iOS the picker background follows the app theme; other platforms use a fixed
            // light grey.
            var pickerBackground = Device.RuntimePlatform == "iOS" ? theme == global::Xamarin.Essentials.AppTheme.Dark ? Color.FromHex("686868") : Color.White : Color.FromHex("F2F2F2");

            if (!Pending)
            {
                sl_Filters.Children.Add(new FontLabel
                {
                    Text = "Event Type",
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = DataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(5, 5)
                });

                var p_EventType = new PickerExtended
                {
                    BackgroundColor = pickerBackground,
                    TextColor = DataManager.Options.AlternativeColorTextDarkBG,
                    PlaceholderTextColor = DataManager.Options.AlternativeColorTextDarkBG,
                    Title = "All",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = DataManager.Options.TextFamily,
                    HeightRequest = 45
                };
                sl_Filters.Children.Add(p_EventType);

                // Distinct event type names, sorted; blank or null names are skipped. "All" is
                // added at index 0, so the handlers treat SelectedIndex > 0 as a real choice.
                var l_EventTypes = l_AllEvent.OrderBy(o => o.Type.Name).GroupBy(g => g.Type.Name).Select(s => s.FirstOrDefault().Type.Name).ToList();

                p_EventType.Items.Add("All");
                foreach (var eventType in l_EventTypes.Where(w => w != null && w.Length > 0))
                {
                    p_EventType.Items.Add(eventType);
                }

                // A previous type choice is reselected if it is still offered; if that type is no
                // longer in the loaded events, the filter is cleared.
                if (FilterEventType != null)
                {
                    if (p_EventType.Items.Contains(FilterEventType))
                    {
                        p_EventType.SelectedIndex = p_EventType.Items.IndexOf(FilterEventType);
                    }
                    else
                    {
                        FilterEventType = null;
                    }
                }

                p_EventType.SelectedIndexChanged += P_EventType_SelectedIndexChanged;

                sl_Filters.Children.Add(new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 1,
                    BackgroundColor = Color.FromHex("F0F0F0"),
                    Margin = new Thickness(0, 5)
                });

                sl_Filters.Children.Add(new FontLabel
                {
                    Text = "Venue",
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = DataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(5, 5)
                });

                var p_Venue = new PickerExtended
                {
                    BackgroundColor = pickerBackground,
                    TextColor = DataManager.Options.DarkText,
                    PlaceholderTextColor = DataManager.Options.DarkText,
                    Title = "All",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = DataManager.Options.TextFamily,
                    HeightRequest = 45
                };
                sl_Filters.Children.Add(p_Venue);

                // One entry per venue name. The entry is the name alone when the town is blank,
                // otherwise "Name, Town"; DrawEvents later keeps the text before the first comma.
                var l_Venues = l_AllEvent.GroupBy(g => g.Venue.Name).Select(s => s.FirstOrDefault()).ToList();

                p_Venue.Items.Add("All");

                // An exception while building the venue list is swallowed, leaving the picker with
                // the entries added so far.
                try
                {
                    foreach (var v in l_Venues.Where(w => w.Venue != null && w.Venue.Name.Length > 0))
                    {
                        if (!string.IsNullOrWhiteSpace(v.Venue.Name) && string.IsNullOrWhiteSpace(v.Venue.Address.Town))
                        {
                            p_Venue.Items.Add(v.Venue.Name);
                        }
                        else
                        {
                            p_Venue.Items.Add(v.Venue.Name + ", " + v.Venue.Address.Town);
                        }
                    }

                    if (FilterVenue != null)
                    {
                        if (p_Venue.Items.Contains(FilterVenue))
                        {
                            p_Venue.SelectedIndex = p_Venue.Items.IndexOf(FilterVenue);
                        }
                        else
                        {
                            FilterVenue = null;
                        }
                    }
                }
                catch (Exception)
                {
                }

                p_Venue.SelectedIndexChanged += P_Venue_SelectedIndexChanged;
            }
            else
            {
                sl_Filters.Children.Add(new FontLabel
                {
                    Text = DataManager.Options.EventLabelText + " Requests",
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = DataManager.Options.TextFamily,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(5, 5)
                });

                var p_RequestType = new PickerExtended
                {
                    BackgroundColor = pickerBackground,
                    TextColor = DataManager.Options.DarkText,
                    PlaceholderTextColor = DataManager.Options.DarkText,
                    Title = "All",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontFamily = DataManager.Options.TextFamily,
                    HeightRequest = 45
                };
                sl_Filters.Children.Add(p_RequestType);

                // The two request types are fixed. With no stored choice, index 0 ("My Requests")
                // is selected, which DrawPendingApprovals also uses when FilterRequest is null.
                p_RequestType.Items.Add("My Requests");
                p_RequestType.Items.Add("Team Requests");

                if (FilterRequest != null)
                {
                    if (p_RequestType.Items.Contains(FilterRequest))
                    {
                        p_RequestType.SelectedIndex = p_RequestType.Items.IndexOf(FilterRequest);
                    }
                    else
                    {
                        FilterRequest = null;
                    }
                }
                else
                {
                    p_RequestType.SelectedIndex = 0;
                }

                p_RequestType.SelectedIndexChanged += P_RequestType_SelectedIndexChanged;
            }

            sl_Filters.Children.Add(new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("F0F0F0"),
                Margin = new Thickness(0, 10)
            });

            g_Filter.Children.Add(sl_Filters, 0, 1);

            var sl_FilterStates = new StackLayout();

            var l_DrawItems = new List<EventsListItem>();

            if (Pending)
            {
                // One sample item per distinct status among all items drawn so far, so the
                // checkboxes list the statuses that have appeared.
                l_DrawItems = l_GlobalPendingItemstoDraw.GroupBy(s => s.CurrentFilter).Select(s => s.First()).ToList();
            }
            else
            {
                l_DrawItems = l_GlobalItemstoDraw.GroupBy(s => s.CurrentFilter).Select(s => s.First()).ToList();
            }

            var g_Filter_All = new Grid { ClassId = "All" };
            g_Filter_All.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
            g_Filter_All.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Absolute) });
            g_Filter_All.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) });

            g_Filter_All.Children.Add(new FontLabel
            {
                Text = "All",
                TextColor = DataManager.Options.DarkText,
                FontSize = 14,
                FontFamily = DataManager.Options.TextFamilyLight,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(20, 0, 0, 0)
            });

            // "All" is checked exactly when no status filter is set.
            var sw_State = new Checkbox
            {
                ClassId = "All",
                IsChecked = FilterStates == null ? true : false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(0, 0, 0, 0)
            };

            g_Filter_All.Children.Add(sw_State, 1, 0);

            sl_FilterStates.Children.Add(g_Filter_All);

            sw_State.OnCheckChanged += sw_AllState_IsChecked;

            // Blank statuses get no row; rows are sorted by status text and show a swatch in that
            // status's colour.
            foreach (var li in l_DrawItems.Where(w => !string.IsNullOrWhiteSpace(w.CurrentFilter)).OrderBy(o => o.CurrentFilter))
            {
                var g_Filter_State = new Grid { ClassId = li.CurrentFilter };
                g_Filter_State.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.0, GridUnitType.Star) });
                g_Filter_State.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Absolute) });

                var sl_Labels = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
                sl_Labels.Children.Add(new FontLabel
                {
                    Text = li.CurrentFilter,
                    TextColor = DataManager.Options.DarkText,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    FontFamily = DataManager.Options.TextFamilyLight,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(20, 0, 0, 0)
                });
                sl_Labels.Children.Add(new Button
                {
                    BackgroundColor = li.StateColor,
                    HeightRequest = 12,
                    WidthRequest = 12,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 0)
                });

                g_Filter_State.Children.Add(sl_Labels);

                var sw_FilterState = new Checkbox
                {
                    IsChecked = FilterStates == null || (FilterStates != null && FilterStates.Contains(li.CurrentFilter)) ? true : false,
                    ClassId = li.CurrentFilter,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 40,
                    HeightRequest = 40,
                    Margin = new Thickness(0, 0, 0, 0)
                };

                g_Filter_State.Children.Add(sw_FilterState, 1, 0);
                sw_FilterState.OnCheckChanged += sw_AllState_IsChecked;

                sl_FilterStates.Children.Add(g_Filter_State);
            }

            var sv_FilterStates = new ScrollView();
            sv_FilterStates.Content = sl_FilterStates;

            g_Filter.Children.Add(sv_FilterStates, 0, 2);

            btn_ApplyFilters = new BackgroundButton
            {
                BackgroundColor = DataManager.Options.Primary,
                TextColor = DataManager.Options.MainButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                FontFamily = DataManager.Options.TextFamily,
                FontSize = DataManager.Options.PrimaryTextSize,
                HeightRequest = 40,
                Text = "Apply Filters",
                VerticalOptions = LayoutOptions.Center,
                Margin = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "evnts_ApplyFilterBtn"
            };

            g_Filter.Children.Add(btn_ApplyFilters, 0, 3);

            // Applying and closing do the same thing, because the picker and checkbox handlers
            // have already written the filter fields.
            btn_ApplyFilters.Clicked += (sender, e2) =>
            {
                CloseFilterScreen(fr_FilterScreen, Pending);
            };

            if (!g_Body.Children.Contains(fr_FilterScreen))
            {
                // The overlay spans every row of g_Body, covering the search bar, tabs and
                // content.
                g_Body.Children.Add(fr_FilterScreen, 0, 1, 0, g_Body.RowDefinitions.Count);
            }
        }

        void P_RequestType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var p_Sender = (PickerExtended)sender;
            // Index 0 is "My Requests", stored as null; only "Team Requests" is stored.
            if (p_Sender.SelectedIndex > 0)
            {
                FilterRequest = p_Sender.SelectedItem.ToString();
            }
            else
            {
                FilterRequest = null;
            }
        }

        /// <summary>
        /// Fades the overlay out over 250 ms, then hides it and restores its opacity. The redraw
        /// runs at once rather than waiting for the fade.
        /// </summary>
        void CloseFilterScreen(Frame fr_FilterScreen, bool DrawPending)
        {
            fr_FilterScreen.FadeTo(0, 250);
            Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
            {
                // The frame stays in g_Body's children, hidden; each FilterScreen call adds a new
                // frame.
                fr_FilterScreen.IsVisible = false;
                fr_FilterScreen.Opacity = 1;
                return false;
            });
            if (DrawPending)
            {
                DrawPendingApprovals();
            }
            else
            {
                DrawEvents(ShowEventsWithDate);
            }

        }

        /// <summary>
        /// Index 0 is the "All" entry, so choosing it clears the event type filter.
        /// </summary>
        void P_EventType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var p_Sender = (PickerExtended)sender;
            if (p_Sender.SelectedIndex > 0)
            {
                FilterEventType = p_Sender.SelectedItem.ToString();
            }
            else
            {
                FilterEventType = null;
            }
        }

        /// <summary>
        /// Index 0 is "All"; any other entry is stored as shown, including the ", Town" part.
        /// </summary>
        void P_Venue_SelectedIndexChanged(object sender, EventArgs e)
        {
            var p_Sender = (PickerExtended)sender;
            if (p_Sender.SelectedIndex > 0)
            {
                FilterVenue = p_Sender.SelectedItem.ToString();
            }
            else
            {
                FilterVenue = null;
            }
        }

        /// <summary>
        /// Keeps FilterStates in step with the status checkboxes. Sibling rows are found through
        /// the checkbox's grid and that grid's parent stack layout, matching rows by their ClassId.
        /// </summary>
        void sw_AllState_IsChecked(object sender, EventArgs e)
        {
            var sw_Sender = (Checkbox)sender;

            var g_Parent = (Grid)sw_Sender.Parent;
            var sl_Options = (StackLayout)g_Parent.Parent;

            // Unchecking "All" itself changes nothing; only checking it resets the other boxes and
            // the filter.
            if (sw_Sender.ClassId == "All")
            {
                if (sw_Sender.IsChecked)
                {
                    var l_Switched = sl_Options.Children.Where(w => w is Grid && w.ClassId != g_Parent.ClassId);
                    foreach (var l_item in l_Switched)
                    {
                        var sw_state = (Checkbox)(((Grid)l_item).Children.FirstOrDefault(f => f is Checkbox));
                        if (sw_state != null)
                        {
                            sw_state.IsChecked = true;
                        }
                    }
                    //Everything is selected (default) - so just null the selection and show everything
                    FilterStates = null;
                }
            }
            else
            {
                //A State is being unselected - ensure 'All' is unselected 
                if (!sw_Sender.IsChecked)
                {
                    var l_TurnedOff = sl_Options.Children.Where(w => w is Grid && w.ClassId == "All");
                    foreach (var l_item in l_TurnedOff)
                    {
                        var sw_state = (Checkbox)(((Grid)l_item).Children.FirstOrDefault(f => f is Checkbox));
                        if (sw_state != null)
                        {
                            sw_state.IsChecked = false;
                        }
                    }

                    // With statuses A, B and C all checked and FilterStates null, unchecking B
                    // unchecks "All" and sets FilterStates to [A, C].
                    if (FilterStates == null)
                    {
                        //Everything was selected (default) - rebuild the list excluding the item just switched off
                        var l_Switched = sl_Options.Children.Where(w => w is Grid && w.ClassId != "All" && w.ClassId != sw_Sender.ClassId);
                        foreach (var l_item in l_Switched)
                        {
                            var sw_state = (Checkbox)(((Grid)l_item).Children.FirstOrDefault(f => f is Checkbox));
                            if (sw_state != null)
                            {
                                if (sw_state.IsChecked)
                                {
                                    if (FilterStates == null)
                                    {
                                        FilterStates = new List<string> { sw_state.ClassId };
                                    }
                                    else
                                    {
                                        FilterStates.Add(sw_state.ClassId);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        FilterStates.Remove(sw_Sender.ClassId);
                        if (FilterStates.Count == 0)
                        {
                            //In case the user deselects all states
                            FilterStates = null;
                        }
                    }
                }
                else
                {
                    if (FilterStates == null)
                    {
                        //Everything was selected (default) and the user turned off a state, turned it back on - so make the one just toggled 'value' the filtered item
                        FilterStates = new List<string> { sw_Sender.ClassId };
                    }
                    else
                    {
                        FilterStates.Add(sw_Sender.ClassId);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the events list from l_AllEvent using the dated or undated selection, the venue
        /// and type filters, the search text and the status filter, then binds it and scrolls to
        /// today when the current month is shown.
        /// </summary>
        void DrawEvents(bool EventsWithDates)
        {
            // Stops the spinner and enables search at the start, so the page becomes usable even
            // when no rows follow.
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            e_Search.IsEnabled = true;
            lbl_NoEvents.IsVisible = false;

            //Check for search
            var s_Search = "";
            if (e_Search.Text != null)
            {
                s_Search = e_Search.Text;
            }

            List<Course> l_TempItemsToCheck = null;
            List<Course> l_ItemsToCheck = null;
            if (EventsWithDates)
            {
                // Dated mode keeps courses whose first date has a start in the shown year and
                // month; undated mode keeps courses whose first start equals DateTime.MinValue.
                l_ItemsToCheck = l_AllEvent.Where(w => w.Dates.FirstOrDefault().Start.HasValue).ToList();
                l_ItemsToCheck = l_ItemsToCheck.Where(w => w.Dates.FirstOrDefault().Start.Value.Year == dt_CalendarMonth.Year && w.Dates.FirstOrDefault().Start.Value.Month == dt_CalendarMonth.Month).ToList();
            }
            else
            {
                l_ItemsToCheck = l_AllEvent.Where(w => w.Dates.FirstOrDefault().Start == DateTime.MinValue).ToList();
            }

            l_TempItemsToCheck = l_ItemsToCheck.ToList();

            if (FilterVenue != null)
            {
                if (FilterVenue.Contains(", "))
                {
                    // For "Main Hall, Northside" the text before the first comma, "Main Hall",
                    // must equal the venue name exactly.
                    l_TempItemsToCheck = l_TempItemsToCheck.Where(w => w.Venue.Name == FilterVenue.Substring(0, FilterVenue.IndexOf(",", StringComparison.Ordinal))).ToList();
                }
                else
                {
                    l_TempItemsToCheck = l_TempItemsToCheck.Where(w => w.Venue.Name == FilterVenue).ToList();
                }
            }

            if (FilterEventType != null)
            {
                l_TempItemsToCheck = l_TempItemsToCheck.Where(w => w.Type.Name == FilterEventType).ToList();
            }

            l_ItemstoDraw = new List<EventsListItem>();

            Course e_Last = null;

            // The search matches the event type name, ignoring case; an empty search matches
            // everything. Rows are sorted by start time, then type name.
            foreach (var ecn in l_TempItemsToCheck.Where(w => w.Type.Name.ToLower().Contains(s_Search.ToLower())).OrderBy(o => o.Dates.FirstOrDefault().Start.Value).ThenBy(t => t.Type.Name))
            {
                if (l_AllEvent.Any(t => t.Type.Name == ecn.Type.Name))
                {
                    try
                    {
                        // Missing properties get defaults: InviteOnly and Attendees 0,
                        // MaxAttendees 100. Booking and pending details are looked up by course id
                        // in the current user's lists.
                        var NewItem = new EventsListItem
                        {
                            EventCourseId = (int)ecn.Id,
                            InviteOnly = ecn.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) : 0,
                            CourseType = ecn.Type.Properties != null ? ecn.Type.Properties.Any(cat => cat.Name.ToString() == "Category") ? ecn.Type.Properties.Where(w => w.Name.ToString() == "Category").FirstOrDefault().Value.ToString() : "" : "",
                            EventDate = ecn.Dates.FirstOrDefault().Start.Value,
                            CourseName = !string.IsNullOrWhiteSpace(ecn.Type.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Type.Name) : null,
                            EventCourseNamesId = (int)ecn.Type.Id,
                            ExternalReference = !string.IsNullOrWhiteSpace(ecn.Type.Reference) ? ecn.Type.Reference : null,
                            TotalBookings = ecn.Properties.Any(att => att.Name.ToString() == "Attendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) : 0,
                            VenueName = !string.IsNullOrWhiteSpace(ecn.Venue.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Venue.Name) : "",
                            MaxAttendees = ecn.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 100,
                            EventBookingDetail = l_CurrentEventBooking.FirstOrDefault(a => a.EventCourseId == ecn.Id),
                            EventBookingPendingDetail = l_CurrentPendingBookings.FirstOrDefault(a => a.EventCourseId == ecn.Id),
                            BookingConfirmationNeeded = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)PermissionKey.EventsBookingConfirmation && a.Value == "1"),
                            TextFontFamily = DataManager.Options.TextFamily,
                            TextFontFamilyBold = DataManager.Options.TextFamilyBold
                        };
                        // The colour and the status label come from the same call, made twice with
                        // the same item.
                        NewItem.StateColor = SetColorStateAndStatus(NewItem).Key;
                        NewItem.CurrentFilter = SetColorStateAndStatus(NewItem).Value;

                        if (!ShowEventsWithDate)
                        {
                            NewItem.firstWidthColumn = new GridLength(0.0, GridUnitType.Absolute);
                        }
                        // Added before the status filter so that the filter overlay can still
                        // offer statuses that are currently filtered out.
                        l_GlobalItemstoDraw.Add(NewItem);

                        if (FilterStates == null || FilterStates.Contains(NewItem.CurrentFilter))
                        {
                            if (EventsWithDates)
                            {
                                //Add new date into the connection to seperate events by date
                                if (e_Last == null || e_Last.Dates.FirstOrDefault().Start.Value.Date != ecn.Dates.FirstOrDefault().Start.Value.Date)
                                {
                                    var l_DateItem = new EventsListItem
                                    {
                                        EventDate = ecn.Dates.FirstOrDefault().Start.Value,
                                        ShowDate = true,
                                        ShowDefault = false,
                                        GridBackgroundColor = Color.Transparent,
                                        TextColor = DataManager.Options.PageBackgroundImageSource == null ? DataManager.Options.DarkGrey : DataManager.Options.AlternativeTextOnDarkBackground,
                                        TextFontFamily = DataManager.Options.TextFamily,
                                        TextFontFamilyBold = DataManager.Options.TextFamilyBold
                                    };
                                    l_ItemstoDraw.Add(l_DateItem);
                                }
                            }
                            l_ItemstoDraw.Add(NewItem);
                            // Only drawn events update e_Last, so headers follow the rows that are
                            // actually shown.
                            e_Last = ecn;
                        }
                    }
                    catch (Exception ex)
                    {
                        ex.ToString();
                    }
                }
            }

            // A row with the default date is always appended last, so the list never ends up
            // empty; the no-events check below ignores it.
            var dateitem = new EventsListItem
            {
                EventDate = default,
                ShowDate = true,
                ShowDefault = false,
                GridBackgroundColor = Color.Transparent,
                TextColor = DataManager.Options.DarkGrey,
                TextFontFamily = DataManager.Options.TextFamily,
                TextFontFamilyBold = DataManager.Options.TextFamilyBold
            };

            l_ItemstoDraw.Add(dateitem);

            lv_List.ItemsSource = l_ItemstoDraw;

            if (EventsWithDates)
            {
                // Scrolling happens only when the shown month is the current month.
                if (dt_CalendarMonth.Year == DateTime.Now.Year)
                {
                    if (dt_CalendarMonth.Month == DateTime.Now.Month)
                    {
                        // An exact match needs an item dated today at midnight; otherwise the
                        // first item after today's midnight is used, which can be a header or an
                        // event later today.
                        var todays_Item = l_ItemstoDraw.FirstOrDefault(f => f.EventDate == DateTime.Now.Date);

                        if (todays_Item == null)
                        {
                            todays_Item = l_ItemstoDraw.FirstOrDefault(f => f.EventDate > DateTime.Now.Date);
                        }

                        if (todays_Item != null)
                        {
                            lv_List.ScrollTo(todays_Item, ScrollToPosition.Start, true);
                        }
                    }
                }
            }

            // Counts only rows with a course or video call id above zero, so date headers and the
            // trailing row do not count as events.
            if (l_ItemstoDraw.Where(t => t.EventCourseId > 0 || t.VideoCallId > 0).Count() == 0)
            {
                lbl_NoEvents.IsVisible = true;
            }
        }

        /// <summary>
        /// Chooses a row colour and status label. The checks run in order and each later match
        /// overwrites the earlier one; an invite-only event the user has booked, without
        /// confirmation needed, ends as "Event Booked".
        /// </summary>
        KeyValuePair<Color, string> SetColorStateAndStatus(EventsListItem e_li)
        {
            string hex = DataManager.Options.DefaultAvailableEventHex;
            string availability = "Available";

            if (e_li.InviteOnly == 1)
            {
                hex = "#FFDC4E";
                availability = "Invite Only";
            }

            // Full only when no places remain after adding back cancellations: with 20 max, 20
            // booked and 2 cancelled there are 2 places, so the event is not full. With Cancelled
            // null, 20 of 20 is full.
            if (e_li.TotalBookings != null && e_li.MaxAttendees != null && (e_li.MaxAttendees.Value - e_li.TotalBookings.Value) == 0)
            {
                int totalAttendees = e_li.MaxAttendees.Value - e_li.TotalBookings.Value;
                if (e_li.Cancelled != null)
                {
                    totalAttendees = totalAttendees + e_li.Cancelled.Value;
                }

                if (totalAttendees == 0)
                {
                    hex = "#CCCCCC";
                    availability = "Event Full";
                }
            }

            //Rejected
            if (e_li.EventBookingPendingDetail != null && e_li.EventBookingDetail == null)
            {
                if (e_li.EventBookingPendingDetail.ManagerRejectedDate != null || e_li.EventBookingPendingDetail.OrganiserRejectedDate != null)
                {
                    hex = "#232629";
                    availability = "Event Rejected";
                }
                else
                {
                    hex = "#f49e5c";
                    availability = "Pending Approval";
                }
            }

            if (e_li.EventBookingDetail != null)
            {
                // When confirmation is needed, the booking's AttendanceConfirmed decides: null
                // needs action, 1 is booked, 0 is cancelled, and any other value keeps the earlier
                // state.
                if (e_li.BookingConfirmationNeeded)
                {
                    //Action needed
                    if (e_li.EventBookingDetail.AttendanceConfirmed == null)
                    {
                        hex = "#ee241f";
                        availability = "Action Required";
                    }

                    //Check booking decision
                    if (e_li.EventBookingDetail.AttendanceConfirmed != null)
                    {
                        if (e_li.EventBookingDetail.AttendanceConfirmed.Value == 1)
                        {
                            hex = "#3a9876";
                            availability = "Event Booked";
                        }
                        else if (e_li.EventBookingDetail.AttendanceConfirmed.Value == 0)
                        {
                            hex = "#ff557d";
                            availability = "Event Cancelled";
                        }
                    }
                }
                else
                {
                    // Without confirmation, a booking counts as cancelled if it has a cancellation
                    // date and as booked otherwise.
                    if (e_li.EventBookingDetail.CancelledDate != null)
                    {
                        hex = "#ff557d";
                        availability = "Event Cancelled";
                    }
                    else
                    {
                        hex = "#3a9876";
                        availability = "Event Booked";
                    }
                }
            }

            // Rows with course id -2 are video calls; Lv_List_ItemTapped uses the same value to
            // open a meeting. Cancelled equal to 1 marks the call as cancelled.
            if (e_li.EventCourseId == -2)
            {
                if (e_li.Cancelled != null && e_li.Cancelled == 1)
                {
                    hex = "#ff557d";
                    availability = "Video Call Cancelled";
                }
                else
                {
                    hex = "#00A98F";
                    availability = "Video Call";
                }
            }

            return new KeyValuePair<Color, string>(Color.FromHex(hex), availability);
        }

        /// <summary>
        /// Colour and label for request rows. Approval returns first, then decline; otherwise a
        /// TypeOfAction other than 1 gives "Outstanding Requests" and 1 keeps "Pending Approval".
        /// </summary>
        KeyValuePair<Color, string> SetPendingColorStateAndStatus(EventsListItem e_li)
        {
            string hex = "#f49e5c";
            string availability = "Pending Approval";

            if (e_li.ManagerApproved == true)
            {
                hex = "#3a9876";
                availability = "Approved";
                return new KeyValuePair<Color, string>(Color.FromHex(hex), availability);
            }

            if (e_li.ManagerDeclined == true)
            {
                hex = "#ff0000";
                availability = "Declined";
                return new KeyValuePair<Color, string>(Color.FromHex(hex), availability);
            }

            if (e_li.TypeOfAction != 1)
            {
                hex = "#cccccc";
                availability = "Outstanding Requests";
            }

            return new KeyValuePair<Color, string>(Color.FromHex(hex), availability);
        }

        /// <summary>
        /// Rebuilds the request list from the manager or team pending bookings, filtered by
        /// employee name, by events still in l_AllEvent and not in the past, and by the status
        /// filter; then binds it and stops the spinner.
        /// </summary>
        void DrawPendingApprovals()
        {
            //Check for search
            var s_Search = "";
            if (e_Search.Text != null)
            {
                s_Search = e_Search.Text;
            }

            sl_PendingApprovals.Children.Clear();

            var l_Items = new List<EventsListItem>();

            var pendingBookings = l_AllPendingBookings.ToList();

            // Null and any text other than "Team Requests" fall to the default branch, which uses
            // the manager list; the switch replaces the earlier copy in every case.
            switch (FilterRequest)
            {
                default:
                case "My Requests":
                    pendingBookings = l_ManagerPendingBookings.ToList();
                    break;
                case "Team Requests":
                    pendingBookings = l_TeamPendingBookings.ToList();
                    break;
            }

            // The search matches the employee's first name or surname, ignoring case.
            foreach (var epb in pendingBookings.Where(w => w.EmployeeFirstname.ToLower().Contains(s_Search.ToLower()) || w.EmployeeSurname.ToLower().Contains(s_Search.ToLower())))
            {
                // The event must be in l_AllEvent and start today or later, being compared against
                // yesterday's date; an event with no start is treated as starting today and kept.
                var ecn = l_AllEvent.FirstOrDefault(f => f.Id == epb.EventCourseId && ((f.Dates.FirstOrDefault().Start != null ? f.Dates.FirstOrDefault().Start.Value.Date : DateTime.Now.Date) > DateTime.Now.Date.AddDays(-1)));

                if (ecn != null)
                {
                    // True when this booking is not one of the current user's own pending
                    // bookings; only such rows get a TypeOfAction, which picks both the status and
                    // the cell template.
                    bool firstPending = l_CurrentPendingBookings.Count(c => c.Id == epb.Id) == 0;

                    var li_new = new EventsListItem
                    {
                        EventCourseId = (int)ecn.Id,
                        InviteOnly = ecn.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) : 0,
                        CourseType = ecn.Type.Properties != null ? ecn.Type.Properties.Any(cat => cat.Name.ToString() == "Category") ? ecn.Type.Properties.Where(w => w.Name.ToString() == "Category").FirstOrDefault().Value.ToString() : "" : "",
                        EventDate = ecn.Dates.FirstOrDefault().Start.Value,
                        CourseName = !string.IsNullOrWhiteSpace(ecn.Type.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Type.Name) : null,
                        EventCourseNamesId = (int)ecn.Type.Id,
                        ExternalReference = !string.IsNullOrWhiteSpace(ecn.Type.Reference) ? ecn.Type.Reference : null,
                        TotalBookings = ecn.Properties.Any(att => att.Name.ToString() == "Attendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) : 0,
                        VenueName = !string.IsNullOrWhiteSpace(ecn.Venue.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Venue.Name) : "",
                        MaxAttendees = ecn.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 100,
                        EventBookingDetail = l_CurrentEventBooking.FirstOrDefault(a => a.EventCourseId == ecn.Id),
                        EventBookingPendingDetail = l_CurrentPendingBookings.FirstOrDefault(a => a.EventCourseId == ecn.Id),
                        BookingConfirmationNeeded = DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == (int)PermissionKey.EventsBookingConfirmation && a.Value == "1"),
                        PendingMultiUserId = epb.MultiUserId,
                        ManagerApproved = epb.ManagerApprovedDate != null,
                        ManagerDeclined = epb.ManagerRejectedDate != null,
                        TextFontFamily = DataManager.Options.TextFamily,
                        TextFontFamilyBold = DataManager.Options.TextFamilyBold
                    };

                    if (firstPending)
                    {
                        if (epb.ManagerApprovedDate != null)
                        {
                            li_new.TypeOfAction = 2;
                        }
                        else
                        {
                            li_new.TypeOfAction = 1;
                        }
                    }

                    li_new.PendingName = epb.EmployeeFirstname + " " + epb.EmployeeSurname;
                    // The user's own requests get a second line naming the manager they were sent
                    // to.
                    if (!firstPending) li_new.PendingName += "\nSubmitted to "+epb.ManagerFirstname+" "+epb.ManagerSurname;

                    li_new.StateColor = SetPendingColorStateAndStatus(li_new).Key;
                    li_new.CurrentFilter = SetPendingColorStateAndStatus(li_new).Value;
                    // Each command captures its own row, so an approve or decline acts on the row
                    // it was triggered from. The cancel command also declines.
                    li_new.ApproveItem = new Command(() => { ApproveBooking(li_new); });
                    li_new.DeclineItem = new Command(() => { DeclineBooking(li_new); });
                    li_new.CancelItem = new Command(() => { DeclineBooking(li_new); });

                    if (FilterStates == null || FilterStates.Contains(li_new.CurrentFilter))
                    {
                        l_Items.Add(li_new);
                    }

                    // Added whatever the status filter, so the filter overlay can list every
                    // request status.
                    l_GlobalPendingItemstoDraw.Add(li_new);
                }
            }

            // Setting null first makes the list rebind even if the new list is treated as
            // unchanged.
            lv_ApprovalList.ItemsSource = null;
            lv_ApprovalList.ItemsSource = l_Items;

            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;

            // The message goes into sl_PendingApprovals, which this method clears at the start of
            // each draw.
            if (l_Items.Count == 0)
            {
                sl_PendingApprovals.Children.Add(new Label { Text = "No " + DataManager.Options.EventLabelText + " to be Approved", TextColor = DataManager.Options.PageBackgroundImageSource != null ? DataManager.Options.AlternativeTextOnDarkBackground : DataManager.Options.DarkText, FontSize = 15, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(5, 50, 5, 0) });
            }
        }

        /// <summary>
        /// Picks the request row template: TypeOfAction 0 uses the add-context cell, 2 the
        /// cancel-approval cell, and every other value, including 1, the default approval cell.
        /// </summary>
        public class EventsDataTemplateSelector : DataTemplateSelector
        {
            public DataTemplate DefaultTemplate { get; set; }

            public DataTemplate AddContextTemplate { get; set; }

            public DataTemplate CancelApprovalTemplate { get; set; }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                // Items must be EventsListItem objects; any other type makes this cast throw.
                var el = (EventsListItem)item;

                switch (el.TypeOfAction)
                {
                    case 0:
                        return AddContextTemplate;
                    case 2:
                        return CancelApprovalTemplate;
                    default:
                        return DefaultTemplate;
                }
            }
        }

        /// <summary>
        /// Approves a request. The event is fetched again to check capacity; if places remain, the
        /// manager's pending record is marked approved, queued, saved with a PUT, and on success
        /// SubmitPendingEventCompleted creates the booking.
        /// </summary>
        void ApproveBooking(EventsListItem eli)
        {
            //spinner
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Please wait...");
            }

            // The list is disabled until HideLoaderAndReDraw re-enables it, so no second action
            // can start meanwhile.
            lv_ApprovalList.IsEnabled = false;

            Course ecn = null;

            // Only records with a positive Id can be approved, since the save call puts that Id in
            // the URL.
            var e_Update = l_ManagerPendingBookings.FirstOrDefault(f => f.Id > 0 && f.EventCourseId == eli.EventCourseId && f.MultiUserId == eli.PendingMultiUserId);

            // Task.Run(...).Result waits for the reply, so this method does not return until the
            // event data has arrived.
            var (isSuccess, Query_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<Resultset>($"v2/event/{eli.EventCourseId}")).Result;

            if (isSuccess && Query_Result != null && Query_Result.Items.Count > 0)
            {
                ecn = (Course)Query_Result.Items[0];
            }

            //Block booking if capacity is zero
            if (ecn != null)
            {
                // The capacity check runs only when MaxAttendees is present and above zero; with
                // 10 max and 10 attendees the capacity is 0, so the approval stops with a warning.
                if (ecn.Properties.FirstOrDefault(w => w.Name.ToString() == "MaxAttendees") != null)
                {
                    if (Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) > 0)
                    {
                        var Capacity = Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) - (ecn.Properties.Any(att => att.Name.ToString() == "Attendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) : 0);

                        if (Capacity < 1)
                        {
                            OverlayController.HideOverlay();
                            DisplayAlert("Warning", HelperMethods.RemoveHtmlCodeFromString(ecn.Type.Name) + " is now fully booked on this date", "OK");
                            HideLoaderAndReDraw();
                            return;
                        }
                    }
                }
            }

            if (e_Update != null)
            {
                e_Update.ManagerApprovedDate = DateTime.Now;
                e_Update.ManagerRejectedDate = null;
                l_PendingsToSave.Add(e_Update);
                // Redrawn before the save so the row shows its approved state at once.
                DrawPendingApprovals();

                // The PUT body is a smaller copy with only the ids, the manager and the decision
                // dates.
                var epb = new EventPendingBooking
                {
                    Id = e_Update.Id,
                    MultiUserId = e_Update.MultiUserId,
                    ManagerMultiUserId = DataManager.MultiUser.MultiUserId,
                    ManagerApprovedDate = e_Update.ManagerApprovedDate,
                    ManagerRejectedDate = e_Update.ManagerRejectedDate,
                    EventCourseId = e_Update.EventCourseId
                };

                var (isSaveSuccess, Save_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/events/EventBookingPending?Id={e_Update.Id}", RequestMethod.PUT, epb)).Result;

                if (isSaveSuccess && Save_Result)
                {
                    SubmitPendingEventCompleted();
                    HideLoaderAndReDraw();
                }
                else
                {
                    HideLoaderAndReDraw();
                }
            }
            else
            {
                HideLoaderAndReDraw();
            }
        }

        /// <summary>
        /// Declines or cancels a request: the latest matching manager record is marked rejected,
        /// removed from the manager and all lists so it disappears on the redraw, queued, and sent
        /// with a PUT.
        /// </summary>
        void DeclineBooking(EventsListItem eli)
        {
            //spinner
            if (OverlayController != null && !OverlayController.IsOverlayVisible())
            {
                OverlayController.ShowOverlay();
                OverlayController.ChangeOverlayText("Please wait...");
            }

            lv_ApprovalList.IsEnabled = false;

            // LastOrDefault picks the most recent matching record; unlike approval, records
            // without a positive Id can be declined.
            var e_Update = l_ManagerPendingBookings.LastOrDefault(f => f.EventCourseId == eli.EventCourseId && f.MultiUserId == eli.PendingMultiUserId);

            if (e_Update != null)
            {
                e_Update.ManagerRejectedDate = DateTime.Now;
                e_Update.ManagerApprovedDate = null;

                // RemoveAll drops every record for this course and user, so duplicate entries are
                // removed together.
                l_ManagerPendingBookings.RemoveAll(r => r.EventCourseId == eli.EventCourseId && r.MultiUserId == eli.PendingMultiUserId);
                l_AllPendingBookings.RemoveAll(r => r.EventCourseId == eli.EventCourseId && r.MultiUserId == eli.PendingMultiUserId);
                l_PendingsToSave.Add(e_Update);

                var (isSuccess, Query_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<bool>($"/v1/events/CancelBooking", RequestMethod.PUT, e_Update)).Result;

                if (isSuccess && Query_Result)
                {
                    HideLoaderAndReDraw();
                }
                else
                {
                    HideLoaderAndReDraw();
                }
            }
            else
            {
                HideLoaderAndReDraw();
            }

            // The redraw runs on every path, including when no matching record was found.
            DrawPendingApprovals();
        }

        /// <summary>
        /// Posts to the main thread: hides the spinner and overlay, re-enables the request list,
        /// and removes the first queued save record; an empty queue's exception is swallowed.
        /// </summary>
        void HideLoaderAndReDraw()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ai_Loading.IsVisible = false;
                ai_Loading.IsRunning = false;
                OverlayController.HideOverlay();
                lv_ApprovalList.IsEnabled = true;
                try
                {
                    l_PendingsToSave.RemoveAt(0);
                }
                catch { }
            });
        }

        /// <summary>
        /// Finishes the save for the first queued record. An approval builds an event view from
        /// l_AllEvent and posts a new booking; a rejection sends the rejection date, user and
        /// course in the query string.
        /// </summary>
        void SubmitPendingEventCompleted()
        {
            if (l_PendingsToSave[0].ManagerApprovedDate != null)
            {
                try
                {
                    // Needs the event to be in l_AllEvent and to have a trainer, venue, type and
                    // organiser. A null throws, and the user is told that the booking failed.
                    Course ecn = l_AllEvent.FirstOrDefault(f => f.Id == l_PendingsToSave[0].EventCourseId);

                    //create booking
                    var eve = new Events_View
                    {
                        EventDate = ecn.Dates.FirstOrDefault().Start.Value,
                        EventCourseId = (int)ecn.Id,
                        EventTrainerId = (int)ecn.Trainer.Id,
                        EventVenueId = (int)ecn.Venue.Id,
                        EventCourseNamesId = (int)ecn.Type.Id,
                        EventCourseActive = ecn.Type.Active != false ? 1 : 0,
                        Attendees = ecn.Properties.Any(att => att.Name.ToString() == "Attendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) : 0,
                        EventOrganiser = (int)ecn.Organiser.UserId,
                        InviteOnly = ecn.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) : 0,
                        MinAttendees = ecn.Properties.Any(max => max.Name.ToString() == "MinAttendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MinAttendees").FirstOrDefault().Value) : 0,
                        MaxAttendees = ecn.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 100,
                        TotalBookings = ecn.Properties.Any(att => att.Name.ToString() == "Attendees") ? Convert.ToInt32(ecn.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value) : 0,
                        CourseName = !string.IsNullOrWhiteSpace(ecn.Type.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Type.Name) : "",
                        Trainer = !string.IsNullOrWhiteSpace(ecn.Trainer.Name) ? ecn.Trainer.Name : "",
                        Organiser = !string.IsNullOrWhiteSpace(ecn.Organiser.Firstname + ecn.Organiser.Surname) ? ecn.Organiser.Firstname + ecn.Organiser.Surname : "",
                        VenueName = !string.IsNullOrWhiteSpace(ecn.Venue.Name) ? HelperMethods.RemoveHtmlCodeFromString(ecn.Venue.Name) : "",
                        Address1 = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.Address1) ? ecn.Venue.Address.Address1 : "" : "",
                        Address2 = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.Address2) ? ecn.Venue.Address.Address2 : "" : "",
                        Address3 = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.Address3) ? ecn.Venue.Address.Address3 : "" : "",
                        Town = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.Town) ? ecn.Venue.Address.Town : "" : "",
                        County = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.County) ? ecn.Venue.Address.County : "" : "",
                        Postcode = ecn.Venue.Address != null ? !string.IsNullOrWhiteSpace(ecn.Venue.Address.Postcode) ? ecn.Venue.Address.Postcode : "" : "",
                        CourseType = ecn.Type.Properties != null ? ecn.Type.Properties.Any(cat => cat.Name.ToString() == "Category") ? ecn.Type.Properties.Where(w => w.Name.ToString() == "Category").FirstOrDefault().Value.ToString() : "" : "",
                        ExternalReference = !string.IsNullOrWhiteSpace(ecn.Type.Reference) ? ecn.Type.Reference : null,
                        Agenda = ecn.Type.Properties != null ? ecn.Type.Properties.Any(cat => cat.Name.ToString() == "Agenda") ? ecn.Type.Properties.Where(w => w.Name.ToString() == "Agenda").FirstOrDefault().Value.ToString() : "" : "",
                        StartDate = ecn.Dates.FirstOrDefault().Start.Value.ToString()
                    };

                    // The end date is copied only when the first date has one.
                    if (ecn.Dates.FirstOrDefault().End != null)
                    {
                        eve.EventEndDate = ecn.Dates.FirstOrDefault().End.Value;
                    }

                    try
                    {
                        // BookingId 0 with a fresh approval date; the event view and
                        // PendingSystemOnly go with the booking request.
                        var epb = new EventPendingBooking
                        {
                            BookingId = 0,
                            EventCourseId = l_PendingsToSave[0].EventCourseId,
                            ManagerMultiUserId = DataManager.MultiUser.MultiUserId,
                            MultiUserId = l_PendingsToSave[0].MultiUserId,
                            ManagerApprovedDate = DateTime.Now,
                            ManagerRejectedDate = null,
                            CreateDate = DateTime.Now,
                            ManagerFirstname = l_PendingsToSave[0].ManagerFirstname,
                            ManagerSurname = l_PendingsToSave[0].ManagerSurname,
                            EmployeeFirstname = l_PendingsToSave[0].EmployeeFirstname,
                            EmployeeSurname = l_PendingsToSave[0].EmployeeSurname,
                            EventLabelText = DataManager.Options.EventLabelText,
                            EventView = eve,
                            PendingSystemOnly = b_PendingMulti

                        };

                        var (isSuccess, Book_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<List<CreateEventBookingResult>>($"/v1/events/EventBooking", RequestMethod.POST, epb)).Result;

                        // The first result's booking id is kept in a new manager record, so the
                        // booked state can be matched later.
                        if (isSuccess && Book_Result != null && Book_Result.Count > 0)
                        {
                            l_ManagerPendingBookings.Add(new EventPendingBooking
                            {
                                BookingId = Book_Result[0].EventBookingId,
                                EventCourseId = l_PendingsToSave[0].EventCourseId,
                                ManagerMultiUserId = DataManager.MultiUser.MultiUserId,
                                MultiUserId = l_PendingsToSave[0].MultiUserId,
                                ManagerApprovedDate = DateTime.Now,
                                ManagerRejectedDate = null,
                                CreateDate = DateTime.Now
                            });
                        }

                        HideLoaderAndReDraw();
                    }
                    catch (Exception ex)
                    {
                        // An exception from the booking call is swallowed here; only exceptions
                        // from building the event view reach the outer catch and its fault
                        // message.
                        ex.ToString();
                    }

                }
                catch (Exception ex)
                {
                    ex.ToString();
                    DataManager.APIFaultMessage("events/EventBooking");
                }
            }
            else
            {
                // The rejection date is put into the URL with the default DateTime formatting of
                // string interpolation.
                var (isSuccess, Query_Result) = Task.Run(async () => await DataManager.api.CallApiAsync<List<CreateEventBookingResult>>($"/v1/events/RejectBooking?ManagerRejectedDate={l_PendingsToSave[0].ManagerRejectedDate}&MultiUserId={l_PendingsToSave[0].MultiUserId}&EventCourseId={l_PendingsToSave[0].EventCourseId}", RequestMethod.PUT)).Result;

                HideLoaderAndReDraw();
            }
        }

        /// <summary>
        /// Opens the page for the tapped row: a video meeting for course id -2, otherwise event
        /// details. RegisterClicked blocks further taps until the push has started.
        /// </summary>
        void Lv_List_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;

            Events_View ev = e.Item as Events_View;

            if (RegisterClicked) { return; }
            RegisterClicked = true;

            // Rows with course id 0 open nothing and release the guard.
            if (ev.EventCourseId == 0) { RegisterClicked = false; return; }

            if (ev.EventCourseId == -2)
            {
                //Video Call
                try
                {
                    List<VideoCallType> l_Types = new List<VideoCallType>
                    {
                        new VideoCallType{
                            Type = 189,
                            Id = ev.VideoCallId
                        }
                    };
                    // The video call is fetched with a PUT carrying a one-item type list; the call
                    // whose Id matches the row is opened.
                    var l_VC = Task.Run(async () => await DataManager.api.CallApiAsync<List<VideoCall>>("/v1/events/VideoCalls", RequestMethod.PUT, l_Types)).Result.Item2
                            .FirstOrDefault(t => t.Id == ev.VideoCallId);
                    if (l_VC != null)
                    {
                        Navigation.PushAsync(new VideoMeeting(DataManager, l_VC, this));
                    }

                    RegisterClicked = false;
                }
                catch (Exception)
                {
                    RegisterClicked = false;
                    DataManager.APIFaultMessage("events/VideoCalls");
                }
                return;
            }

            // First throws when the course is not in l_AllEvent; that exception is outside the try
            // below.
            Course ecn = l_AllEvent.First(f => f.Id == ev.EventCourseId);

            try
            {
                Navigation.PushAsync(new EventDetails(DataManager, this, ecn));
                //give it a moment to load new page so if they tap again it doesnt take them back
                Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                {
                    RegisterClicked = false;
                    return false;
                });
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Resets the search, the status filter and both lists, then switches to the chosen tab. A
        /// tab reloads only when its label is not already in the highlight colour.
        /// </summary>
        void SwitchTab(Tab TabToSwitchTo)
        {
            // The handler is detached while the text is cleared, so clearing does not start a draw
            // against half-switched state.
            e_Search.TextChanged -= E_Search_TextChanged;

            e_Search.Text = "";

            e_Search.TextChanged += E_Search_TextChanged;

            // Status filters are not carried between tabs because their statuses differ; venue,
            // type and request filters are kept.
            FilterStates = null;

            //Clear lists and return list state to first one, start the loading icon
            ai_Loading.IsRunning = true;
            ai_Loading.IsVisible = true;

            lv_List.ItemsSource = null;
            lv_ApprovalList.ItemsSource = null;

            switch (TabToSwitchTo)
            {
                case Tab.Events:
                    {
                        if (lbl_MyEvents.TextColor != (DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary))
                        {
                            ShowEventsWithDate = true;

                            lbl_MyEvents.TextColor = DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            lbl_Requests.TextColor = DataManager.Options.Secondary;
                            lbl_RegisterInterest.TextColor = DataManager.Options.Secondary;

                            lv_List.IsVisible = true;
                            lv_ApprovalList.IsVisible = false;

                            sl_PendingApprovals.Children.Clear();

                            lbl_NoEvents.IsVisible = false;

                            // Restores the month bar row that the undated tabs collapse to zero.
                            g_CalendarBody.RowDefinitions[0].Height = new GridLength(65, GridUnitType.Absolute);
                            g_MonthBar.IsVisible = true;

                            LoopThroughGetEventsPaged(5);

                            // Slides the request hint away, since it only applies to the Requests
                            // tab.
                            g_Banner.TranslateTo(0, -50, 500, Easing.CubicIn);
                        }
                        break;
                    }
                case Tab.Requests:
                    {
                        if (lbl_Requests.TextColor != (DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary))
                        {
                            ShowEventsWithDate = false;

                            lbl_Requests.TextColor = DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            lbl_MyEvents.TextColor = DataManager.Options.Secondary;
                            lbl_RegisterInterest.TextColor = DataManager.Options.Secondary;

                            lv_List.IsVisible = false;
                            lv_ApprovalList.IsVisible = true;

                            lbl_NoEvents.IsVisible = false;

                            g_CalendarBody.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                            g_MonthBar.IsVisible = false;

                            //Set to 1
                            LoopThroughGetEventsPaged(1, l_AllPendingBookings.Select(t => t.EventCourseId).Distinct().ToList());

                            // The hint is shown until the user dismisses it once in this process.
                            if (!HideHint)
                            {
                                ShowBannerHint();
                            }
                        }
                        break;
                    }
                case Tab.RegisterInterest:
                    {
                        if (lbl_RegisterInterest.TextColor != (DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary))
                        {
                            ShowEventsWithDate = false;
                            lbl_RegisterInterest.TextColor = DataManager.Options.AltPrimary == DataManager.Options.Primary ? DataManager.Options.Primary : DataManager.Options.AltPrimary;
                            lbl_MyEvents.TextColor = DataManager.Options.Secondary;
                            lbl_Requests.TextColor = DataManager.Options.Secondary;

                            sl_PendingApprovals.Children.Clear();

                            lv_List.IsVisible = true;
                            lv_ApprovalList.IsVisible = false;

                            lbl_NoEvents.IsVisible = false;

                            g_CalendarBody.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Absolute);
                            g_MonthBar.IsVisible = false;

                            //Get events
                            LoopThroughGetEventsPaged(6);

                            g_Banner.TranslateTo(0, -50, 500, Easing.CubicIn);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// The values are used only as switch labels in SwitchTab; the active tab itself is read
        /// from label colours.
        /// </summary>
        enum Tab
        {
            Events = 0,
            RegisterInterest = 1,
            Requests = 2
        }

        /// <summary>
        /// Shows the banner and slides it down from its hidden offset; the work is posted to the
        /// main thread, and any exception from posting is swallowed.
        /// </summary>
        void ShowBannerHint()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    g_Banner.IsVisible = true;
                    g_Banner.TranslateTo(0, 0, 500, Easing.CubicOut);
                });
            }
            catch
            {

            }
        }
    }
}
