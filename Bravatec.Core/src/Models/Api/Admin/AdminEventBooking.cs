/*
 * Carries one booking of a user onto an event course, with the booking and start dates and two
 * attendance flags. The JsonProperty attributes bind it to JSON keys spelled in Pascal case. Each
 * setter stores the value, then reports it through the inherited OnPropertyChanged using a string
 * literal for the property name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using System;
    using Newtonsoft.Json;

    public class AdminEventBooking : NotifyChangedProperty
    {
        private int _eventBookingId;
        private int _eventCourseId;
        private int _multiUserId;
        /// <summary>
        /// Nullable, so a JSON null or a missing key leaves it null instead of DateTime.MinValue;
        /// the same holds for the event start date.
        /// </summary>
        private DateTime? _bookingDate;
        private string _eventCourseName;
        private DateTime? _eventStartDate;
        /// <summary>
        /// Both flags default to false when the JSON omits them, so an absent value reads the same
        /// as an explicit false.
        /// </summary>
        private bool _attendanceConfirmed;
        private bool _attended;

        [JsonProperty(PropertyName = "EventBookingId")]
        public int EventBookingId
        {
            get => this._eventBookingId;
            set
            {
                this._eventBookingId = value;
                // Every setter here passes a literal name rather than nameof, so renaming any
                // property means updating its string as well, or the reported name will no longer
                // match the property.
                this.OnPropertyChanged("EventBookingId");
            }
        }

        [JsonProperty(PropertyName = "EventCourseId")]
        public int EventCourseId
        {
            get => this._eventCourseId;
            set
            {
                this._eventCourseId = value;
                this.OnPropertyChanged("EventCourseId");
            }
        }

        [JsonProperty(PropertyName = "MultiUserId")]
        public int MultiUserId
        {
            get => this._multiUserId;
            set
            {
                this._multiUserId = value;
                this.OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty(PropertyName = "BookingDate")]
        public DateTime? BookingDate
        {
            get => this._bookingDate;
            set
            {
                this._bookingDate = value;
                this.OnPropertyChanged("BookingDate");
            }
        }

        [JsonProperty(PropertyName = "EventCourseName")]
        public string EventCourseName
        {
            get => this._eventCourseName;
            set
            {
                this._eventCourseName = value;
                this.OnPropertyChanged("EventCourseName");
            }
        }

        [JsonProperty(PropertyName = "EventStartDate")]
        public DateTime? EventStartDate
        {
            get => this._eventStartDate;
            set
            {
                this._eventStartDate = value;
                this.OnPropertyChanged("EventStartDate");
            }
        }

        [JsonProperty(PropertyName = "AttendanceConfirmed")]
        public bool AttendanceConfirmed
        {
            get => this._attendanceConfirmed;
            set
            {
                this._attendanceConfirmed = value;
                this.OnPropertyChanged("AttendanceConfirmed");
            }
        }

        [JsonProperty(PropertyName = "Attended")]
        public bool Attended
        {
            get => this._attended;
            set
            {
                this._attended = value;
                this.OnPropertyChanged("Attended");
            }
        }

    }
}
