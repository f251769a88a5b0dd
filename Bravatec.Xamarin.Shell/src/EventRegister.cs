/*
 * Lists the bookings of one event course for a trainer. The header shows the date and venue of the
 * Events_View passed in; each time the page appears the bookings are fetched, cancelled ones
 * dropped, and each remaining booker's name looked up one call at a time. Rows pair the name, or
 * the user id when the lookup fails, with either the confirmation text or the booking date.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A trainer's register of an event date: who is booked on it and whether they confirmed
    /// attendance (v1/events/EventBookingByCourse).
    /// </summary>
    public class EventRegister : MenuContainerPage
    {
        readonly DataManager DataManager;
        /// <summary>
        /// The event whose bookings are listed; its EventCourseId keys the bookings call.
        /// </summary>
        readonly Events_View ev;
        readonly ListView lv_Bookings = new ListView { HasUnevenRows = true };

        public EventRegister(DataManager dataManager, Events_View eventsView) : base(false)
        {
            DataManager = dataManager;
            ev = eventsView;
            Title = ev.CourseName;
            BackgroundColor = dataManager.Options.PageBackground;
            // Rows are KeyValuePair<string, string>: Key is the name line and Value the status
            // line.
            lv_Bookings.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Key");
                cell.SetBinding(TextCell.DetailProperty, "Value");
                return cell;
            });

            Content = new StackLayout
            {
                Children =
                {
                    new Label { Text = $"{ev.EventDate:dd/MM/yyyy HH:mm} {ev.VenueName}", Margin = new Thickness(15, 10), TextColor = dataManager.Options.DarkText },
                    lv_Bookings
                }
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var (success, bookings) = await DataManager.api.CallApiAsync<List<EventBooking>>($"v1/events/EventBookingByCourse?EventCourseId={ev.EventCourseId}");
            if (!success)
            {
                DataManager.APIFaultMessage("Events/EventBookingByCourse");
                return;
            }

            var rows = new List<KeyValuePair<string, string>>();
            // A booking counts only while CancelledDate is null.
            foreach (var booking in bookings.Where(b => b.CancelledDate == null))
            {
                // One summary call per booking, awaited in turn, so the list appears only after
                // every lookup has returned; a failed lookup falls back to the id and does not
                // stop the loop.
                var (found, user) = await DataManager.api.CallApiAsync<MultiUserSummary>($"v1/events/MultiUserSummary?MuId={booking.MultiUserId}");
                // AttendanceConfirmed is nullable; only the value 1 shows as confirmed, while null
                // or any other value shows the booking date as dd/MM/yyyy.
                rows.Add(new KeyValuePair<string, string>(found && user != null ? user.FullName : booking.MultiUserId.ToString(),
                    booking.AttendanceConfirmed == 1 ? "Attendance confirmed" : "Booked " + booking.BookingDate.ToString("dd/MM/yyyy")));
            }
            // The source is replaced whole, so each visit rebuilds the rows instead of adding to
            // them.
            lv_Bookings.ItemsSource = rows;
        }
    }
}
