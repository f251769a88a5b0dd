using System;
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One row of the events lists: an event course with the user's booking state, a date header
    /// (ShowDate) or a pending request awaiting a manager (TypeOfAction). A tapped row is read as
    /// the Events_View it extends; its properties (which the row templates bind) keep the fields.
    /// </summary>
    public class EventsListItem : Events_View
    {
        public new int EventCourseId { get => base.EventCourseId; set => base.EventCourseId = value; }
        /// <summary>A video call row (EventCourseId -2) is listed with the call as its type: the type's id is the call's.</summary>
        public new int EventCourseNamesId { get => base.EventCourseNamesId; set { base.EventCourseNamesId = value; if (EventCourseId == -2) VideoCallId = value; } }
        public new int VideoCallId { get => base.VideoCallId; set => base.VideoCallId = value; }
        public new int InviteOnly { get; set; }
        public new string CourseType { get; set; }
        public new string CourseName { get; set; }
        public new string ExternalReference { get; set; }
        public new string VenueName { get; set; }
        public new DateTime EventDate { get; set; }
        public new int? TotalBookings { get; set; }
        public new int? MaxAttendees { get; set; }
        public new int? Cancelled { get; set; }
        public EventBooking EventBookingDetail { get; set; }
        public EventPendingBooking EventBookingPendingDetail { get; set; }
        public bool BookingConfirmationNeeded { get; set; }
        public string CurrentFilter { get; set; }
        public Color StateColor { get; set; }
        public Color GridBackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public string TextFontFamily { get; set; }
        public string TextFontFamilyBold { get; set; }
        public GridLength firstWidthColumn { get; set; } = new GridLength(50);
        public bool ShowDate { get; set; }
        public bool ShowDefault { get; set; } = true;
        /// <summary>0: the user's own request, 1: awaiting this manager's decision, 2: already approved.</summary>
        public int TypeOfAction { get; set; }
        public int PendingMultiUserId { get; set; }
        public string PendingName { get; set; }
        public bool ManagerApproved { get; set; }
        public bool ManagerDeclined { get; set; }
        public Command ApproveItem { get; set; }
        public Command DeclineItem { get; set; }
        public Command CancelItem { get; set; }
        public string TitleText => CourseName;
        public string PendingDay => EventDate.ToString("ddd d MMM");
    }

    /// <summary>
    /// The events booking setup (/v1/events/Setup/Bookings): the booking type and the user's
    /// bookings, pending bookings and the bookings the user approved as a manager.
    /// </summary>
    public class EventsSetup
    {
        public string BookingType { get; set; }
        public List<EventBooking> l_EventBookings { get; set; } = new();
        public List<EventPendingBooking> l_EventBookingPending { get; set; } = new();
        public List<ManagerApprovedEventBookings> l_ManagerApprovedEvents { get; set; } = new();
    }
}
