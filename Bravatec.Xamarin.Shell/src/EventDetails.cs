/*
 * Builds a details page for one event course and decides which booking actions the current user
 * may take on it. The constructor blocks on a v2 event fetch for extra properties, then lays out
 * the date, location, online id, organiser, attendance, what-to-expect and agenda sections, along
 * with the calendar and document buttons. A geocoding callback fills the top row with a map, a
 * configured image or a "Map Unavailable" label. The constructor's last step, PrepareEventDetails,
 * reads the user's current booking from the parent page and shows or hides the book, confirm,
 * cancel, waiting-list and book-staff buttons on the main thread. Booking and confirmation then go
 * to the API. On success, event-related pages are pruned from the navigation stack and a fresh
 * Events page is pushed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

using Plugin.Media;
using Plugin.Media.Abstractions;

using PCLStorage;

using Plugin.Calendars.Abstractions;
using Plugin.Calendars;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using FFImageLoading.Forms;
using System.Net.Http;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Builds every control in code inside the constructor. Fields hold the controls that later
    /// callbacks toggle after layout.
    /// </summary>
    public class EventDetails : MenuContainerPage
    {
        private DataManager DataManager;
        private StackLayout sl_EventDetails;
        private StackLayout sl_ActionButtons;
        private Grid g_Body;
        private Label lbl_Header_Date;
        private Label lbl_Header_Time;
        private Label lbl_Date;
        private Label lbl_Time;
        private Label lbl_note;

        /// <summary>
        /// Set when the page is opened from Events, otherwise p_AlternativeParent is set from the
        /// same argument. Later code null-checks this field to tell which parent supplied the
        /// booking lists.
        /// </summary>
        public Events p_parentpage;
        /// <summary>
        /// Supplies l_CurrentEventBooking in PrepareEventDetails when there is no Events parent.
        /// </summary>
        private PathwayAction p_AlternativeParent;
        /// <summary>
        /// The course being shown. Its Properties list of name/value pairs is searched by name
        /// ("Attendees", "Cancelled", "MaxAttendees", "InviteOnly", "Agenda") throughout the page.
        /// </summary>
        internal Bravatec.Core.Models.Api.Event.Course ev;
        /// <summary>
        /// Looked up from the Events parent's course names by type id. It stays null when the
        /// parent is a PathwayAction.
        /// </summary>
        private EventCourseNames ecn;

        private Map m_Map;
        private Button btn_BookEvent, btn_BookStaff;

        /// <summary>
        /// Result of geocoding the venue postcode. SetUpMap and the directions pin handler read its
        /// latitude and longitude.
        /// </summary>
        private Location l_location;
        private ActivityIndicator ai_Loading;
        private Button btn_ConfirmEvent;
        private Button btn_CancelEvent;
        private Button btn_Documents;
        private Button btn_AddToCalendar;
        private Button btn_WaitingListEvent;
        private Frame f_note;
        private Map m_Map_Directions;
        public bool b_Reload = false;
        CachedImage eventImage;

        /// <summary>
        /// Filled from a "Book Staff" booking response with the users whose SiteId matches the
        /// current user's site. The field is internal, so other pages in the assembly can read it.
        /// </summary>
        internal List<MultiUser> l_SiteManagers = new List<MultiUser>();
        /// <summary>
        /// Filled from the same response with the users whose SiteId is 0.
        /// </summary>
        internal List<MultiUser> l_HOManagers = new List<MultiUser>();
        private List<GenericLink> l_RequestLinks = new List<GenericLink>();
        private Grid eventGrid;

        /// <summary>
        /// Filled from the "OnlineId" property of the v2 event fetch in the constructor. It stays
        /// empty when that fetch fails or has no such property, which hides the Online Id section.
        /// </summary>
        string s_OnlineId = "";
        /// <summary>
        /// Filled from the "Arrangments" property, spelled as it stands, of the same fetch. When
        /// blank, the What to expect section is omitted.
        /// </summary>
        string What_To_Expect = "";
        /// <summary>
        /// Set in PrepareEventDetails from the "WaitingListAllowed" property. Only the value 1
        /// triggers the waiting-list lookup, while any value above 0 lets a full event hide the
        /// book button.
        /// </summary>
        int i_AllowWaitingList = 0;
        ActivityIndicator ai_EventImage = new ActivityIndicator
        {
            IsRunning = true,
            IsVisible = true,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        /// <summary>
        /// s_Title is the page title before " Details" is appended. It is reused for the "Booked"
        /// note text.
        /// </summary>
        private string s_Title = "", s_TitleDetails = "";
        /// <summary>
        /// True only for a dated event whose start day is before today; computed once in the
        /// constructor.
        /// </summary>
        private bool PastEvent;
        /// <summary>
        /// mainparentpage must be an Events or a PathwayAction page. Any other non-null type makes
        /// the cast throw.
        /// </summary>
        public EventDetails(DataManager dataManager, object mainparentpage, Bravatec.Core.Models.Api.Event.Course course) : base(false)
        {
            DataManager = dataManager;

            // The parent type decides which booking lists PrepareEventDetails reads and whether
            // the pending-multi flags apply at all.
            if (mainparentpage is Events)
            {
                p_parentpage = (Events)mainparentpage;
            }
            else
            {
                p_AlternativeParent = (PathwayAction)mainparentpage;
            }

            ev = course;
            // Only overrides the page background when a background image is configured.
            if (DataManager.Options.BackgroundImage != null)
                BackgroundImageSource = DataManager.Options.BackgroundImage;


            // Any failure in this fetch, including an empty Items list, is swallowed. s_OnlineId
            // and What_To_Expect then stay empty and the page is built without them.
            try
            {
                // Task.Run moves the async call onto a pool thread and .Result waits for it. This
                // way the constructor has the extra properties before it builds any labels.
                var getEvent = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>("/v2/event/" + ev.Id.ToString(),
                    Bravatec.Xamarin.Forms.RequestMethod.Get, null, null, false);
                }).Result;
                // CallApiAsync returns a tuple: Item1 is the success flag and Item2 is the
                // deserialised payload.
                var bool_getEvent = getEvent.Item1;
                var resultset_getEvent = getEvent.Item2;
                if (bool_getEvent && resultset_getEvent != null)
                {
                    // Takes the first item as the full course record. An empty list throws here,
                    // and the catch below handles it.
                    var result = (Bravatec.Core.Models.Api.Event.Course)resultset_getEvent.Items[0];
                    // Any checks that the property exists; FirstOrDefault then takes the first
                    // match. An absent property yields "".
                    s_OnlineId = result.Properties.Any(onl => onl.Name.ToString() == "OnlineId") ? result.Properties.Where(w => w.Name.ToString() == "OnlineId").FirstOrDefault().Value.ToString() : "";
                    What_To_Expect = result.Properties.Any(onl => onl.Name.ToString() == "Arrangments") ? result.Properties.Where(w => w.Name.ToString() == "Arrangments").FirstOrDefault().Value.ToString() : "";
                }
            }
            catch (Exception e) { }

            // With a PageTitles entry for "Events", the title is the HTML-stripped type name, a
            // colon and that entry. For type "First Aid" and entry "Events" this gives "First Aid:
            // Events". Without the entry it is just "Events".
            s_Title = (DataManager.Options.PageTitles != null && (DataManager.Options.PageTitles).Keys.Contains("Events")) ? HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name ?? ev.Type.Name) + ": " + DataManager.Options.PageTitles["Events"] : "Events";

            // Drops only the final character, so "First Aid: Events" becomes "First Aid: Event"
            // and a bare "Events" becomes "Event".
            if (s_Title.EndsWith("Events", StringComparison.CurrentCulture))
            {
                s_Title = s_Title.Substring(0, s_Title.Length- 1);
            }

            // Example result: "First Aid: Event Details", which becomes the page Title.
            s_TitleDetails = s_Title + " Details";

            Title = s_TitleDetails;

            // Both navigation bar settings come from the app options, not from the event.
            NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
            NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

            // Compares today's date at midnight with the full start time. An event starting at
            // 09:00 today is therefore not past until tomorrow. DateTime.MinValue counts as no
            // date, so undated events are never past.
            PastEvent = ev.Dates.FirstOrDefault().Start != null && DateTime.Now.Date > ev.Dates.FirstOrDefault().Start.Value && ev.Dates.FirstOrDefault().Start != DateTime.MinValue;

            g_Body = new Grid
            {
                Padding = 0,
                ColumnSpacing = 0,
                RowSpacing = 0,
                BackgroundColor = DataManager.Options.PageBackground
            };
            // Row 0 holds the map, fallback image or spinner and starts at a fixed 280. The
            // geocode callback switches it to Auto.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(280) });
            // Row 1 takes the remaining height for the details stack.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Row 2 sizes to the action buttons and the status note.
            g_Body.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

            // Text colour switches to the light variant when a page background image sits behind
            // the content.
            lbl_note = new Label
            {
                Text = "",
                TextColor = DataManager.Options.PageBackgroundImageSource != null ? DataManager.Options.AlternativeTextOnDarkBackground : DataManager.Options.DarkText,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamilyBold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // Wraps lbl_note. PrepareEventDetails adds it to the action panel to show a status
            // such as "Invite Only" or "Request Submitted" in place of buttons.
            f_note = new Frame
            {
                Padding = 20,
                HasShadow = false,
                Content = lbl_note,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent
            };

            // Collects the label/value pairs for row 1 in display order.
            sl_EventDetails = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 20)
            };

            // Date
            sl_EventDetails.Children.Add(new FontLabel
            {
                Text = "Date:",
                FontFamily = dataManager.Options.TextFamilyLight,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontSize = dataManager.Options.SecondaryTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            });
            // Holds the formatted date range, or a register-interest message when the event has no
            // confirmed date.
            lbl_Date = new FontLabel
            {
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontSize = dataManager.Options.SecondaryTextSize,
                FontFamily = dataManager.Options.TextFamily,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            // A start of DateTime.MinValue is treated the same as a missing start, meaning the
            // event has no confirmed date.
            if (ev.Dates.FirstOrDefault().Start != null && ev.Dates.FirstOrDefault().Start.Value != DateTime.MinValue)
            {
                // Format is weekday name, a comma, the day number, then the abbreviated month and
                // four-digit year.
                lbl_Date.Text = ev.Dates.FirstOrDefault().Start.Value.DayOfWeek + ", " + ev.Dates.FirstOrDefault().Start.Value.Day + " " + ev.Dates.FirstOrDefault().Start.Value.ToString("MMM yyyy");
                bool clock24hr = dataManager.Options.EventsShowDate24hr;
                // A start exactly at midnight is treated as date-only, so no time is appended.
                if (ev.Dates.FirstOrDefault().Start.Value.TimeOfDay.Ticks != 0)
                {
                    // EventsShowDate24hr picks "HH:mm" (for example 14:30) over the 12-hour "hh:mm
                    // tt" (02:30 PM).
                    lbl_Date.Text += " at " + (!clock24hr ? ev.Dates.FirstOrDefault().Start.Value.ToString("hh:mm tt") :  ev.Dates.FirstOrDefault().Start.Value.ToString("HH:mm"));
                }
                // An end whose Ticks are 0 is the default DateTime and is treated as no end.
                if (ev.Dates.FirstOrDefault().End != null && ev.Dates.FirstOrDefault().End.Value.Ticks != 0)
                {
                    // A multi-day event gets the end date appended in the same format. A same-day
                    // event only gets the end time after " till ".
                    if (ev.Dates.FirstOrDefault().Start.Value.Date != ev.Dates.FirstOrDefault().End.Value.Date)
                    {
                        lbl_Date.Text += " till " + ev.Dates.FirstOrDefault().End.Value.DayOfWeek + ", " + ev.Dates.FirstOrDefault().End.Value.Day + " " + ev.Dates.FirstOrDefault().End.Value.ToString("MMM yyyy");
                        if (ev.Dates.FirstOrDefault().End.Value.Date == ev.Dates.FirstOrDefault().Start.Value.Date)
                            lbl_Date.Text += " at " + (!clock24hr ? ev.Dates.FirstOrDefault().End.Value.ToString("hh:mm tt") : ev.Dates.FirstOrDefault().End.Value.ToString("HH:mm"));
                    }
                    else
                        lbl_Date.Text += " till " + (!clock24hr ? ev.Dates.FirstOrDefault().End.Value.ToString("hh:mm tt") : ev.Dates.FirstOrDefault().End.Value.ToString("HH:mm"));
                }
            }
            else
                lbl_Date.Text = "This event does not have a confirmed date. If you would like to attend or be notified when a date has been added, please click the 'Register Interest' button below.";
            // Added after every branch, so the Date heading always has a value line under it.
            sl_EventDetails.Children.Add(lbl_Date);

            // Location
            sl_EventDetails.Children.Add(new FontLabel
            {
                Text = "Location:",
                FontFamily = dataManager.Options.TextFamilyLight,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontSize = DataManager.Options.SecondaryTextSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 15, 0, 0)
            });
            // Each venue and address part becomes its own label, and blank parts are skipped
            // rather than shown as empty lines.
            if (!string.IsNullOrWhiteSpace(ev.Venue.Name))
            {
                sl_EventDetails.Children.Add(new FontLabel
                {
                    Text = HelperMethods.RemoveHtmlCodeFromString(ev.Venue.Name),
                    FontFamily = dataManager.Options.TextFamily,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                });
            }
            // Without an Address object only the venue name, if any, appears under Location.
            if (ev.Venue.Address != null)
            {
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.Address1))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.Address1,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.Address2))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.Address2,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.Address3))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.Address3,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.Town))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.Town,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.County))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.County,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
                if (!string.IsNullOrWhiteSpace(ev.Venue.Address.Postcode))
                {
                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = ev.Venue.Address.Postcode,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
            }

            // The Online Id section appears only when the v2 fetch supplied a non-blank value.
            if (!string.IsNullOrWhiteSpace(s_OnlineId))
            {
                sl_EventDetails.Children.Add(new FontLabel
                {
                    Text = "Online Id:",
                    Margin = new Thickness(0, 15, 0, 0),
                    FontFamily = dataManager.Options.TextFamilyLight,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                });
                // The value label becomes tappable so the id can be opened as a link.
                var tapGestureRecognizerToOnlineId = new TapGestureRecognizer();
                var lbl_OnlineId = new FontLabel
                {
                    Text = HelperMethods.RemoveHtmlCodeFromString(s_OnlineId),
                    FontFamily = dataManager.Options.TextFamily,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                };
                lbl_OnlineId.GestureRecognizers.Add(tapGestureRecognizerToOnlineId);
                sl_EventDetails.Children.Add(lbl_OnlineId);
                tapGestureRecognizerToOnlineId.Tapped += async (s, e) =>
                {
                    // The sheet offers Cancel and a single Yes button. Any result other than the
                    // exact "Cancel" text opens the link.
                    var answer = await DisplayActionSheet("Go to Link", "Cancel", "Yes");
                    if (answer != "Cancel")
                    {
                        // Navigate to new page
                        Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(HelperMethods.StripUniCodeFromString(lbl_OnlineId.Text));
                    }
                };
            }

            // Organiser
            if (ev.Organiser != null && ev.Organiser.Firstname != null)
            {
                sl_EventDetails.Children.Add(new FontLabel
                {
                    Text = DataManager.Options.EventLabelText + " Organiser:",
                    Margin = new Thickness(0, 15, 0, 0),
                    FontFamily = dataManager.Options.TextFamilyLight,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                });
                sl_EventDetails.Children.Add(new FontLabel
                {
                    Text = ev.Organiser.Firstname,
                    Margin = new Thickness(0, 0, 0, 10),
                    FontFamily = dataManager.Options.TextFamily,
                    TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                    FontSize = DataManager.Options.SecondaryTextSize,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start
                });
            }

            // The attendance line needs both MaxAttendees and Attendees properties; otherwise it
            // is omitted.
            if (ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees"))
            {
                if (ev.Properties.Any(att => att.Name.ToString() == "Attendees"))
                {
                    // The inner Any repeats the outer check, so the 0 fallback is never reached
                    // inside this block.
                    int MaxAttendees =  ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 0;
                    // Net attendees are Attendees minus Cancelled, with Cancelled taken as 0 when
                    // absent. For example, 12 booked and 2 cancelled gives 10.
                    int Attendees = Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault().Value)
                                    - Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0);
                    // Default text shows net against maximum, for example "Attendees: 10 / 20".
                    var attTxt = $"Attendees: {Attendees} / {Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value)}";
                    // With 10 net and a maximum of 10, the text becomes "Fully booked". A maximum
                    // of 0 never counts as full, so it shows "Attendees: 10 / 0".
                    if (ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees") && MaxAttendees > 0 && Attendees >= MaxAttendees)
                    {
                        attTxt = "Attendees: Fully booked";
                    }

                    sl_EventDetails.Children.Add(new FontLabel
                    {
                        Text = attTxt,
                        FontFamily = dataManager.Options.TextFamily,
                        TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                        FontSize = DataManager.Options.SecondaryTextSize,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start
                    });
                }
            }

            // What to Expect
            ecn = p_parentpage?.l_CourseNames.FirstOrDefault(t => t.EventCourseNamesId == ev.Type.Id);
            // The heading and value are built unconditionally but added only when What_To_Expect
            // has content.
            var eventWhatToExpectLbl = new FontLabel
            {
                Text = "What to expect:",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontFamily = dataManager.Options.TextFamilyLight,
                FontSize = DataManager.Options.SecondaryTextSize,
                Margin = new Thickness(0, 15, 0, 0)
            };

            var eventWhatToExpectDetails = new FontLabel()
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = DataManager.Options.SecondaryTextSize
            };

            // The whitespace check already covers the empty case, so the section appears only for
            // text with visible characters.
            if (!string.IsNullOrEmpty(What_To_Expect) && !string.IsNullOrWhiteSpace(What_To_Expect))
            {
                eventWhatToExpectDetails.Text = Bravatec.Xamarin.Forms.StringExtentions.ConvertUnicode(What_To_Expect);

                sl_EventDetails.Children.Add(eventWhatToExpectLbl);
                sl_EventDetails.Children.Add(eventWhatToExpectDetails);
            }

            // Agenda
            var eventAgendaLbl = new FontLabel
            {
                Text = "Agenda:",
                HorizontalOptions = LayoutOptions.Start,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontFamily = dataManager.Options.TextFamilyLight,
                FontSize = DataManager.Options.SecondaryTextSize,
                Margin = new Thickness(0, 15, 0, 0)
            };

            var lbl_agenda = new FontLabel
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = DataManager.Options.AlternativeTextOnDarkBackground,
                FontFamily = dataManager.Options.TextFamily,
                FontSize = DataManager.Options.SecondaryTextSize
            };
            // Opens whatever URL GetUrlFromString extracts from the displayed agenda text, not the
            // raw property value.
            var tapGestureRecognizerToAgenda = new TapGestureRecognizer();
            tapGestureRecognizerToAgenda.Tapped += async (s, e) =>
            {
                var answer = await DisplayActionSheet("Go to Link", "Cancel", "Yes");
                if (answer != "Cancel")
                {
                    // Navigate to new page
                    Bravatec.Xamarin.Forms.HelperMethods.OpenLinkInNewPage(HelperMethods.GetUrlFromString(lbl_agenda.Text));
                }
            };

            // Reads the course's own "Agenda" property. The section is skipped when it is missing
            // or blank.
            if (!string.IsNullOrWhiteSpace(ev.Properties.Any(cat => cat.Name.ToString() == "Agenda") ? ev.Properties.Where(w => w.Name.ToString() == "Agenda").FirstOrDefault().Value.ToString() : ""))
            {
                // HTML is stripped before display. The tap handler later searches this stripped
                // text for a URL.
                lbl_agenda.Text = HelperMethods.RemoveHtmlCodeFromString(ev.Properties.Where(w => w.Name.ToString() == "Agenda").FirstOrDefault().Value.ToString());

                // The tap recognizer is attached only when a non-empty URL is found. If extraction
                // throws, the agenda is shown but is not tappable.
                try
                {
                    if (HelperMethods.GetUrlFromString(lbl_agenda.Text) != null && HelperMethods.GetUrlFromString(lbl_agenda.Text) != "")
                    {
                        lbl_agenda.GestureRecognizers.Add(tapGestureRecognizerToAgenda);
                    }
                }
                catch { }

                sl_EventDetails.Children.Add(eventAgendaLbl);
                sl_EventDetails.Children.Add(lbl_agenda);
            }

            // Always added. Its handler builds a device calendar entry from the venue and first
            // date.
            btn_AddToCalendar = new BackgroundButton
            {
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                Text = "Add To Calendar",
                BackgroundColor = DataManager.Options.PrimaryAppColour,
                TextColor = DataManager.Options.ButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "evnts_evntDetails_AddToCalBtn"
            };
            btn_AddToCalendar.Clicked += async (sender, e) =>
            {
                try
                {
                    string s_Address = "";
                    // Without an Address object the calendar entry's location stays "".
                    if (ev.Venue.Address != null)
                    {
                        // Blank parts become "", so the Aggregate below can skip them.
                        var addressLines = new string[]
                        {
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.Address1) ? ev.Venue.Address.Address1 : "",
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.Address2) ? ev.Venue.Address.Address2 : "",
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.Address3) ? ev.Venue.Address.Address3 : "",
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.Town) ? ev.Venue.Address.Town : "",
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.County) ? ev.Venue.Address.County : "",
                            !string.IsNullOrWhiteSpace(ev.Venue.Address.Postcode) ? ev.Venue.Address.Postcode : ""
                        };
                        // Aggregate seeds with the first line and appends ", part" only for
                        // non-blank later parts. Parts "A1", "", "T", "", "", "P" give "A1, T, P".
                        s_Address = addressLines.Aggregate((arg1, arg2) => arg1 + (!string.IsNullOrWhiteSpace(arg2) ? ", " + arg2 : ""));
                    }

                    // Asks once for calendar access and re-checks. If still not granted, the user
                    // is sent to app settings and nothing is added.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
                    if (status != PermissionStatus.Granted)
                    {
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);
                        status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
                        if (status != PermissionStatus.Granted)
                        {
                            await DisplayAlert("Permission required", "Before we can add events to your calendar, you'll first need to grant us the calendar permission from your settings menu.", "OK");
                            CrossPermissions.Current.OpenAppSettings();
                            return;
                        }
                    }
                    // GetCalendarsAsync runs only after permission is granted.
                    IList<Calendar> calendars = await CrossCalendars.Current.GetCalendarsAsync();

                    // Only calendars that accept new events are offered. The "account - name"
                    // label is also what the chosen sheet entry is matched against below.
                    var calendarNames = calendars.Where(calendar => calendar.CanEditEvents).Select(calendar => calendar.AccountName + " - " + calendar.Name);

                    if (!calendarNames.Any())
                    {
                        await DisplayAlert("No Writable Calendar Found", "Unfortunately, we couldn't find any writable calendars on this device.", "OK");
                    }
                    else
                    {
                        // Start falls back to now when the first date has none. End falls back to
                        // start plus one hour, then to now. Example: start 10:00 with no end gives
                        // 10:00 to 11:00.
                        var calendarEvent = new CalendarEvent
                        {
                            Name = HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name),
                            Start = ev.Dates.FirstOrDefault().Start ?? DateTime.Now,
                            End = ev.Dates.FirstOrDefault().End ?? ev.Dates.FirstOrDefault().Start?.AddHours(1) ?? DateTime.Now,
                            Location = s_Address,
                            Description = ev.Type.Properties == null ? "" : ev.Type.Properties.Any(cat => cat.Name.ToString() == "Agenda") ? ev.Type.Properties.Where(w => w.Name.ToString() == "Agenda").FirstOrDefault().Value.ToString() : ""
                        };

                        // Wrapped in an Action so the sheet and the calendar write run through
                        // Device.BeginInvokeOnMainThread.
                        var addToCalendar = new Action(async () =>
                        {
                            string action = await DisplayActionSheet("Select Calendar", "Cancel", null,
                                            calendarNames.ToArray());
                            Calendar selectedInDialog = null;
                            // A null result (sheet dismissed) adds nothing. "Cancel" matches no
                            // calendar label, so it also adds nothing.
                            if (action != null)
                            {
                                // The loop does not stop at the first match, so if two calendars
                                // share a label the last one is used.
                                foreach (Calendar calendar in calendars)
                                {
                                    if (action.Equals(calendar.AccountName + " - " + calendar.Name))
                                    {
                                        selectedInDialog = calendar;
                                    }
                                }

                                if (selectedInDialog != null)
                                {
                                    // AddOrUpdateEventAsync writes to the chosen calendar; the
                                    // alert follows only after it completes.
                                    await CrossCalendars.Current.AddOrUpdateEventAsync(selectedInDialog, calendarEvent);

                                    await DisplayAlert("Event Created", "The Event has been added to your calender", "OK");
                                }
                            }
                        });

                        Device.BeginInvokeOnMainThread(addToCalendar);
                    }
                }
                catch (Exception)
                {
                    // Errors thrown before the sheet is queued land here. Errors inside the queued
                    // action run after this try has exited.
                    await DisplayAlert("Something went wrong", "An error occurred when adding the event to your calendar, sorry for the inconvinence", "OK");
                }
            };
            sl_EventDetails.Children.Add(btn_AddToCalendar);
            btn_Documents = new BackgroundButton
            {
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                Text = "Documents",
                BackgroundColor = DataManager.Options.PrimaryAppColour,
                TextColor = DataManager.Options.ButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                AutomationId = "evnts_evntDetails_DocsBtn"
            };
            // Opens the documents list for this course; the third argument is passed as 1.
            btn_Documents.Clicked += (sender, e) =>
            {
                Navigation.PushAsync(new DocumentsList(DataManager, ev, 1));
            };
            sl_EventDetails.Children.Add(btn_Documents);

            // Details go in row 1, below the header row.
            g_Body.Children.Add(sl_EventDetails, 0, 1);

            // Holds the confirm, cancel, book and waiting-list buttons, plus book-staff and the
            // status note when they are added.
            sl_ActionButtons = new StackLayout
            {
                BackgroundColor = DataManager.Options.BehindMenuButtonBackground,
                Padding = new Thickness(5, 5, 5, 5)
            };
            // Starts hidden. Only PrepareEventDetails, or the request-link check below, makes it
            // visible.
            btn_BookEvent = new BackgroundButton
            {
                IsEnabled = !DataManager.Options.SampleAppView,
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor = DataManager.Options.MainButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                IsVisible = false,
                Text = "Book " + DataManager.Options.EventLabelText,
                AutomationId = "evnts_evntDetails_BookEventsBtn"
            };
            // The same handler serves btn_BookStaff. The lower-cased button text tells the two
            // apart.
            btn_BookEvent.Clicked += btn_BookEvent_Clicked;
            btn_ConfirmEvent = new BackgroundButton
            {
                IsEnabled = !DataManager.Options.SampleAppView,
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                Text = "Confirm Attendance",
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor = DataManager.Options.MainButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                IsVisible = false,
                AutomationId = "evnts_evntDetails_ConfirmEventBtn"
            };
            btn_ConfirmEvent.Clicked += btn_ConfirmEvent_Clicked;
            // The "Cancel" text gives status 1 on click. PrepareEventDetails may relabel it
            // "Unable to Attend", which gives status 2.
            btn_CancelEvent = new BackgroundButton
            {
                IsEnabled = !DataManager.Options.SampleAppView,
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                Text = "Cancel",
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor = DataManager.Options.MainButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                IsVisible = false,
                AutomationId = "evnts_evntDetails_CancelEventBtn"
            };
            btn_CancelEvent.Clicked += btn_CancelEvent_Clicked;
            // Starts hidden and disabled. PrepareEventDetails shows it only when waiting lists are
            // allowed and the event is full.
            btn_WaitingListEvent = new BackgroundButton
            {
                IsEnabled = false,
                FontFamily = this.DataManager.Options.TextFamily,
                FontSize = this.DataManager.Options.PrimaryTextSize,
                Text = "Join Waiting List",
                BackgroundColor = DataManager.Options.MainButtonBackground,
                TextColor = DataManager.Options.MainButtonText,
                CornerRadius = DataManager.Options.MainButtonBorders,
                IsVisible = false,
                AutomationId = "evnts_evntDetails_WaitingListEventBtn"
            };
            btn_WaitingListEvent.Clicked += Btn_WaitingListEvent_Clicked;

            // Add order fixes the on-screen order of the action buttons.
            sl_ActionButtons.Children.Add(btn_ConfirmEvent);
            sl_ActionButtons.Children.Add(btn_CancelEvent);
            sl_ActionButtons.Children.Add(btn_BookEvent);
            sl_ActionButtons.Children.Add(btn_WaitingListEvent);
            g_Body.Children.Add(sl_ActionButtons, 0, 2);

            // Occupies row 0 until a map, image or "Map Unavailable" label replaces it.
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
            g_Body.Children.Add(ai_Loading, 0, 0);

            // Created only when an Events parent is in book-staff pending mode. Otherwise
            // btn_BookStaff stays null, and AddBookMyStaffButton checks for that.
            if (p_parentpage != null && p_parentpage.b_PendingMultiBookingFormBookStaff)
            {
                btn_BookStaff = new BackgroundButton
                {
                    IsEnabled = !DataManager.Options.SampleAppView,
                    FontFamily = this.DataManager.Options.TextFamily,
                    FontSize = this.DataManager.Options.PrimaryTextSize,
                    Text = "Book My Staff",
                    BackgroundColor = DataManager.Options.MainButtonBackground,
                    TextColor = DataManager.Options.MainButtonText,
                    CornerRadius = DataManager.Options.MainButtonBorders,
                    IsVisible = false,
                    AutomationId = "evnts_evntDetails_BookStaffBtn"
                };
                sl_ActionButtons.Children.Add(btn_BookStaff);
                // Shares the book handler; its "Book My Staff" text lower-cases to "book my
                // staff", which sets BookMyStaff on the request.
                btn_BookStaff.Clicked += btn_BookEvent_Clicked;
            }

            // The whole grid scrolls as one unit, so the map and buttons scroll with the details.
            var scrollView = new ScrollView { Content = g_Body };

            // With a page background image, the image and the scroll view share one grid cell so
            // the image sits behind the content. The body and action panel turn transparent to
            // show it.
            if (this.DataManager.Options.PageBackgroundImageSource != null)
            {
                var stack = new Grid();
                stack.Children.Add(new Image
                {
                    Source = this.DataManager.Options.PageBackgroundImageSource,
                    Aspect = Aspect.AspectFill
                }, 0, 0);
                g_Body.BackgroundColor = Color.Transparent;
                sl_ActionButtons.BackgroundColor = Color.Transparent;
                stack.Children.Add(scrollView);
                Content = stack;
            }
            else
                Content = scrollView;

            // Disabled until the booking state is known, whatever the IsEnabled initialiser set.
            btn_BookEvent.IsEnabled = false;

            // Request links are fetched only for this one MultiId value, and the fetch blocks the
            // constructor.
            if (this.DataManager.MultiUser.MultiId == 15990)
            {
                var getRequestLinks = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<List<GenericLink>>("/v1/events/RequestLinks?EventCourseId=" + (int)ev.Id,
                    Bravatec.Xamarin.Forms.RequestMethod.Get, null, null, false);
                }).Result;
                var bool_getRequestLinks = getRequestLinks.Item1;
                var list_getRequestLinks = getRequestLinks.Item2;
                if (bool_getRequestLinks && list_getRequestLinks != null)
                {
                    if (!PastEvent)
                    {
                        // The book button becomes visible for non-past events unless the
                        // "InviteOnly" property equals 1.
                        if (!ev.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") || Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) != 1)
                        {
                            btn_BookEvent.IsVisible = true;
                        }
                    }
                    // An existing link whose object is this course and whose link id is the
                    // current user marks the request as already made.
                    if (list_getRequestLinks.Count(c => c.Object_Id == (int)ev.Id && c.Link_Id == this.DataManager.MultiUser.MultiUserId) > 0)
                    {
                        btn_BookEvent.IsEnabled = false;
                        btn_BookEvent.Text = "Request Sent";
                    }
                    else
                    {
                        btn_BookEvent.IsEnabled = !DataManager.Options.SampleAppView;
                    }
                }
            }

            // The map path needs a non-blank postcode; otherwise the header fallback is applied
            // directly.
            if (this.ev.Venue.Address != null && !string.IsNullOrWhiteSpace(ev.Venue.Address.Postcode))
            {
                // GetData calls back with the raw result, which GetObject turns into a Location.
                this.DataManager.DataAccess.GetData("GeocodePostcode", new List<Param>() { new Param("Session", this.DataManager.SessionId), new Param("Postcode", ev.Venue.Address.Postcode) }, result =>
                {
                    try
                    {
                        l_location = this.DataManager.DataAccess.GetObject<Bravatec.Xamarin.Forms.Location>(result);

                        // A location with latitude, longitude and altitude all 0.0 counts as not
                        // found, so no map is built.
                        if (l_location != null && (l_location.Latitude != 0.0 || l_location.Longitude != 0.0 || l_location.Altitude != 0.0))
                        {
                            // This SetUpMap call is queued before the header check below. On the
                            // main thread the map and its pin therefore exist before
                            // m_Map.Pins.Count is read.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.SetUpMap();
                            });
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Row 0 shrinks or grows to its content, which is the 250-high map or
                            // the fallback, instead of the fixed 280.
                            g_Body.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);

                            // The fallback applies when no map was built or the map has no pin.
                            if (m_Map == null || m_Map.Pins.Count == 0)
                            {
                                // A config entry with key id 1659 whose Parent_Id is the current
                                // MultiId supplies an image URL for the header. Without it, "Map
                                // Unavailable" is shown.
                                if (DataManager.MultiUser.GenericConfigMultiLevel.Any(t => t.Generic_Configuration_Key_Id == 1659 && t.Parent_Id == DataManager.MultiUser.MultiId))
                                {
                                    Bravatec.Xamarin.Forms.Generic_Configuration BackgroundImage = DataManager.MultiUser.GenericConfigMultiLevel.Where(t => t.Generic_Configuration_Key_Id == 1659 && t.Parent_Id == DataManager.MultiUser.MultiId).FirstOrDefault();

                                    // The image is placed in row 0 at the page width. new Uri
                                    // throws if the stored value is not an absolute URI, and the
                                    // catch below passes that to GenericFaultHandling.
                                    g_Body.Children.Add(new CachedImageExtended
                                    {
                                        Source = ImageSource.FromUri(new Uri(BackgroundImage.Value)),
                                        Margin = new Thickness(0, 0, 0, 0),
                                        DownsampleToViewSize = true,
                                        Aspect = Aspect.AspectFill,
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions = LayoutOptions.Center,
                                        WidthRequest = Application.Current.MainPage.Width
                                    }, 0, 0);
                                    g_Body.Children.Remove(ai_Loading);
                                }
                                else
                                {
                                    g_Body.Children.Add(new Label
                                    {
                                        Text = "Map Unavailable",
                                        Margin = new Thickness(0, 0, 0, 10),
                                        FontSize = dataManager.Options.PrimaryTextSize,
                                        FontFamily = dataManager.Options.TextFamily,
                                        TextColor = dataManager.Options.DarkText,
                                        HorizontalOptions = LayoutOptions.Center,
                                        VerticalOptions = LayoutOptions.Center
                                    }, 0, 0);
                                    g_Body.Children.Remove(ai_Loading);
                                }
                            }
                        });
                    }
                    catch (Exception e)
                    {
                        // Exceptions raised inside the callback before the main-thread work is
                        // queued go to the shared fault handler.
                        this.DataManager.GenericFaultHandling(e);
                    }
                });
            }
            else
            {
                // Without a postcode there is nothing to geocode, so the same image or label
                // fallback is queued straight away.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (DataManager.MultiUser.GenericConfigMultiLevel.Any(t => t.Generic_Configuration_Key_Id == 1659 && t.Parent_Id == DataManager.MultiUser.MultiId))
                    {
                        Bravatec.Xamarin.Forms.Generic_Configuration BackgroundImage = DataManager.MultiUser.GenericConfigMultiLevel.Where(t => t.Generic_Configuration_Key_Id == 1659 && t.Parent_Id == DataManager.MultiUser.MultiId).FirstOrDefault();

                        g_Body.Children.Add(new CachedImageExtended
                        {
                            Source = ImageSource.FromUri(new Uri(BackgroundImage.Value)),
                            Margin = new Thickness(0, 0, 0, 0),
                            DownsampleToViewSize = true,
                            Aspect = Aspect.AspectFill,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = Application.Current.MainPage.Width
                        }, 0, 0);
                        g_Body.Children.Remove(ai_Loading);
                    }
                    else
                    {
                        g_Body.Children.Add(new Label
                        {
                            Text = "Map Unavailable",
                            Margin = new Thickness(0, 0, 0, 10),
                            FontSize = dataManager.Options.PrimaryTextSize,
                            FontFamily = dataManager.Options.TextFamily,
                            TextColor = dataManager.Options.DarkText,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center
                        }, 0, 0);
                        g_Body.Children.Remove(ai_Loading);
                    }
                });
            }

            // PrepareEventDetails is async void. The constructor returns before the booking state
            // and button visibility are settled.
            PrepareEventDetails((int)ev.Id);
        }

        /// <summary>
        /// Posts a one-element attendee list holding the current user to the course's waiting-list
        /// endpoint. Only a successful, non-null response shows the confirmation; every failure is
        /// swallowed silently.
        /// </summary>
        private void Btn_WaitingListEvent_Clicked(object sender, EventArgs e)
        {
            try
            {
                List<Bravatec.Core.Models.Api.Event.Attendee> l_return = new List<Bravatec.Core.Models.Api.Event.Attendee>();
                l_return.Add(new Bravatec.Core.Models.Api.Event.Attendee
                {
                    UserId = DataManager.MultiUser.MultiUserId,
                    Firstname = DataManager.MultiUser.Firstname,
                    Surname = DataManager.MultiUser.Surname,
                    Properties = null,
                    Active = true
                });

                // Blocks the click handler until the POST completes.
                var l_result = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<List<Bravatec.Core.Interfaces.Api.IItem>>("/v2/event/" + ev.Id.ToString() + "/waitinglist", RequestMethod.Post,
                        l_return);
                }).Result;
                var b_result = l_result.Item1;
                var c_result = l_result.Item2;

                if (b_result && c_result != null)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Success", "You have been added to the waiting list.", "OK");
                    });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Prepare event details, set book event button state, multi-page stuff
        /// </summary>
        /// <param name="EventCourseId"></param>
        private async void PrepareEventDetails(int EventCourseId)
        {
            // The booking for this course comes from the Events parent when there is one,
            // otherwise from the PathwayAction parent. It is null when the user has no booking.
            var eb = p_parentpage != null ? p_parentpage.l_CurrentEventBooking.FirstOrDefault(f => f.EventCourseId == EventCourseId) : p_AlternativeParent.l_CurrentEventBooking.FirstOrDefault(f => f.EventCourseId == EventCourseId);
            // Pending bookings exist only on an Events parent. With a PathwayAction parent, epb is
            // always null.
            var epb = p_parentpage?.l_CurrentPendingBookings.FirstOrDefault(f => f.EventCourseId == EventCourseId);

            // The documents lookup is awaited, so the rest of this method continues after it
            // completes. The result is passed on only when the call succeeds.
            var getDocuments = await DataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/events/AllEventDocuments?CourseId=" + ev.Id.ToString(),
            Bravatec.Xamarin.Forms.RequestMethod.Get, null, null, false);
            var bool_getDocuments = getDocuments.Item1;
            var dic_getDocuments = getDocuments.Item2;
            if (bool_getDocuments)
            {
                GetDocumentsCompleted(dic_getDocuments);
            }

            // A missing Attendees property counts as 0 attendees.
            var NoOfAttendees = Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault()?.Value) - Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0);

            // Fetches the v2 event record again, blocking, to read "WaitingListAllowed".
            var getAllowWaitingList = Task.Run(async () =>
            {
                return await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>("/v2/event/" + ev.Id.ToString(),
                        Bravatec.Xamarin.Forms.RequestMethod.Get, null, null, false);
            }).Result;
            var bool_getAllowWaitingList = getAllowWaitingList.Item1;
            var resultset_getAllowWaitingList = getAllowWaitingList.Item2;
            // With no items, i_AllowWaitingList keeps its current value, 0 unless set earlier.
            if (bool_getAllowWaitingList && resultset_getAllowWaitingList.Items.Count > 0)
            {
                var evdetails = (Bravatec.Core.Models.Api.Event.Course)resultset_getAllowWaitingList.Items[0];
                // A missing property means 0, which turns the waiting-list checks off.
                i_AllowWaitingList = evdetails.Properties.Any(awl => awl.Name.ToString() == "WaitingListAllowed") ? Convert.ToInt32(evdetails.Properties.Where(w => w.Name.ToString() == "WaitingListAllowed").FirstOrDefault().Value) : 0;
            }

            // All button and note changes below run on the main thread, because this method
            // resumes after an await.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only the exact value 1 starts the waiting-list lookup.
                if(i_AllowWaitingList == 1)
                {
                    // The event counts as full when net attendees reach MaxAttendees. With 10 net
                    // and a maximum of 10, the user's waiting-list entry is queried.
                    if (NoOfAttendees >= Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value))
                    {
                        try
                        {
                            var GetEvWaitingList = Task.Run(async () =>
                            {
                                return await DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.Tables.Resultset>(string.Format(@"/v2/event/{0}/waitinglist/{1}", ev.Id.ToString(), DataManager.MultiUser.MultiUserId), RequestMethod.Get);
                            }).Result;
                            var b_GetEvWaitingList = GetEvWaitingList.Item1;
                            var r_GetEvWaitingList = GetEvWaitingList.Item2;

                            if (b_GetEvWaitingList && r_GetEvWaitingList != null)
                            {
                                // Any returned item means the user is already listed. The button
                                // then shows "On Waiting List" and is disabled; otherwise it is
                                // offered enabled.
                                if (r_GetEvWaitingList.Items.Count > 0)
                                {
                                    btn_WaitingListEvent.Text = "On Waiting List";
                                    btn_WaitingListEvent.IsEnabled = false;
                                    btn_WaitingListEvent.IsVisible = true;
                                }
                                else
                                {
                                    btn_WaitingListEvent.IsVisible = true;
                                    btn_WaitingListEvent.IsEnabled = true;
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }

                // Because && binds tighter than ||, this matches a null start, or a MinValue start
                // when the user has no booking. Such events get an enabled "Register Interest"
                // button.
                if (ev.Dates.FirstOrDefault().Start == null || ev.Dates.FirstOrDefault().Start.Value == DateTime.MinValue && eb == null)
                {
                    btn_BookEvent.Text = "Register Interest";
                    btn_BookEvent.IsVisible = true;
                    btn_BookEvent.IsEnabled = true;
                }
                // A dated event whose start time has passed keeps all booking buttons as they are.
                // Unlike PastEvent this compares exact times, so an event that started this
                // morning is caught here.
                if (ev.Dates.FirstOrDefault().Start != null && ev.Dates.FirstOrDefault().Start.Value < DateTime.Now && ev.Dates.FirstOrDefault().Start.Value != DateTime.MinValue)
                {
                    // Past Event - Book button hidden
                }
                else if (eb != null)
                {
                    // A confirmed booking with a booking date either offers cancellation or shows
                    // a "Booked" note, depending on configuration.
                    if (eb.AttendanceConfirmed == 1 && eb.BookingDate != null)
                    {
                        if (this.DataManager.MultiUser.GenericConfigMultiLevel != null)
                        {
                            // When any config entry with key id 198 has the value "1",
                            // cancellation is offered instead of the note.
                            if (this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 198 && c.Value == "1") > 0)
                            {
                                btn_ConfirmEvent.IsVisible = false;
                                if (!PastEvent)
                                {
                                    btn_CancelEvent.IsVisible = true;
                                }
                                btn_CancelEvent.Text = "Cancel Attendance";
                                btn_ConfirmEvent.IsEnabled = true;
                            }
                            else
                            {
                                // With the title "First Aid: Event", the note reads "First Aid:
                                // Event Booked".
                                lbl_note.Text = s_Title + " Booked";
                                sl_ActionButtons.Children.Add(f_note);
                                btn_WaitingListEvent.IsVisible = false;
                                btn_WaitingListEvent.IsEnabled = false;
                            }
                        }
                        else
                        {
                            lbl_note.Text = s_Title + " Booked";
                            sl_ActionButtons.Children.Add(f_note);
                            btn_WaitingListEvent.IsVisible = false;
                            btn_WaitingListEvent.IsEnabled = false;
                        }
                    }
                    else if (eb.AttendanceConfirmed == 0)
                    {
                        // For unconfirmed attendance, a cancelled date gives "Not Attending" and
                        // no cancelled date gives "Unable to Attend".
                        lbl_note.Text = eb.CancelledDate != null ? "Not Attending" : "Unable to Attend";
                        sl_ActionButtons.Children.Add(f_note);
                    }
                    else
                    {
                        // True when there is no Events parent, or when none of its three pending
                        // flags is set.
                        var b_IsInviteOnly = p_parentpage == null || (!p_parentpage.b_PendingMulti && !p_parentpage.b_PendingMultiBookingForm && !p_parentpage.b_PendingMultiBookingFormBookStaff);
                        // && binds before ||, so this branch runs when the course is InviteOnly=1
                        // or when b_IsInviteOnly is true.
                        if (ev.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") && Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) == 1 ||  b_IsInviteOnly)
                        {                            
                            if (this.DataManager.MultiUser.GenericConfigMultiLevel != null)
                            {
                                if (this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 198 && c.Value == "1") > 0)
                                {
                                    // Without a key-10 entry equal to "1", and with b_IsInviteOnly
                                    // true, the user can only cancel. Otherwise both confirm and
                                    // "Unable to Attend" are offered.
                                    if ((this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 10 && c.Value == "1") == 0) && b_IsInviteOnly)
                                    {
                                        if (!PastEvent)
                                        {
                                            btn_CancelEvent.IsVisible = true;
                                        }
                                        btn_ConfirmEvent.IsVisible = false;
                                    }
                                    else
                                    {
                                        if (!PastEvent)
                                        {
                                            btn_CancelEvent.Text = "Unable to Attend";
                                            btn_CancelEvent.IsVisible = true;
                                        }
                                        if (!PastEvent)
                                        {
                                            btn_ConfirmEvent.IsVisible = true;
                                        }
                                    }
                                }
                                else
                                {
                                    // Here key 198 is not "1". Without a key-10 "1" entry the
                                    // booking is just reported as booked, using the event label
                                    // instead of s_Title.
                                    if (this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 10 && c.Value == "1") == 0)
                                    {
                                        lbl_note.Text = DataManager.Options.EventLabelText + " Booked";
                                        sl_ActionButtons.Children.Add(f_note);
                                    }
                                    else
                                    {
                                        if (!PastEvent)
                                        {
                                            btn_ConfirmEvent.IsVisible = true;
                                            btn_CancelEvent.Text = "Unable to Attend";
                                            btn_CancelEvent.IsVisible = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With no configuration list, this Count call runs on the same
                                // null list that the check above rejected.
                                if (this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 10 && c.Value == "1") == 0)
                                {
                                    lbl_note.Text = DataManager.Options.EventLabelText + " Booked";
                                    sl_ActionButtons.Children.Add(f_note);
                                }
                                else
                                {
                                    if (!PastEvent)
                                    {
                                        btn_ConfirmEvent.IsVisible = true;
                                        btn_CancelEvent.Text = "Unable to Attend";
                                        btn_CancelEvent.IsVisible = true;
                                    }
                                }
                            }
                        }
                        else if (eb.CancelledDate != null)
                        {
                            lbl_note.Text = "Not Attending";
                            sl_ActionButtons.Children.Add(f_note);
                        }
                        else
                        {
                            // Confirmation is offered only for an InviteOnly=1 course opened from
                            // an Events parent in a pending-multi mode. Otherwise the booking is
                            // treated as a submitted request.
                            if (ev.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") && Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) == 1 && p_parentpage != null && (p_parentpage.b_PendingMulti || p_parentpage.b_PendingMultiBookingForm || p_parentpage.b_PendingMultiBookingFormBookStaff))
                            {
                                btn_ConfirmEvent.IsEnabled = true;
                                if (!PastEvent)
                                {
                                    btn_ConfirmEvent.IsVisible = true;
                                }
                            }
                            else
                            {
                                lbl_note.Text = "Request Submitted";
                                btn_BookEvent.IsVisible = false;
                                sl_ActionButtons.Children.Add(f_note);
                            }
                        }
                    }
                    // Runs after every outcome for an existing booking, so book-staff can still be
                    // offered.
                    AddBookMyStaffButton();
                }
                else if (epb != null)
                {
                    lbl_note.Text = "Request Submitted";
                    btn_BookEvent.IsVisible = false;
                    sl_ActionButtons.Children.Add(f_note);
                    AddBookMyStaffButton();
                }
                else if (ev.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") && Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) == 1)
                {
                    lbl_note.Text = "Invite Only";
                    sl_ActionButtons.Children.Add(f_note);
                }
                else
                {
                    // Direct booking applies when the parent forces it, or when exactly one
                    // key-144 config entry has the value "Book direct".
                    if ((p_parentpage != null && p_parentpage.b_DirectBookOverride) || (this.DataManager.MultiUser.GenericConfigMultiLevel != null && this.DataManager.MultiUser.GenericConfigMultiLevel.Count(c => c.Generic_Configuration_Key_Id == 144 && c.Value == "Book direct") == 1))
                    {
                        // Pending-multi modes on an Events parent skip direct booking and fall
                        // through to the request path below.
                        if (p_parentpage == null || (!p_parentpage.b_PendingMulti && !p_parentpage.b_PendingMultiBookingForm && !p_parentpage.b_PendingMultiBookingFormBookStaff))
                        {
                            if (!PastEvent)
                                btn_BookEvent.IsVisible = true;
                            btn_BookEvent.Text = "Book " + DataManager.Options.EventLabelText;
                            NoOfAttendees = Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault()?.Value) - Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0);
                            var MaxAttendees = ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 0;
                            // A full event disables the button: 10 net with a maximum of 10
                            // disables it. A maximum of 0 never counts as full.
                            if (NoOfAttendees >= MaxAttendees && MaxAttendees > 0)
                            {
                                btn_BookEvent.IsEnabled = false;                               
                            }
                            else
                            {
                                btn_BookEvent.IsEnabled = true;
                            }
                            // Returns early, so the request-a-place settings and
                            // AddBookMyStaffButton are skipped for direct booking.
                            return;
                        }
                    }

                    // The request path: the button is enabled except in the sample app view, then
                    // adjusted for capacity below.
                    btn_BookEvent.IsEnabled = !this.DataManager.Options.SampleAppView;
                    if (!PastEvent)
                    {
                        btn_BookEvent.IsVisible = true;
                    }
                    // The text depends only on whether Start is null, and replaces any text set
                    // earlier in this method.
                    btn_BookEvent.Text = ev.Dates.FirstOrDefault().Start != null ? "Request a Place" : "Register Interest";
                    NoOfAttendees = Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault()?.Value) - Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0);
                    var MaxAttendeesLimit = ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 0;
                    // For a full event with waiting lists allowed, the book button is hidden and
                    // disabled whenever the waiting-list button is showing. Without waiting lists
                    // it stays visible but disabled.
                    if (NoOfAttendees >= MaxAttendeesLimit && MaxAttendeesLimit > 0)
                    {
                        if (this.i_AllowWaitingList > 0)
                        {
                            btn_BookEvent.IsEnabled = !btn_WaitingListEvent.IsVisible;
                            btn_BookEvent.IsVisible = !btn_WaitingListEvent.IsVisible;
                        }
                        else
                            btn_BookEvent.IsEnabled = false;
                    }
                    else
                    {
                        // Not full, so the button is enabled here even in the sample app view.
                        btn_BookEvent.IsEnabled = true;
                    }
                    AddBookMyStaffButton();
                }
            });
        }

        /// <summary>
        /// Shows and enables the book-staff button for courses that are not invite-only. It is
        /// disabled when sample view is on or the course is full.
        /// </summary>
        private void AddBookMyStaffButton()
        {
            // A missing "InviteOnly" property counts as not invite only, the same as an explicit
            // 0.
            if (!ev.Properties.Any(inv => inv.Name.ToString() == "InviteOnly") || Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "InviteOnly").FirstOrDefault().Value) == 0)  // Not invite only
            {
                // btn_BookStaff exists only when the constructor created it for an Events parent
                // in book-staff mode, so the null check decides whether anything happens.
                if ((p_parentpage == null || p_parentpage.b_PendingMultiBookingFormBookStaff) && btn_BookStaff != null)
                {
                    if (btn_BookStaff != null)
                    {
                        if (!PastEvent)
                        {
                            btn_BookStaff.IsVisible = true;
                            btn_BookStaff.IsEnabled = true;
                        }
                        btn_BookStaff.Text = "Book My Staff";
                    }
                    // Runs after the visibility block, so in the sample app view the button ends
                    // up disabled even for a future event.
                    btn_BookStaff.IsEnabled = !this.DataManager.Options.SampleAppView;
                    var NoOfAttendees = Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "Attendees").FirstOrDefault()?.Value) - Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0);
                    if (ev.Properties.Any(m => m.Name.ToString() == "MaxAttendees"))
                    {
                        var MaxAttendees = ev.Properties.Any(max => max.Name.ToString() == "MaxAttendees") ? Convert.ToInt32(ev.Properties.Where(w => w.Name.ToString() == "MaxAttendees").FirstOrDefault().Value) : 0;
                        // The same capacity rule as the book button: 10 net with a maximum of 10
                        // disables it, and a maximum of 0 never does.
                        if (NoOfAttendees >= MaxAttendees && MaxAttendees > 0)
                        {
                            btn_BookStaff.IsEnabled = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a map centred on the geocoded location with a 100 m radius and one pin. The pin
        /// offers platform map directions.
        /// </summary>
        private void SetUpMap()
        {
            // Scroll and zoom are enabled only on iOS and Android; other platforms get a static
            // map.
            m_Map = new Map(MapSpan.FromCenterAndRadius(new Position(l_location.Latitude, l_location.Longitude), Distance.FromMeters(100)))
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MapType = DataManager.Options.EventsMapType,
                HasScrollEnabled = (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android),
                HasZoomEnabled = (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android),
                HeightRequest = 250
            };
            try
            {
                // Added without a row or column, so the map takes row 0 and replaces the spinner.
                // Layout exceptions are ignored.
                g_Body.Children.Add(m_Map);
                g_Body.Children.Remove(ai_Loading);
            }
            catch { }
            // The pin label is the HTML-stripped event type name, the same text used in the
            // directions prompt.
            var pin = new Pin
            {
                Position = new Position(l_location.Latitude, l_location.Longitude),
                Label = HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name)
            };
            pin.Clicked += async (sender, e) =>
            {
                if (!(Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android))
                {
                    await DisplayAlert("Notice", "Directions are currently not supported on your platform.", "Close");
                    return;
                }

                // The accept button is labelled "No" and the cancel button "Yes". A true result
                // therefore means the user declined, and the handler returns.
                if (await DisplayAlert("Directions", "Would you like directions to the " + HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name) + " " + DataManager.Options.EventLabelText + " ?", "No", "Yes"))
                {
                    return;
                }
                // iOS uses Apple Maps and Android uses Google Maps, each with the destination
                // given as "latitude,longitude".
                string url = (Device.RuntimePlatform == Device.iOS) ? "https://maps.apple.com/?daddr=" : (Device.RuntimePlatform == Device.Android) ? "https://maps.google.com/?daddr=" : null;
                if (string.IsNullOrWhiteSpace(url))
                {
                    await DisplayAlert("Notice", "Directions are currently not supported on your platform.", "Close");
                    return;
                }

                Device.OpenUri(new Uri(url + l_location.Latitude.ToString() + "," + l_location.Longitude.ToString()));
            };

            // Adding the pin makes Pins.Count non-zero, which stops the geocode callback from
            // showing the fallback header.
            this.m_Map.Pins.Add(pin);
        }

        /// <summary>
        /// Receives the documents dictionary from PrepareEventDetails. A null dictionary is
        /// ignored, and exceptions go to GenericFaultHandling.
        /// </summary>
        private void GetDocumentsCompleted(Dictionary<string, string> documents)
        {
            try
            {
                if (documents != null)
                {
                    var docCount = documents.Count;
                }
            }
            catch (Exception documentsExc)
            {
                this.DataManager.GenericFaultHandling(documentsExc);
            }
        }

        /// <summary>
        /// Book an Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_BookEvent_Clicked(object sender, EventArgs e)
        {
            // The lower-cased text tells the two buttons apart: "book my staff" marks a staff
            // booking, anything else a normal one.
            var button = (Button)sender;
            CallAPIBookEvent(button.Text.ToLower(), false, false);
        }

        /// <summary>
        /// Posts a booking request and branches on the Reason text when BookedOn is false. After
        /// the user accepts a warning it calls itself again with a bypass flag set.
        /// ByPassDupeCourseMessage and ByPassSameDayMessage are passed through to the server
        /// unchanged.
        /// </summary>
        private async void CallAPIBookEvent(string ButtonText, bool ByPassDupeCourseMessage, bool ByPassSameDayMessage)
        {
            // True only for an Events parent with at least one of its three pending-multi flags
            // set.
            var pendingMulti = p_parentpage != null && (p_parentpage.b_PendingMulti || p_parentpage.b_PendingMultiBookingForm || p_parentpage.b_PendingMultiBookingFormBookStaff);
            // bookingConfig is "Book direct" under the parent override, else the last key-144
            // entry's value, else "". bookingPendingSystem is 0 when not pending or overridden, 1
            // for b_PendingMulti, and 2 for the other two modes.
            var be = new Bravatec.Xamarin.Forms.BookEvent
            {
                bookingType = ev,
                MultiUserId = DataManager.MultiUser.MultiUserId,
                Cancelled = Convert.ToInt32(ev.Properties.Any(w => w.Name.ToString() == "Cancelled") ? ev.Properties.Where(c => c.Name.ToString() == "Cancelled").FirstOrDefault().Value : 0),
                bookingConfig = (p_parentpage != null && p_parentpage.b_DirectBookOverride ? "Book direct" : this.DataManager.MultiUser.GenericConfigMultiLevel.Any(a => a.Generic_Configuration_Key_Id == 144) ? this.DataManager.MultiUser.GenericConfigMultiLevel.LastOrDefault(l => l.Generic_Configuration_Key_Id == 144).Value : ""),
                bookingPendingSystem = !pendingMulti || p_parentpage.b_DirectBookOverride ? 0 : p_parentpage.b_PendingMulti ? 1 : 2,
                BookMyStaff = ButtonText == "book my staff",
                ByPassSameDayMessage = ByPassSameDayMessage,
                ByPassDupeMessage = ByPassDupeCourseMessage
            };
            try
            {
                // Blocks the handler until the POST returns. A failed call (Item1 false) ends the
                // method without any message.
                var bookingResponse = Task.Run(async () =>
                {
                    return await DataManager.api.CallApiAsync<Bravatec.Xamarin.Forms.BookEventReturn>("/v2/event/Booking", Bravatec.Xamarin.Forms.RequestMethod.Post, be);
                }).Result;
                var success = bookingResponse.Item1;
                var bookingResult = bookingResponse.Item2;
                if (success)
                {
                    // The server wants the request sent as a message, so a compose page opens,
                    // addressed to the organiser and with subject and body filled in.
                    if (bookingResult.BookedOn == false && bookingResult.Reason == "NavigateToMessagesCompose")
                    {
                        // The subject is the cleaned type name followed by the numeric id, for
                        // example "First Aid (ID:42)".
                        string subject = Bravatec.Xamarin.Forms.StringExtentions.ConvertUnicode(HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name)) + " (ID:" + (int)ev.Id + ")";
                        // The body names the current user and the event. It ends with the start in
                        // "d MMMM yyyy" form, or "tbc" when the start is missing or MinValue.
                        string m = "Please book " + DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname +
                            " a place at " + Bravatec.Xamarin.Forms.StringExtentions.ConvertUnicode(HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name)) + " on " +
                            ((ev.Dates.FirstOrDefault().Start ?? DateTime.MinValue) == DateTime.MinValue ? "tbc" : ev.Dates.FirstOrDefault().Start.Value.ToString("d MMMM yyyy"));

                        await Navigation.PushAsync(new MessagesCompose(DataManager, null, messageType: 0, Subject: subject,
                                Recipients: new List<Bravatec.Xamarin.Forms.Recipient>() {
                                    new Recipient {
                                        // Uses the organiser's UserId directly; a missing value
                                        // throws, which the outer catch absorbs.
                                        Id = (int)ev.Organiser.UserId.Value,
                                        Type = "User",
                                        Description = ev.Organiser.Firstname
                                    }
                                }, Body: m, RequestAPlace: true));
                    }
                    else if (bookingResult.BookedOn == false && bookingResult.Reason == "Already booked onto this event within the next 12 months")
                    {
                        // "Continue" returns true and resubmits with the duplicate-course bypass
                        // set; "Cancel" stops.
                        if (await DisplayAlert("Warning", "Please be aware that you are already booked onto this " + DataManager.Options.EventLabelText + " within the next 12 months", "Continue", "Cancel"))
                        {
                            CallAPIBookEvent(ButtonText, true, false);
                        }
                    }
                    else if (bookingResult.BookedOn == false && bookingResult.Reason == "Already booked onto another event on the same day")
                    {
                        string eventlabeltext = DataManager.Options.EventLabelText;
                        // Pluralises the label for the message by appending "s" unless it already
                        // ends in one, so "Course" becomes "Courses".
                        if (!eventlabeltext.EndsWith("s", StringComparison.CurrentCulture))
                        {
                            eventlabeltext += "s";
                        }
                        if (await DisplayAlert("Warning", "You are already booked onto another event on the same day. Please ensure you can attend both " + eventlabeltext + " before continuing to book", "Continue", "Cancel"))
                        {
                            // Both bypass flags are set, so neither warning is raised again on
                            // this resubmission.
                            CallAPIBookEvent(ButtonText, true, true);
                        }
                    }
                    else if (bookingResult.BookedOn == false && bookingResult.Reason == "Book Staff")
                    {
                        // Splits the returned users into managers at the current user's site and
                        // head-office users with SiteId 0.
                        l_SiteManagers = bookingResult.l_MultiUsers?.Where(w => w.SiteId == this.DataManager.MultiUser.SiteId.Value).ToList();
                        l_HOManagers = bookingResult.l_MultiUsers.Where(w => w.SiteId == 0).ToList();

                        // Each branch opens a GenericPopUp for this page. The pop-ups differ only
                        // in the numeric mode (0, 2 or 1) and the final flag.
                        if (p_parentpage != null && p_parentpage.b_PendingMulti)
                        {
                            btn_BookEvent.IsEnabled = !DataManager.Options.SampleAppView;
                            await Navigation.PushAsync(new GenericPopUp(DataManager, this, HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name), "", 0, true));
                        }
                        else
                        {
                            btn_BookEvent.IsEnabled = !DataManager.Options.SampleAppView;

                            if (ButtonText == "book my staff")
                            {
                                //call book staff page
                                await Navigation.PushAsync(new GenericPopUp(DataManager, this, HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name), "", 2, false));
                            }
                            else
                            {
                                //this is used for all managers, rather than specific users
                                await Navigation.PushAsync(new GenericPopUp(DataManager, this, HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name), "", 1, false));
                            }
                        }
                    }
                    else
                    {
                        // Every other outcome shows the server's Reason, titled "Success" when
                        // BookedOn is true and "Warning" otherwise.
                        await DisplayAlert(bookingResult.BookedOn ? "Success" : "Warning", bookingResult.Reason, "OK");
                        // Works on a copy of the stack so pages can be removed while looping.
                        // Every event-related page except the top one is removed, and a fresh
                        // Events page is then pushed.
                        var navigationStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                        foreach (var page in navigationStack)
                        {
                            if (page is Events || page is EventDetails || page is EventRegister || page is DocumentsList || page is EventCancel || page is EventTrainerDates || page is GenericPopUp)
                            {
                                if (page != navigationStack.Last())
                                    Application.Current.MainPage.Navigation.RemovePage(page);
                            }
                        }

                        await Application.Current.MainPage.Navigation.PushAsync(new Events(DataManager));
                    }
                }
            }
            catch(Exception except)
            {
                // Exceptions from the booking call or its follow-up navigation are swallowed, and
                // the user sees nothing.
                except.ToString();
            }
        }

        /// <summary>
        /// Confirm an Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ConfirmEvent_Clicked(object sender, EventArgs e)
        {
            // Stays disabled until ConfirmEventAttendanceCompleted re-enables it.
            btn_ConfirmEvent.IsEnabled = false;

            var response = Task.Run(async () =>
            {
                // A PUT with no body; the course id goes in the query string, and the call yields
                // only a success flag.
                return await DataManager.api.CallApiNoContentAsync(string.Format("/v1/events/ConfirmAttendance?EventCourseId={0}", ev.Id), Bravatec.Xamarin.Forms.RequestMethod.Put, null, null, false);
            }).Result;
            ConfirmEventAttendanceCompleted(response);
        }

        /// <summary>
        /// Callback for attendance API
        /// </summary>
        /// <param name="confirmSuccess"></param>
        private async void ConfirmEventAttendanceCompleted(bool confirmSuccess)
        {
            if (confirmSuccess)
            {
                // The alert title is the event label pluralised by appending "s" when needed.
                await DisplayAlert(DataManager.Options.EventLabelText.EndsWith("s") ? DataManager.Options.EventLabelText : DataManager.Options.EventLabelText + "s", "Thank you, you've now confirmed a booking for " + DataManager.Options.EventLabelText + " '" + HelperMethods.RemoveHtmlCodeFromString(ev.Type.Name) + "'!", "Return to menu");

                // Prunes the event-related pages the same way the booking path does, keeping the
                // top page, then pushes a new Events page.
                var navigationStack = Application.Current.MainPage.Navigation.NavigationStack.ToList();
                foreach (var page in navigationStack)
                {
                    if (page is Events || page is EventDetails || page is EventRegister || page is DocumentsList || page is EventCancel || page is EventTrainerDates || page is GenericPopUp)
                    {
                        if (page != navigationStack.Last())
                            Application.Current.MainPage.Navigation.RemovePage(page);
                    }
                }
                await Application.Current.MainPage.Navigation.PushAsync(new Events(DataManager));
                btn_ConfirmEvent.IsEnabled = true;
            }
            else
            {
                await DisplayAlert("Oops", "Something went wrong", "OK");
                btn_ConfirmEvent.IsEnabled = true;
            }
        }

        /// <summary>
        /// Cancel an Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_CancelEvent_Clicked(object sender, EventArgs e)
        {
            // Status 1 is sent for "Cancel" or "Cancel Attendance". Text starting with "Unable",
            // as PrepareEventDetails sets it, sends status 2 instead.
            int i_Status = 1;
            if (btn_CancelEvent.Text.StartsWith("Unable", StringComparison.CurrentCulture))
            {
                i_Status = 2; // Not attending
            }

            // Remove you from this event
            // Search event, get event course number to delete - Completed on cancel page
            this.Navigation.PushAsync(new EventCancel(DataManager, ev, i_Status));
        }
    }
}
