// Stand-in for the Bravatec API, events and video meetings: the event courses of the user's company
// (Course, in a Resultset), bookings, waiting lists, attendance, cancellations, booking requests and
// the manager's approvals, the staff-booking pop-up's calls, video calls and their invitees, and the
// postcode look-up of an event's venue.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        const string CourseType = "Bravatec.Core.Models.Api.Event.Course, Bravatec.Core", WaitingListType = "Bravatec.Core.Models.Api.Event.WaitingList, Bravatec.Core";

        /// <summary>Generic configuration: a video call (ParentId, TableId 17) is cancelled by its bit 1477; its invitees are links 1475 to users (table 2).</summary>
        const int VideoCallTable = 17, VideoCallCancelledKey = 1477, VideoCallInviteeKey = 1475, UsersTable = 2;

        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] EventsRest =
        {
            ("GET", "/v1/events/Setup/Bookings", false, EventsSetup),
            ("POST", "/v2/event/events_view", false, EventsView),
            ("GET", "/v2/event/{id:int}", false, c => Resultset(CompanyEvents(c).Where(e => e["Id"].ToString() == c.Route("id")).Select(e => EventCourse(c, e)))),
            ("GET", "/v2/event/{id:int}/waitinglist/{muid:int}", false, c => Resultset(c.Store.Rows("eventWaitingList")
                .Where(w => w["EventCourseId"].ToString() == c.Route("id") && w["MultiUserId"].ToString() == c.Route("muid")).Select(w => new JObject { ["$type"] = WaitingListType, ["id"] = w["Id"] }))),
            ("POST", "/v2/event/{id:int}/waitinglist", false, JoinWaitingList),
            ("POST", "/v2/event/Booking", false, BookEvent),
            ("PUT", "/v1/events/ConfirmAttendance", false, ConfirmAttendance),
            ("POST", "/v1/events/NotAttendingEvent", false, NotAttending),
            ("GET", "/v1/events/AllEventDocuments", false, c => new JObject(EventDocuments(c, c.Q("CourseId")).GroupBy(d => (string)d["FileName"]).Select(g => new JProperty(g.Key, g.First()["AzureUrl"])))),
            ("PUT", "/v1/events/EventBookingPending", false, c => SetPending(c, PendingToDecide(c, c.Q("Id")), c.Body?["ManagerApprovedDate"]?.Type == JTokenType.Date)),
            ("PUT", "/v1/events/CancelBooking", false, c => SetPending(c, PendingToDecide(c, c.Body?["Id"]?.ToString()), false)),
            ("PUT", "/v1/events/RejectBooking", false, c => (bool)SetPending(c, PendingToDecide(c, c.Store.Rows("eventBookingPending")
                .LastOrDefault(p => p["EventCourseId"].ToString() == c.Q("EventCourseId") && p["MultiUserId"].ToString() == c.Q("MultiUserId"))?["Id"]?.ToString()), false) ? new JArray() : null),
            ("POST", "/v1/events/EventBooking", false, ApprovedBooking),
            ("GET,POST,PUT", "/v1/events/VideoCalls", false, c => new JArray(VideoCalls(c, c.Body as JArray).Select(v => VideoCall(c, v)))),
            ("PUT", "/v1/events/VideoMeeting", false, SaveVideoMeeting),
            ("GET", "/v1/misc/AutoCompleteUsers", false, c => new JArray(Colleagues(c).Where(u => (u["Firstname"] + " " + u["Surname"]).Contains(c.Q("SearchTerm"), StringComparison.OrdinalIgnoreCase)).Select(u => Summary(c, u)))),
            // The staff-booking pop-up (GenericPopUp).
            ("POST", "/v1/events/ApproveEventBookingPending", false, c => IsStaffOf(c, c.QInt("EmployeeMuid", 0)) ? Request(c, c.QInt("EmployeeMuid", 0), c.MultiUserId, true) : null),
            ("POST", "/v1/events/EventBookingPending/Employee", false, c => Request(c, c.MultiUserId, c.QInt("ManagerMuid", 0), false)),
            ("GET", "/v1/events/LineManagerPositionLinks", false, c => CompanyRows(c, "eventLineManagerPositions")),
            ("GET", "/v1/events/MultiUserSummary", false, c => c.Store.User(c.QInt("MuId", c.MultiUserId)) is JObject u && u["MultiId"].ToString() == c.MultiId ? EventsPerson(c, u) : null),
            ("GET", "/v1/events/EventBookingByCourse", false, c => new JArray(CompanyEvents(c).Any(e => e["Id"].ToString() == c.Q("EventCourseId"))
                ? Bookings(c.Store, c.Q("EventCourseId")).Where(b => b["CancelledDate"]?.Type != JTokenType.Date) : Enumerable.Empty<JObject>())),
            ("POST", "/v1/events/InsertEventBooking", false, StaffBooking),
            ("GET", "/v1/events/MultiUsersByDescendantLevels", false, c => new JArray(Managers(c, c.User).Select(u => EventsPerson(c, u)))),
            ("GET", "/v1/events/SearchMultiUsersDescendants", false, c => new JArray(c.Store.Rows("users").Where(u => u["MultiId"].ToString() == c.MultiId && (int)u["Active"] == 1)
                .Where(u => (u["Firstname"] + " " + u["Surname"]).Contains(c.Q("SearchTerm"), StringComparison.OrdinalIgnoreCase))
                .Where(u => c.Q("HasDescendants") != "1" || c.Store.Rows("users").Any(d => (int?)d["ManagerMultiUserId"] == (int)u["MultiUserId"]))
                .Where(u => c.Q("MultiUserId") == "" || Managers(c, c.Store.User(c.QInt("MultiUserId", 0))).Contains(u)).Select(u => EventsPerson(c, u)))),
            ("POST", "/v1/events/MessageAndMail", false, c => SendMessage(new Call { Store = c.Store, Http = c.Http, User = c.User, Token = c.Token,
                Body = new JObject { ["Title"] = c.Body?["Subject"], ["Body"] = c.Body?["Body"], ["ToMultiUserIds"] = c.Body?["ToMultiUserId"]?.ToString() } }).Any()),
            ("POST", "/v1/events/AdditionalNote", false, AdditionalNote),
            ("GET", "/v1/events/CallAdditionalNotesForUser", false, c => c.QInt("MuId", 0) == c.MultiUserId || IsStaffOf(c, c.QInt("MuId", 0))
                ? new JArray(c.Store.Rows("eventNotes").Where(n => n["MultiUserId"].ToString() == c.Q("MuId")).Select(n => new JObject { ["Note"] = n["Note"] })) : new JArray()),
        };

        static readonly Dictionary<string, Func<Call, JToken>> EventsLegacy = new(StringComparer.OrdinalIgnoreCase)
        {
            // A venue's postcode as a Location; one the seed does not know is all zeros (no map).
            ["webmethod/GeocodePostcode"] = c => c.Store.Rows("postcodes").FirstOrDefault(p => Postcode(p["Postcode"]) == Postcode(c.Body?["Postcode"])) is JObject p
                ? new JObject { ["Latitude"] = p["Latitude"], ["Longitude"] = p["Longitude"], ["Altitude"] = 0 } : new JObject { ["Latitude"] = 0, ["Longitude"] = 0, ["Altitude"] = 0 },
        };

        static string Postcode(JToken postcode) => ((string)postcode ?? "").Replace(" ", "").ToUpperInvariant();

        static JObject Resultset(IEnumerable<JObject> items)
        {
            var list = new JArray(items);
            return new JObject { ["Items"] = list, ["Summary"] = new JObject { ["Total_Count"] = list.Count } };
        }

        #region Events and places
        /// <summary>The active event courses of the caller's company.</summary>
        static IEnumerable<JObject> CompanyEvents(Call c) =>
            c.Store.Rows("events").Where(e => e["MultiId"].ToString() == c.MultiId && (bool?)e["Active"] != false);

        /// <summary>An event's start or end: its day (Date) and the time from that day's start ("HH:mm", or "d.HH:mm" for a later day); an undated event has none.</summary>
        static DateTime? EventTime(JObject row, string time) =>
            row["Date"]?.Type == JTokenType.Date && row[time] != null ? ((DateTime)row["Date"]).Date + TimeSpan.Parse((string)row[time]) : null;

        /// <summary>A time of this machine as the app receives it, in UTC (the app turns event dates to local time).</summary>
        static DateTime Utc(DateTime local) => DateTime.SpecifyKind(local, DateTimeKind.Local).ToUniversalTime();

        static IEnumerable<JObject> Bookings(Store store, object eventId) => store.Rows("eventBookings").Where(b => b["EventCourseId"].ToString() == eventId?.ToString());

        /// <summary>Places left: the maximum less the bookings not cancelled (no maximum: always room).</summary>
        static int Places(Call c, JObject ev) => (int?)ev["MaxAttendees"] is int max && max > 0
            ? max - Bookings(c.Store, ev["Id"]).Count(b => b["CancelledDate"]?.Type != JTokenType.Date) : int.MaxValue;

        static JObject MyBooking(Call c, object eventId) => Bookings(c.Store, eventId).FirstOrDefault(b => (int)b["MultiUserId"] == c.MultiUserId);

        static JObject Property(string name, JToken value) => new JObject { ["name"] = name, ["value"] = value };

        /// <summary>An event row as a Course: its type, dates, trainer, venue, organiser and properties (Attendees counts every booking, Cancelled the cancelled ones).</summary>
        static JObject EventCourse(Call c, JObject ev)
        {
            var type = c.Store.Row("eventTypes", "Id", ev["TypeId"]);
            var venue = c.Store.Row("eventVenues", "Id", ev["VenueId"]);
            var organiser = c.Store.User((int)ev["OrganiserMultiUserId"]);
            var start = EventTime(ev, "StartTime");
            var end = EventTime(ev, "EndTime");
            var bookings = Bookings(c.Store, ev["Id"]).ToList();
            var properties = new JArray(Property("Attendees", bookings.Count), Property("Cancelled", bookings.Count(b => b["CancelledDate"]?.Type == JTokenType.Date)));
            foreach (var name in new[] { "MaxAttendees", "MinAttendees", "InviteOnly", "WaitingListAllowed", "OnlineId", "Arrangments", "Agenda" })
                if ((ev[name] ?? (name == "Agenda" ? type?[name] : null)) is JToken value && value.Type != JTokenType.Null)
                    properties.Add(Property(name, value));
            var typeProperties = new JArray();
            foreach (var name in new[] { "Category", "Agenda" })
                if (type?[name] != null)
                    typeProperties.Add(Property(name, type[name]));
            return new JObject
            {
                ["$type"] = CourseType,
                ["id"] = ev["Id"],
                ["type"] = new JObject { ["id"] = type?["Id"], ["name"] = type?["Name"], ["reference"] = type?["Reference"], ["active"] = true, ["properties"] = typeProperties },
                ["dates"] = new JArray(new JObject { ["start"] = start is DateTime s ? Utc(s) : DateTime.MinValue, ["end"] = end is DateTime e ? Utc(e) : null }),
                ["trainer"] = new JObject { ["id"] = ev["TrainerId"], ["name"] = ev["TrainerName"] },
                ["venue"] = venue == null ? new JObject { ["name"] = "" } : new JObject
                {
                    ["id"] = venue["Id"], ["name"] = venue["Name"], ["active"] = true,
                    ["address"] = new JObject { ["line1"] = venue["Line1"], ["town"] = venue["Town"], ["postCode"] = venue["Postcode"] },
                },
                ["organiser"] = new JObject { ["id"] = organiser["MultiUserId"], ["userid"] = organiser["MultiUserId"], ["firstname"] = organiser["Firstname"], ["surname"] = organiser["Surname"] },
                ["active"] = true,
                ["properties"] = properties,
            };
        }

        /// <summary>
        /// Event_View_Request: type 5 the dated events from..to (with the caller's video calls, as courses of id -2 whose type is
        /// the call), type 6 the undated ones, type 1 those of courseids; a page of pagesize.
        /// </summary>
        static JToken EventsView(Call c)
        {
            int type = (int?)c.Body?["type"] ?? 5, page = (int?)c.Body?["currentPage"] ?? 1, size = (int?)c.Body?["pagesize"] ?? 50;
            DateTime from = c.Body?["from"]?.Type == JTokenType.Date ? (DateTime)c.Body["from"] : DateTime.MinValue, to = c.Body?["to"]?.Type == JTokenType.Date ? (DateTime)c.Body["to"] : DateTime.MaxValue;
            var ids = (c.Body?["courseids"] as JArray)?.Select(i => i.ToString()).ToList();
            bool InWindow(DateTime? start) => start >= from && start < to;
            var events = CompanyEvents(c).Where(e => type == 1 ? ids?.Contains(e["Id"].ToString()) == true : type == 6 ? EventTime(e, "StartTime") == null : InWindow(EventTime(e, "StartTime")))
                .Select(e => EventCourse(c, e)).ToList();
            if (type == 5)
                events.AddRange(VideoCalls(c, new JArray(new JObject { ["Type"] = 2, ["Id"] = c.MultiUserId })).Where(v => !VideoCallCancelled(c, v) && InWindow(EventTime(v, "StartTime"))).Select(v => new JObject
                {
                    ["$type"] = CourseType,
                    ["id"] = -2,
                    ["type"] = new JObject { ["id"] = v["Id"], ["name"] = v["Title"], ["active"] = true },
                    ["dates"] = new JArray(new JObject { ["start"] = Utc(EventTime(v, "StartTime").Value), ["end"] = Utc(EventTime(v, "EndTime").Value) }),
                    ["venue"] = new JObject { ["name"] = "Video Call" },
                    ["organiser"] = new JObject { ["userid"] = v["Created_By_Id"], ["firstname"] = c.Store.User((int)v["Created_By_Id"])?["Firstname"], ["surname"] = c.Store.User((int)v["Created_By_Id"])?["Surname"] },
                    ["active"] = true,
                    ["properties"] = new JArray(),
                }));
            return Resultset(events.Skip((page - 1) * size).Take(size));
        }
        #endregion

        #region Bookings
        /// <summary>EventsSetup: the booking type of the caller's company, the caller's bookings, the requests the caller made, decides or whose staff made them, and the ones the caller approved.</summary>
        static JToken EventsSetup(Call c)
        {
            var requests = c.Store.Rows("eventBookingPending").Where(p => (int)p["MultiUserId"] == c.MultiUserId || (int?)p["ManagerMultiUserId"] == c.MultiUserId || IsStaffOf(c, (int)p["MultiUserId"])).ToList();
            return new JObject
            {
                ["BookingType"] = c.Store.Row("eventSetup", "MultiId", c.MultiId)?["BookingType"],
                ["l_EventBookings"] = new JArray(c.Store.Rows("eventBookings").Where(b => (int)b["MultiUserId"] == c.MultiUserId)),
                ["l_EventBookingPending"] = new JArray(requests.Where(p => p["ManagerApprovedDate"]?.Type != JTokenType.Date).Select(p => PendingBooking(c, p))),
                ["l_ManagerApprovedEvents"] = new JArray(requests.Where(p => (int?)p["ManagerMultiUserId"] == c.MultiUserId && p["ManagerApprovedDate"]?.Type == JTokenType.Date).Select(p => new JObject
                {
                    ["Id"] = p["Id"], ["EventBookingId"] = (int?)p["BookingId"] ?? 0, ["EventCourseId"] = p["EventCourseId"], ["MultiUserId"] = p["MultiUserId"], ["Booking_Full_Name"] = c.Store.FullName(p["MultiUserId"]),
                })),
            };
        }

        /// <summary>A booking request as EventPendingBooking, with the names of the employee and the manager it went to.</summary>
        static JObject PendingBooking(Call c, JObject p)
        {
            var o = (JObject)p.DeepClone();
            var employee = c.Store.User((int)p["MultiUserId"]);
            var manager = p["ManagerMultiUserId"]?.Type == JTokenType.Integer ? c.Store.User((int)p["ManagerMultiUserId"]) : null;
            o["BookingId"] = (int?)p["BookingId"] ?? 0;
            o["EmployeeFirstname"] = employee?["Firstname"];
            o["EmployeeSurname"] = employee?["Surname"];
            o["ManagerFirstname"] = manager?["Firstname"];
            o["ManagerSurname"] = manager?["Surname"];
            return o;
        }

        /// <summary>Books a user onto an event (a booking cancelled before is taken up again), created by the caller.</summary>
        static JObject Book(Call c, JObject ev, int multiUserId, int? attendanceConfirmed)
        {
            var booking = Bookings(c.Store, ev["Id"]).FirstOrDefault(b => (int)b["MultiUserId"] == multiUserId);
            if (booking == null)
                c.Store.Table("eventBookings").Add(booking = new JObject { ["EventBookingId"] = c.Store.NextId("eventBookings", "EventBookingId"), ["EventCourseId"] = ev["Id"], ["MultiUserId"] = multiUserId });
            booking["BookingDate"] = booking["CreateDate"] = DateTime.Now;
            booking["CreateId"] = c.MultiUserId;
            booking["AttendanceConfirmed"] = attendanceConfirmed;
            booking["CancelledDate"] = null;
            booking["CancelReason"] = null;
            return booking;
        }

        /// <summary>
        /// BookEvent: a user booking a place (bookingType is the course). Staff bookings and pending systems go through the pop-up
        /// (Book Staff, with the company's managers); a full event, a place held already, another booking of the same course within
        /// 12 months or another event that day (unless passed over) refuse; without "Book direct" the user asks the organiser.
        /// </summary>
        static JToken BookEvent(Call c)
        {
            JObject Answer(bool bookedOn, string reason, JArray users = null) => new JObject { ["BookedOn"] = bookedOn, ["Reason"] = reason, ["l_MultiUsers"] = users };
            var ev = CompanyEvents(c).FirstOrDefault(e => e["Id"].ToString() == c.Body?["bookingType"]?["id"]?.ToString());
            if (ev == null)
                return Answer(false, "This event is no longer available");
            if ((bool?)c.Body["BookMyStaff"] == true || (int?)c.Body["bookingPendingSystem"] > 0)
                return Answer(false, "Book Staff", new JArray(c.Store.Rows("users").Where(u => u["MultiId"].ToString() == c.MultiId
                    && c.Store.Rows("users").Any(d => (int?)d["ManagerMultiUserId"] == (int)u["MultiUserId"])).Select(u => EventsPerson(c, u))));
            var mine = c.Store.Rows("eventBookings").Where(b => (int)b["MultiUserId"] == c.MultiUserId && b["CancelledDate"]?.Type != JTokenType.Date)
                .Select(b => c.Store.Row("events", "Id", b["EventCourseId"])).Where(e => e != null && e["Id"].ToString() != ev["Id"].ToString()).ToList();
            var start = EventTime(ev, "StartTime");
            if (MyBooking(c, ev["Id"]) is JObject booked && booked["CancelledDate"]?.Type != JTokenType.Date)
                return Answer(false, "You are already booked onto this event");
            if (Places(c, ev) <= 0)
                return Answer(false, "This event is fully booked");
            if ((bool?)c.Body["ByPassDupeMessage"] != true && start != null && mine.Any(e => e["TypeId"].ToString() == ev["TypeId"].ToString() && EventTime(e, "StartTime") is DateTime s && Math.Abs((s - start.Value).TotalDays) < 365))
                return Answer(false, "Already booked onto this event within the next 12 months");
            if ((bool?)c.Body["ByPassSameDayMessage"] != true && start != null && mine.Any(e => EventTime(e, "StartTime")?.Date == start.Value.Date))
                return Answer(false, "Already booked onto another event on the same day");
            if ((string)c.Body["bookingConfig"] != "Book direct")
                return Answer(false, "NavigateToMessagesCompose");
            Book(c, ev, c.MultiUserId, null);
            return Answer(true, "You are now booked onto " + c.Store.Row("eventTypes", "Id", ev["TypeId"])?["Name"]);
        }

        static JToken ConfirmAttendance(Call c)
        {
            var booking = MyBooking(c, c.Q("EventCourseId"));
            if (booking == null || booking["CancelledDate"]?.Type == JTokenType.Date)
                return false;
            booking["AttendanceConfirmed"] = 1;
            return true;
        }

        /// <summary>NotAttending: the caller's booking is cancelled with the reason given.</summary>
        static JToken NotAttending(Call c)
        {
            var booking = MyBooking(c, c.Body?["EventCourseId"]);
            if (booking == null || booking["CancelledDate"]?.Type == JTokenType.Date || string.IsNullOrWhiteSpace((string)c.Body["Reason"]))
                return false;
            booking["CancelledDate"] = DateTime.Now;
            booking["AttendanceConfirmed"] = 0;
            booking["CancelReason"] = c.Body["Reason"];
            return true;
        }

        /// <summary>Puts the listed attendees (the caller or the caller's staff) on a full event's waiting list; answers their entries.</summary>
        static JToken JoinWaitingList(Call c)
        {
            var ev = CompanyEvents(c).FirstOrDefault(e => e["Id"].ToString() == c.Route("id"));
            if (ev == null || (int?)ev["WaitingListAllowed"] != 1 || Places(c, ev) > 0)
                return null;
            var entries = new JArray();
            foreach (var muid in (c.Body as JArray ?? new JArray()).Select(a => (int?)a["userid"] ?? 0).Where(m => m == c.MultiUserId || IsStaffOf(c, m)))
            {
                var entry = c.Store.Rows("eventWaitingList").FirstOrDefault(w => w["EventCourseId"].ToString() == ev["Id"].ToString() && (int)w["MultiUserId"] == muid);
                if (entry == null)
                    c.Store.Table("eventWaitingList").Add(entry = new JObject { ["Id"] = c.Store.NextId("eventWaitingList", "Id"), ["EventCourseId"] = ev["Id"], ["MultiUserId"] = muid, ["Date"] = DateTime.Now });
                entries.Add(new JObject { ["$type"] = WaitingListType, ["id"] = entry["Id"] });
            }
            return entries;
        }

        static IEnumerable<JObject> EventDocuments(Call c, string eventId) =>
            CompanyEvents(c).Any(e => e["Id"].ToString() == eventId) ? c.Store.Rows("documents").Where(d => (string)d["Container"] == "EventCourse" && d["ItemId"].ToString() == eventId) : Enumerable.Empty<JObject>();
        #endregion

        #region Requests and approvals
        /// <summary>A booking request the caller may decide: sent to the caller, or made by the caller's staff.</summary>
        static JObject PendingToDecide(Call c, string id)
        {
            var p = c.Store.Row("eventBookingPending", "Id", id);
            return p != null && ((int?)p["ManagerMultiUserId"] == c.MultiUserId || IsStaffOf(c, (int)p["MultiUserId"])) ? p : null;
        }

        /// <summary>Approves a request, or declines it (a booking made on its approval is cancelled).</summary>
        static JToken SetPending(Call c, JObject p, bool approve)
        {
            if (p == null)
                return false;
            p["ManagerMultiUserId"] = c.MultiUserId;
            p["ManagerApprovedDate"] = approve ? DateTime.Now : null;
            p["ManagerRejectedDate"] = approve ? null : DateTime.Now;
            if (!approve && Bookings(c.Store, p["EventCourseId"]).FirstOrDefault(b => b["EventBookingId"].ToString() == p["BookingId"]?.ToString()) is JObject booking)
            {
                booking["CancelledDate"] = DateTime.Now;
                booking["AttendanceConfirmed"] = 0;
            }
            return true;
        }

        /// <summary>EventPendingBooking of an approved request: the employee is booked onto the event while it has places.</summary>
        static JToken ApprovedBooking(Call c)
        {
            var p = c.Store.Rows("eventBookingPending").LastOrDefault(r => r["EventCourseId"].ToString() == c.Body?["EventCourseId"]?.ToString() && r["MultiUserId"].ToString() == c.Body?["MultiUserId"]?.ToString()
                && (int?)r["ManagerMultiUserId"] == c.MultiUserId && r["ManagerApprovedDate"]?.Type == JTokenType.Date);
            var ev = p == null ? null : CompanyEvents(c).FirstOrDefault(e => e["Id"].ToString() == p["EventCourseId"].ToString());
            if (ev == null || Places(c, ev) <= 0)
                return new JArray();
            p["BookingId"] = Book(c, ev, (int)p["MultiUserId"], null)["EventBookingId"];
            return new JArray(new JObject { ["EventBookingId"] = p["BookingId"] });
        }

        /// <summary>EventBooking of a member of the caller's staff, booked by the caller (the request the caller approved for it gets the booking).</summary>
        static JToken StaffBooking(Call c)
        {
            var ev = CompanyEvents(c).FirstOrDefault(e => e["Id"].ToString() == c.Body?["EventCourseId"]?.ToString());
            int employee = (int?)c.Body?["MultiUserId"] ?? 0;
            if (ev == null || !IsStaffOf(c, employee) || Places(c, ev) <= 0)
                return new JArray();
            var booking = Book(c, ev, employee, (int?)c.Body["AttendanceConfirmed"]);
            foreach (var p in c.Store.Rows("eventBookingPending").Where(r => r["EventCourseId"].ToString() == ev["Id"].ToString() && (int)r["MultiUserId"] == employee
                && (int?)r["ManagerMultiUserId"] == c.MultiUserId && r["ManagerApprovedDate"]?.Type == JTokenType.Date && r["BookingId"]?.Type != JTokenType.Integer))
                p["BookingId"] = booking["EventBookingId"];
            return new JArray(new JObject { ["EventBookingId"] = booking["EventBookingId"] });
        }

        /// <summary>A request for a place, made by the employee to a manager or approved at once by the manager booking staff; answers its id (IdObj).</summary>
        static JToken Request(Call c, int employee, int manager, bool approved)
        {
            var ev = CompanyEvents(c).FirstOrDefault(e => e["Id"].ToString() == c.Q("EventCourseId"));
            if (ev == null || c.Store.User(manager) == null)
                return new JObject { ["Id"] = 0 };
            var id = c.Store.NextId("eventBookingPending", "Id");
            c.Store.Table("eventBookingPending").Add(new JObject
            {
                ["Id"] = id, ["EventCourseId"] = ev["Id"], ["MultiUserId"] = employee, ["ManagerMultiUserId"] = manager, ["CreateDate"] = DateTime.Now,
                ["ManagerApprovedDate"] = approved ? DateTime.Now : null, ["ManagerRejectedDate"] = null, ["BookingId"] = null, ["AdditionalNeeds"] = c.Q("AdditionalNeeds"),
            });
            return new JObject { ["Id"] = id };
        }

        /// <summary>A note of additional needs for a booking of the caller or the caller's staff; answers its id.</summary>
        static JToken AdditionalNote(Call c)
        {
            var booking = c.Store.Row("eventBookings", "EventBookingId", c.Q("EventBookingId"));
            if (booking == null || booking["MultiUserId"].ToString() != c.Q("Muid") || c.QInt("Muid", 0) != c.MultiUserId && !IsStaffOf(c, c.QInt("Muid", 0)))
                return 0;
            var id = c.Store.NextId("eventNotes", "Id");
            c.Store.Table("eventNotes").Add(new JObject { ["Id"] = id, ["EventBookingId"] = booking["EventBookingId"], ["MultiUserId"] = booking["MultiUserId"], ["Note"] = c.Q("Note"), ["CreateDate"] = DateTime.Now });
            return id;
        }

        /// <summary>A user's managers, nearest first.</summary>
        static List<JObject> Managers(Call c, JObject user)
        {
            var managers = new List<JObject>();
            for (var m = user; m?["ManagerMultiUserId"]?.Type == JTokenType.Integer && (m = c.Store.User((int)m["ManagerMultiUserId"])) != null && !managers.Contains(m);)
                managers.Add(m);
            return managers;
        }

        /// <summary>A user as the pop-up reads one (MultiUserSummary, MultiUser): site, position, division and email.</summary>
        static JObject EventsPerson(Call c, JObject u)
        {
            var o = Summary(c, u);
            o["Division"] = c.Store.Row("divisions", "DivisionId", u["DivisionId"])?["Description"];
            o["Email"] = u["Email"];
            return o;
        }
        #endregion

        #region Video calls
        /// <summary>The video calls of the caller's company that meet every filter (VideoCallType): type 2 a user who made or is invited to it, type 189 the call's id.</summary>
        static IEnumerable<JObject> VideoCalls(Call c, JArray filters) => c.Store.Rows("videoCalls").Where(v => v["MultiId"].ToString() == c.MultiId
            && (filters ?? new JArray()).All(f => (int?)f["Type"] switch
            {
                2 => (int)v["Created_By_Id"] == (int?)f["Id"] || VideoCallInvitees(c, v).Contains((int?)f["Id"] ?? 0),
                189 => v["Id"].ToString() == f["Id"]?.ToString(),
                _ => false,
            }));

        static IEnumerable<int> VideoCallInvitees(Call c, JObject call) => c.Store.Rows("genericLinks").Where(l => (int)l["Generic_Configuration_Key_Id"] == VideoCallInviteeKey
            && (int)l["Object_Generic_Configuration_Table_Id"] == VideoCallTable && l["Object_Id"].ToString() == call["Id"].ToString()).Select(l => (int)l["Link_Id"]);

        static bool VideoCallCancelled(Call c, JObject call) => c.Store.Rows("genericBits").Any(b => b["ParentId"].ToString() == call["Id"].ToString()
            && b["TableId"].ToString() == VideoCallTable.ToString() && b["KeyId"].ToString() == VideoCallCancelledKey.ToString() && (bool?)b["Active"] == true);

        static JObject VideoCall(Call c, JObject v) => new JObject
        {
            ["Id"] = v["Id"], ["Title"] = v["Title"], ["Start_Date"] = EventTime(v, "StartTime"), ["End_Date"] = EventTime(v, "EndTime"), ["External_Url"] = v["External_Url"],
            ["Created_By"] = c.Store.FullName(v["Created_By_Id"]), ["Created_By_Id"] = v["Created_By_Id"], ["Cancelled"] = VideoCallCancelled(c, v), ["Cancelled_Date"] = null,
        };

        /// <summary>VideoCallMeeting: a new call (no Id) of the caller, or the caller's own call changed; its invitees are replaced by l_Attendees.</summary>
        static JToken SaveVideoMeeting(Call c)
        {
            DateTime? start = c.Body?["Start_Date"]?.Type == JTokenType.Date ? (DateTime)c.Body["Start_Date"] : null, end = c.Body?["End_Date"]?.Type == JTokenType.Date ? (DateTime)c.Body["End_Date"] : null;
            var attendees = (c.Body?["l_Attendees"] as JArray)?.Select(a => (int)a).Where(a => c.Store.User(a)?["MultiId"].ToString() == c.MultiId).Distinct().ToList();
            if (string.IsNullOrWhiteSpace((string)c.Body?["Title"]) || start == null || end == null || end <= start || attendees == null || attendees.Count == 0)
                return false;
            JObject call;
            if (c.Body["Id"]?.Type == JTokenType.Integer)
            {
                call = c.Store.Row("videoCalls", "Id", c.Body["Id"]);
                if (call == null || (int)call["Created_By_Id"] != c.MultiUserId || VideoCallCancelled(c, call))
                    return false;
            }
            else
            {
                var id = c.Store.NextId("videoCalls", "Id");
                c.Store.Table("videoCalls").Add(call = new JObject { ["Id"] = id, ["MultiId"] = c.User["MultiId"], ["Created_By_Id"] = c.MultiUserId, ["External_Url"] = "https://meet.example/northwind-" + id });
            }
            call["Title"] = c.Body["Title"];
            call["Date"] = start.Value.Date;
            call["StartTime"] = start.Value.TimeOfDay.ToString();
            call["EndTime"] = (end.Value - start.Value.Date).ToString();
            foreach (var link in c.Store.Rows("genericLinks").Where(l => (int)l["Generic_Configuration_Key_Id"] == VideoCallInviteeKey && (int)l["Object_Generic_Configuration_Table_Id"] == VideoCallTable
                && l["Object_Id"].ToString() == call["Id"].ToString()).ToList())
                link.Remove();
            foreach (var muid in attendees)
                c.Store.Table("genericLinks").Add(new JObject
                {
                    ["Id"] = c.Store.NextId("genericLinks", "Id"), ["Object_Id"] = call["Id"], ["Object_Generic_Configuration_Table_Id"] = VideoCallTable, ["Generic_Configuration_Key_Id"] = VideoCallInviteeKey,
                    ["Link_Id"] = muid, ["Link_Generic_Configuration_Table_Id"] = UsersTable, ["Create_Id"] = c.MultiUserId, ["Create_Date"] = DateTime.Now,
                });
            return true;
        }
        #endregion
    }
}
