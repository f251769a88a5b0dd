/*
 * Summarises one event booking for a user: booking, user and course ids, the event's name and
 * date, a status text and a course-active value. The JSON keys keep their own casing, such as
 * Multiuserid and EventcourseId. Each setter reports its change through the inherited
 * OnPropertyChanged using nameof.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using System;
    using Newtonsoft.Json;

    public class AdminEventBookingSummary : NotifyChangedProperty
    {
        private int _eventBookingId;
        private int _multiUserId;
        private int _eventCourseId;
        private string _eventName;
        private DateTime? _eventDate;
        /// <summary>
        /// The status is kept as free text; the class places no limit on which strings it accepts.
        /// </summary>
        private string _booking_Status;
        private int _eventCourse_Active;

        [JsonProperty(PropertyName = "EventBookingId")]
        public int EventBookingId
        {
            get => this._eventBookingId;
            set
            {
                this._eventBookingId = value;
                this.OnPropertyChanged(nameof(this.EventBookingId));
            }
        }

        /// <summary>
        /// The key and property here use a different casing from AdminEventBooking's MultiUserId.
        /// When reading, Newtonsoft.Json falls back to a case-insensitive match, but when writing
        /// it emits the key exactly as given here.
        /// </summary>
        [JsonProperty(PropertyName = "Multiuserid")]
        public int Multiuserid
        {
            get => this._multiUserId;
            set
            {
                this._multiUserId = value;
                this.OnPropertyChanged(nameof(this.Multiuserid));
            }
        }

        [JsonProperty(PropertyName = "EventcourseId")]
        public int EventcourseId
        {
            get => this._eventCourseId;
            set
            {
                this._eventCourseId = value;
                this.OnPropertyChanged(nameof(this.EventcourseId));
            }
        }

        [JsonProperty(PropertyName = "EventName")]
        public string EventName
        {
            get => this._eventName;
            set
            {
                this._eventName = value;
                this.OnPropertyChanged(nameof(this.EventName));
            }
        }

        [JsonProperty(PropertyName = "EventDate")]
        public DateTime? EventDate
        {
            get => this._eventDate;
            set
            {
                this._eventDate = value;
                this.OnPropertyChanged(nameof(this.EventDate));
            }
        }

        [JsonProperty(PropertyName = "Booking_Status")]
        public string Booking_Status
        {
            get => this._booking_Status;
            set
            {
                this._booking_Status = value;
                this.OnPropertyChanged(nameof(this.Booking_Status));
            }
        }

        /// <summary>
        /// This property has no JsonProperty attribute, so the serializer's default naming binds it
        /// under its C# name EventCourse_Active. It is an int rather than a bool, so any integer
        /// value is accepted.
        /// </summary>
        public int EventCourse_Active
        {
            get
            {
                return this._eventCourse_Active;
            }
            set
            {
                this._eventCourse_Active = value;
                this.OnPropertyChanged(nameof(this.EventCourse_Active));
            }
        }
    }
}
