/*
 * Builds a page listing the events assigned to the event trainer whose id is in
 * DataManager.MultiUser, split into today, earlier and later tabs. The constructor lays out a tab
 * strip above a list, with a status label and a loading indicator stacked over it, then starts
 * GetEvents without awaiting it. GetEvents downloads every event in the configured past-to-future
 * window once, keeps this trainer's events in l_AllEventDates, and draws the Current tab on the
 * main thread. After that, tapping a tab only re-filters the cached list through SwitchFilterTab
 * and DrawDates, and tapping a row opens EventRegister for that event.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class EventTrainerDates : MenuContainerPage
    {
        DataManager DataManager;
        Events_View eventsview;
        List<Events_View> l_Filtered = new List<Events_View>();
        /// <summary>
        /// Holds the trainer's events from the last successful download; every tab filters this
        /// list, so switching tabs never calls the API again.
        /// </summary>
        internal List<Events_View> l_AllEventDates = new List<Events_View>();

        ActivityIndicator ai_Loading;
        #region objects
        readonly Grid g_Body;
        readonly Label lbl_EventName;
        readonly Label lbl_Last7;
        readonly Label lbl_Next7;
        readonly Label lbl_Current;
        readonly ListView lv_Dates;
        Events p_parentpage;
        EventDetails p_eventdetails;
        #endregion
        #region values

        /// <summary>
        /// The tab that is selected, so either the last days, next days or current date results.
        /// </summary>

        Tab t_CurrentTab = Tab.Current;
        /// <summary>
        /// The tab labels take their day counts from EventTrainerPastDays and
        /// EventTrainerFutureDays, so the 7 in these member names need not match the text shown.
        /// </summary>
        private enum Tab
        {
            Last7Days,
            Current,
            Next7Days
        }
        DateTime dt_past;
        DateTime dt_future;
        int i_PageSize = 1000;
        int i_CurrentPage = 1;
        List<EventTrainerDateListItem> l_AllEventDatestoDraw;
        List<EventTrainerDateListItem> l_FutureEventDatestoDraw;
        #endregion
        #region flags
        bool b_UnTabbed = false;
        #endregion

        /// <summary>
        /// Event Trainer detailed view of using dates
        /// </summary>
        /// Many values are set here for the page layout this includes the ListView detail which details the contents of the ListView
        /// The api call for the contents of the ListView is started at the end of the constructor.
        public EventTrainerDates(DataManager dataManager) : base(false)
        {

            DataManager = dataManager;
            Title = DataManager.Options.EventLabelText + " Dates";

            if (DataManager.Options.BackgroundImage != null)
            {
                BackgroundColor = Color.White;
            }

            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            BackgroundColor = DataManager.Options.PageBackground;

            #region layout stuff

            // Row 0 is a fixed 50-unit tab strip and row 1 takes the remaining height; the list,
            // the status label and the loading indicator all share row 1 and overlap.
            g_Body = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            g_Body.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(50)
            });
            g_Body.RowDefinitions.Add(new RowDefinition
            {
                Height = new GridLength(1, GridUnitType.Star)
            });

            var sv_Tabs = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                Margin = 0
            };

            var sl_Tabs = new StackLayout
            {
                Spacing = 15,
                Margin = new Thickness(10, 0),
                BackgroundColor = DataManager.Options.PageBackground,
                Orientation = StackOrientation.Horizontal
            };
            sv_Tabs.Content = sl_Tabs;

            // Starts in the Primary colour because the first draw is the Current tab;
            // SwitchFilterTab reads these colours as the selected state.
            lbl_Current = new Label
            {
                Text = "Current",
                TextColor = DataManager.Options.Primary,
                FontSize = DataManager.Options.LargeTextSize,
                FontFamily = dataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.None
            };
            lbl_Current.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        // Taps are ignored while the indicator runs, which lasts until DrawDates
                        // first runs. If the download throws, DrawDates is never reached and the
                        // tabs stay unresponsive.
                        if (!ai_Loading.IsRunning)
                        {
                            SwitchFilterTab(Tab.Current);
                        }
                    })
                });
            sl_Tabs.Children.Add(lbl_Current);

            lbl_Last7 = new Label
            {
                Text = "Last " + dataManager.Options.EventTrainerPastDays.ToString() + " Days",
                TextColor = DataManager.Options.Secondary,
                FontSize = DataManager.Options.LargeTextSize,
                FontFamily = dataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.None
            };
            lbl_Last7.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (!ai_Loading.IsRunning)
                        {
                            SwitchFilterTab(Tab.Last7Days);
                        }
                    })
                });
            sl_Tabs.Children.Add(lbl_Last7);

            lbl_Next7 = new Label
            {
                Text = "Next " + DataManager.Options.EventTrainerFutureDays.ToString() + " Days",
                TextColor = DataManager.Options.Secondary,
                FontSize = DataManager.Options.LargeTextSize,
                FontFamily = dataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.None
            };
            lbl_Next7.GestureRecognizers.Add(
                new TapGestureRecognizer
                {
                    Command = new Command(() =>
                    {
                        if (!ai_Loading.IsRunning)
                        {
                            SwitchFilterTab(Tab.Next7Days);
                        }
                    })
                });
            sl_Tabs.Children.Add(lbl_Next7);

            g_Body.Children.Add(sv_Tabs);

            StackLayout v_FilterLabels = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
            };

            lv_Dates = new ListView
            {
                RowHeight = 60,
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
            };

            if (DataManager.Options.BackgroundImage != null)
            {
                lv_Dates.BackgroundColor = Color.White;
            }

            lv_Dates.ItemTemplate = new DataTemplate(typeof(ListViewDate));

            lv_Dates.ItemTapped += Lv_Dates_ItemTapped;
            // Added before lbl_EventName and ai_Loading, so those two are drawn above the list in
            // the same cell.
            g_Body.Children.Add(lv_Dates, 0, 1);

            lbl_EventName = new Label
            {
                Margin = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = DataManager.Options.DarkText,
                FontSize = DataManager.Options.PrimaryTextSize,
                FontFamily = dataManager.Options.TextFamily
            };

            g_Body.Children.Add(lbl_EventName, 0, 1);

            // Created running and visible so it shows from the moment the page appears until
            // DrawDates hides it.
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

            g_Body.Children.Add(ai_Loading, 0, 1);

            Content = g_Body;

            #endregion

            // GetEvents is async void, so the constructor returns before any data arrives and
            // exceptions are handled only inside GetEvents.
            GetEvents();
        }

        /// <summary>
        /// This method calls the api for what is contained in the ListView. It downloads all events within the configured past and future
        /// number of days, keeps those run by the current event trainer and then draws the dates of the current day.
        /// </summary> 
        async void GetEvents()
        {
            try
            {
                // The window runs from now minus EventTrainerPastDays to now plus
                // EventTrainerFutureDays. With 7 past days, today's date minus seven days becomes
                // the start.
                DateTime pastdate = DateTime.Now.AddDays(-DataManager.Options.EventTrainerPastDays);
                // These locals are strings in MMddyyyy form: two-digit month, two-digit day,
                // four-digit year. A day 5 in month 3 gives "0305" followed by the year.
                string dt_past = pastdate.ToString("MMddyyyy");
                DateTime todate = DateTime.Now.AddDays(DataManager.Options.EventTrainerFutureDays);
                string dt_future = todate.ToString("MMddyyyy");

                var results = await DataManager.api.CallApiAsync<AllEvents>("/v1/events/All?dt_Start=" + dt_past + "&dt_End=" + dt_future, RequestMethod.GET);
                // Only the second tuple item, the deserialised AllEvents, is used here.
                AllEvents l_allevents = results.Item2;
                // Events run by other trainers are dropped here, so no tab can show them.
                l_AllEventDates = l_allevents.l_AllEvents.Where(w => w.EventTrainerId == DataManager.MultiUser.EventTrainerId).ToList();
                // DrawDates changes views, and the code after the await may not be on the UI
                // thread, so the draw is posted to the main thread.
                global::Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    DrawDates("Current");
                });
            }
            catch (Exception e)
            {
                // Any failure, including a null result or list, ends here with the endpoint name
                // passed on for the fault message.
                DataManager.APIFaultMessage("events/All");
            }

        }

        /// <summary>
        /// Accepts "Current", "Next" or "Last". Any other string leaves l_Filtered as the previous
        /// call left it, and that list is drawn again.
        /// </summary>
        void DrawDates(string Filter)
        {
            

            // Every call hides the indicator, which also unlocks the tab taps on the first draw.
            ai_Loading.IsRunning = false;
            ai_Loading.IsVisible = false;
            l_AllEventDatestoDraw = new List<EventTrainerDateListItem>();

            switch (Filter)
            {
                case "Current":
                    // Comparisons use only the date part, so an event at any time today counts as
                    // Current, even if it has already passed. Null dates are skipped here and in
                    // the other cases, because the list item's Day and StartDate read
                    // EventDate.Value.
                    l_Filtered = l_AllEventDates.Where(w => w.EventDate != null && w.EventDate.Value.Date == DateTime.Now.Date).OrderBy(o => o.EventDate).ToList();
                    break;
                case "Next":
                    // Next covers everything after today up to the download window's end, in
                    // ascending order so the soonest event is first.
                    l_Filtered = l_AllEventDates.Where(w => w.EventDate != null && w.EventDate.Value.Date > DateTime.Now.Date).OrderBy(o => o.EventDate).ToList();
                    break;
                case "Last":
                    // Last is sorted descending so yesterday's events appear first.
                    l_Filtered = l_AllEventDates.Where(w => w.EventDate != null && w.EventDate.Value.Date < DateTime.Now.Date).OrderByDescending(o => o.EventDate).ToList();
                    break;
                default:
                    break;
            }

            foreach (var item in l_Filtered)
            {
                // Each event is copied field by field into a new display item that adds the
                // colours and fonts the row template binds to. Fields not listed here are not
                // carried over.
                EventTrainerDateListItem e = new EventTrainerDateListItem
                {
                    TextColour = DataManager.Options.DarkText,
                    BackgroundColour = Color.White,
                    Address1 = item.Address1,
                    Address2 = item.Address2,
                    Address3 = item.Address3,
                    Agenda = item.Agenda,
                    Attendees = item.Attendees,
                    Cancelled = item.Cancelled,
                    County = item.County,
                    CourseName = item.CourseName,
                    CourseType = item.CourseType,
                    EventCost = item.EventCost,
                    EventCourseActive = item.EventCourseActive,
                    EventCourseId = item.EventCourseId,
                    EventCourseNamesId = item.EventCourseNamesId,
                    EventDate = item.EventDate,
                    EventEndDate = item.EventEndDate,
                    EventOrganiser = item.EventOrganiser,
                    EventTrainerId = item.EventTrainerId,
                    EventVenueId = item.EventVenueId,
                    ExternalReference = item.ExternalReference,
                    InviteOnly = item.InviteOnly,
                    MaxAttendees = item.MaxAttendees,
                    MinAttendees = item.MinAttendees,
                    MultiId = item.MultiId,
                    Organiser = item.Organiser,
                    Postcode = item.Postcode,
                    TotalBookings = item.TotalBookings,
                    Town = item.Town,
                    Trainer = item.Trainer,
                    VenueName = item.VenueName,
                    DividerColour = DataManager.Options.PageBackground,
                    TextFontFamily = DataManager.Options.TextFamily,
                    TextFontFamilyBold = DataManager.Options.TextFamilyBold
                };
                l_AllEventDatestoDraw.Add(e);
            }

            // A new list is assigned on every draw, and that reassignment is what refreshes the
            // ListView.
            lv_Dates.ItemsSource = l_AllEventDatestoDraw;

            if (l_AllEventDatestoDraw.Count == 0)
            {
                // The label sits over the empty list in row 1, so "No dates" is what the user sees
                // for an empty tab.
                lbl_EventName.Text = "No dates";
            }
            else
            {
                lbl_EventName.Text = "";
            }
        }


        /// <summary>
        /// This method calls when a tab is called this changes colour of the tabs and redraws the dates with the filter of the
        /// selected tab.
        /// </summary>
        private void SwitchFilterTab(Tab MapTabToSwitchTo)
        {
            // The selected tab is worked out from label colours. A tap on the tab already in
            // Primary does nothing, so it causes no redraw.
            switch (MapTabToSwitchTo)
            {
                case Tab.Current:
                    if (lbl_Current.TextColor != DataManager.Options.Primary)
                    {
                        lbl_Current.TextColor = DataManager.Options.Primary;
                        lbl_Next7.TextColor = DataManager.Options.Secondary;
                        lbl_Last7.TextColor = DataManager.Options.Secondary;
                        // Redraws from the cached l_AllEventDates, so the result reflects only
                        // what was downloaded when the page was built.
                        DrawDates("Current");
                    }
                    break;
                case Tab.Last7Days:
                    if (lbl_Last7.TextColor != DataManager.Options.Primary)
                    {
                        lbl_Current.TextColor = DataManager.Options.Secondary;
                        lbl_Next7.TextColor = DataManager.Options.Secondary;
                        lbl_Last7.TextColor = DataManager.Options.Primary;
                        // Maps to the "Last" filter string in DrawDates, which shows events before
                        // today.
                        DrawDates("Last");

                    }
                    break;
                case Tab.Next7Days:
                    if (lbl_Next7.TextColor != DataManager.Options.Primary)
                    {
                        lbl_Current.TextColor = DataManager.Options.Secondary;
                        lbl_Next7.TextColor = DataManager.Options.Primary;
                        lbl_Last7.TextColor = DataManager.Options.Secondary;
                        // Maps to the "Next" filter string in DrawDates, which shows events after
                        // today.
                        DrawDates("Next");

                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the registration page for the tapped row without awaiting the navigation.
        /// </summary>
        private void Lv_Dates_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null; // de-select the row
            // The rows are EventTrainerDateListItem objects, which derive from Events_View, so
            // this cast gets the full event with its copied fields.
            Events_View selecteditem = e.Item as Events_View;
            Navigation.PushAsync(new EventRegister(DataManager, selecteditem));
        }
    }
}
