/*
 * Drives a NorleVo app's Webinars & Events screens through the screen stub and checks bookings,
 * manager approvals, booking requests and video meetings. Each test signs in, opens the events
 * page and moves the month bar forward to the day it needs, always counting months from today's
 * month. Tests that need special data add rows to AppHost.Store while holding its lock, snapshot
 * the affected tables first, and in a finally block remove every row that was not in the snapshot.
 * The store is therefore left as it was even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class EventsTests
    {
        /// <summary>NorleVo's Webinars & Events, moved on to the month of the day `days` from today.</summary>
        static string OpenEvents(string user, string password, int days)
        {
            // The factory makes SignIn start a NorleVo app rather than the default one.
            var screen = SignInTests.SignIn(user, password, () => new NorleVo.App());
            screen = Tap(screen, "label \"Webinars & Events\"");
            return ShowMonthOf(screen, days);
        }

        /// <summary>Taps the month bar's forward arrow (the line after the month) until it shows the month of that day.</summary>
        static string ShowMonthOf(string screen, int days)
        {
            // Compares only the calendar month, one forward tap per month passed. Example: today
            // 30 January and days 5 gives 4 February; the first pass taps forward on "January
            // yyyy", then AddMonths(1) clamps to 28 February, whose month matches, so the loop
            // stops. When days is 0, or the target falls in the current month, there is no tap.
            for (var month = DateTime.Today; month.Month != DateTime.Today.AddDays(days).Month; month = month.AddMonths(1))
                screen = Screen.Do($"tap {int.Parse(Number(screen, $"label \"{month:MMMM yyyy}\"")) + 1}");
            return screen;
        }

        [Fact]
        public void Alice_books_an_event_and_it_shows_as_booked()
        {
            var screen = OpenEvents("alice", "alice-pass", 5);
            // Section narrows the check to the event's own row, so another event's status cannot
            // satisfy it.
            Assert.Contains("label \"Available\"", Section(screen, "Customer Service Masterclass", "row"));

            screen = Tap(screen, "label \"Customer Service Masterclass\"");
            Assert.Contains("label \"Attendees: 1 / 12\"", screen);
            screen = Tap(screen, "button \"Book Events\"");
            Assert.Contains("-- alert \"Success\" \"You are now booked onto Customer Service Masterclass\"", screen);

            // ShowMonthOf counts from today's month, so it relies on the screen showing today's
            // month again once the alert is closed.
            screen = ShowMonthOf(Screen.Do("answer OK"), 5);
            Assert.Contains("label \"Event Booked\"", Section(screen, "Customer Service Masterclass", "row"));
        }

        [Fact]
        public void The_manager_approves_a_pending_booking()
        {
            var screen = OpenEvents("manager", "manager-pass", 0);
            screen = Tap(screen, "label \"Requests\"");
            // The request row shows the requester's name, then on the next numbered line the event
            // asked for.
            Assert.Matches("label \"Bob Baker\"\n\\d+ +label \"Leadership Essentials\"", screen);

            screen = Hold(screen, "label \"Bob Baker\"");
            Assert.Contains("-- context actions [Decline | Approve]", screen);
            // Approve is chosen from the context actions that the hold opened.
            Screen.Do("answer Approve");

            // Bob now holds a place on it.
            screen = OpenEvents("bob", "bob-pass", 9);
            Assert.Contains("label \"Event Booked\"", Section(screen, "Leadership Essentials", "row"));
        }

        [Fact]
        public void Approving_a_request_for_an_event_with_no_trainer_says_the_booking_failed()
        {
            // Bob asks for a place on a Fire Marshal Training not yet given a trainer.
            string[] tables = { "events", "eventBookingPending", "eventBookings" };
            List<JObject> before;
            lock (AppHost.Store)
            {
                // Snapshot taken before the inserts. Any rows the approval writes to these three
                // tables are therefore also removed in the finally block.
                before = tables.SelectMany(AppHost.Store.Rows).ToList();
                // The new event takes the next free Id, and the pending request's EventCourseId
                // points at it.
                int id = AppHost.Store.NextId("events", "Id");
                AppHost.Store.Table("events").Add(new JObject { ["Id"] = id, ["MultiId"] = 1001, ["TypeId"] = 20103, ["VenueId"] = 20201, ["Date"] = DateTime.Today.AddDays(3),
                    ["StartTime"] = "10:00", ["EndTime"] = "11:00", ["OrganiserMultiUserId"] = 2001, ["MaxAttendees"] = 10, ["Active"] = true });
                // Null ManagerApprovedDate and ManagerRejectedDate leave the request undecided, so
                // it is listed under Requests.
                AppHost.Store.Table("eventBookingPending").Add(new JObject { ["Id"] = AppHost.Store.NextId("eventBookingPending", "Id"), ["EventCourseId"] = id, ["MultiUserId"] = 2003,
                    ["ManagerMultiUserId"] = 2001, ["CreateDate"] = DateTime.Today, ["ManagerApprovedDate"] = null, ["ManagerRejectedDate"] = null, ["BookingId"] = null });
            }
            try
            {
                var screen = Tap(OpenEvents("manager", "manager-pass", 0), "label \"Requests\"");
                Hold(screen, "label \"Fire Marshal Training\"");
                screen = Screen.Do("answer Approve");

                // The approval must surface as this alert, naming the call that failed, not as a
                // success.
                Assert.Contains("-- alert \"Oops...\" \"Something went wrong... events/EventBooking\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    foreach (var row in tables.SelectMany(AppHost.Store.Rows).Except(before).ToList())
                        row.Remove();
            }
        }

        [Fact]
        public void A_place_requested_through_the_booking_form_carries_the_additional_needs_typed()
        {
            // The company takes requests for places through the booking form.
            string[] tables = { "eventSetup", "eventBookingPending", "messages", "messageAssigns" };
            List<JObject> before;
            lock (AppHost.Store)
            {
                before = tables.SelectMany(AppHost.Store.Rows).ToList();
                // With this setup row in place, the event offers Request a Place instead of a
                // direct booking.
                AppHost.Store.Table("eventSetup").Add(new JObject { ["MultiId"] = 1001, ["BookingType"] = "Pending System Booking Form" });
            }
            try
            {
                var screen = Tap(OpenEvents("alice", "alice-pass", 4), "label \"Visual Merchandising Webinar\"");
                // Typing part of a name into the manager search box brings up matching managers.
                Type(Tap(screen, "button \"Request a Place\""), "entry (Search Manager)", "Mar");
                // After a wait step, the first tappable row after the search entry is chosen as
                // line manager.
                screen = Tap(Screen.Do("wait 1"), "row (tap)", after: "entry \"Mar\"");
                Assert.Contains("label \"* Line Manager: Maria Manning\"", screen);
                // The additional-needs text goes into the form's editor before Submit.
                screen = Tap(Type(screen, "editor ", "Step-free access please"), "button \"Submit\"");
                Assert.Contains("-- alert \"Request sent\"", screen);
                Screen.Do("answer OK");

                lock (AppHost.Store)
                    Assert.Equal("Step-free access please", (string)AppHost.Store.Rows("eventBookingPending").Last(p => (int)p["MultiUserId"] == 2002)["AdditionalNeeds"]);
            }
            finally
            {
                lock (AppHost.Store)
                    foreach (var row in tables.SelectMany(AppHost.Store.Rows).Except(before).ToList())
                        row.Remove();
            }
        }

        [Fact]
        public void The_manager_makes_a_video_meeting_from_the_events_page_and_each_invitee_opens_it()
        {
            // Tomorrow's date in the form the date command takes.
            var day = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            var screen = Tap(OpenEvents("manager", "manager-pass", 1), "button \"New Video Call\"");
            Assert.Contains("== New call == (VideoMeeting)", screen);

            screen = Type(screen, "entry (Video Title)", "Quarterly Review");
            // The start's date and time, then the end's (an image between them).
            int start = int.Parse(Number(screen, "date "));
            Screen.Do($"date {start} {day}");
            Screen.Do($"time {start + 1} 10:00");
            Screen.Do($"date {start + 3} {day}");
            screen = Screen.Do($"time {start + 4} 09:30");
            foreach (var name in new[] { "Alice Archer", "Bob Baker" })
                screen = Tap(Type(screen, "entry (Start typing", name.Substring(0, 3)), $"row \"{name}");

            screen = Tap(screen, "button \"Send Invite\"");
            // An end of 09:30 before the 10:00 start must be refused. The end is then moved to
            // 11:00 and the invite is sent again.
            Assert.Contains("-- alert \"Time\" \"End time must be set after the Start time\"", screen);
            Screen.Do("answer OK");
            screen = Tap(Screen.Do($"time {start + 4} 11:00"), "button \"Send Invite\"");
            Assert.Contains("-- alert \"Success\" \"Your call has been created successfully\"", screen);
            Screen.Do("answer OK");

            foreach (var (user, password) in new[] { ("alice", "alice-pass"), ("bob", "bob-pass") })
            {
                // Each invitee signs in afresh and looks at tomorrow's month, where the call
                // appears as a Video Call row.
                screen = OpenEvents(user, password, 1);
                Assert.Contains("label \"Video Call\"", Section(screen, "Quarterly Review", "row"));

                screen = Tap(screen, "label \"Quarterly Review\"");
                Assert.Contains("== Quarterly Review == (VideoMeeting)", screen);
                Assert.Contains("label \"Maria Manning (Meeting creator)\"", screen);
                Assert.Contains("label \"Bob Baker\"", screen);
            }
        }
    }
}
