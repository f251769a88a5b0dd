/*
 * Holds one event booking row; CancelledDate stays null while the booking stands, and
 * AttendanceConfirmed is an int flag that the register page reads as confirmed only when it is 1.
 */
using System;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A user's booking on an event course.
    /// </summary>
    public class EventBooking
    {
        public int? AttendanceConfirmed { get; set; }
        public DateTime BookingDate { get; set; }
        public DateTime? CancelledDate { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateId { get; set; }
        public int EventBookingId { get; set; }
        public int EventCourseId { get; set; }
        public int MultiUserId { get; set; }
    }
}
