using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// One entry on a course waiting list. The required fields are non-nullable value types, so a
    /// missing JSON value leaves them at zero or DateTime.MinValue.
    /// </summary>
    public class EventCourse_WaitingList : NotifyChangedProperty
    {
        /// <summary>
        /// NullValueHandling.Include has no effect on a non-nullable long. It is always written,
        /// and written as 0 before an id is assigned.
        /// </summary>
        private long _id;
        /// <summary>
        /// Unique Identifier for the 'waiting list' entry
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Include)]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private long _eventCourseId;
        /// <summary>
        /// Link to the 'waiting list' event course that the user has put their name against
        /// </summary>
        [JsonProperty("eventcourseid", NullValueHandling = NullValueHandling.Include)]
        public long EventCourseId
        {
            get { return _eventCourseId; }
            set
            {
                _eventCourseId = value;
                this.OnPropertyChanged("EventCourseId");
            }
        }

        private long _multiuserId;
        /// <summary>
        /// Link to the UserId of the uaer who has put their name on the 'waiting list' for this event course
        /// </summary>
        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Include)]
        public long MultiuserId
        {
            get { return _multiuserId; }
            set
            {
                _multiuserId = value;
                this.OnPropertyChanged("MultiuserId");
            }
        }

        /// <summary>
        /// May differ from MultiuserId when one user puts another on the list.
        /// </summary>
        private long _requested_By;
        /// <summary>
        /// Link to the UserId of the uaer who has put this user onto the 'waiting list'
        /// </summary>
        [JsonProperty("requested_By", NullValueHandling = NullValueHandling.Include)]
        public long Requested_By
        {
            get { return _requested_By; }
            set
            {
                _requested_By = value;
                this.OnPropertyChanged("Requested_By");
            }
        }

        /// <summary>
        /// Non-nullable, so an unset date serialises as DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _requested_Date;
        /// <summary>
        /// Date the user has been put onto the 'waiting list'
        /// </summary>
        [JsonProperty("requested_Date", NullValueHandling = NullValueHandling.Include)]
        public DateTime Requested_Date
        {
            get { return _requested_Date; }
            set
            {
                _requested_Date = value;
                this.OnPropertyChanged("Requested_Date");
            }
        }

        /// <summary>
        /// Null until the entry is fulfilled. Include writes an explicit null to JSON.
        /// </summary>
        private long? _fulfilled_By;
        /// <summary>
        /// Link to the UserId of the user who has taken this 'waiting list' entry and assigned it tot he course
        /// </summary>
        [JsonProperty("fulfilled_By", NullValueHandling = NullValueHandling.Include)]
        public long? Fulfilled_By
        {
            get { return _fulfilled_By; }
            set
            {
                _fulfilled_By = value;
                this.OnPropertyChanged("Fulfilled_By");
            }
        }

        /// <summary>
        /// The property name is lower case, unlike its siblings. The notification uses that same
        /// name, so bindings must match it.
        /// </summary>
        private DateTime? _fulfilled_Date;
        /// <summary>
        /// Date the 'waiting list' entry has been fulfilled
        /// </summary>
        [JsonProperty("fulfilled_Date", NullValueHandling = NullValueHandling.Include)]
        public DateTime? fulfilled_Date
        {
            get { return _fulfilled_Date; }
            set
            {
                _fulfilled_Date = value;
                this.OnPropertyChanged("fulfilled_Date");
            }
        }

        /// <summary>
        /// The fulfilled and cancelled pairs are independent. Nothing here stops both being set.
        /// </summary>
        private long? _cancelled_By;
        /// <summary>
        /// Link to the UserId of the user who has cancelled this 'waiting list' entry
        /// </summary>
        [JsonProperty("cancelled_By", NullValueHandling = NullValueHandling.Include)]
        public long? Cancelled_By
        {
            get { return _cancelled_By; }
            set
            {
                _cancelled_By = value;
                this.OnPropertyChanged("Cancelled_By");
            }
        }

        private DateTime? _cancelled_Date;
        /// <summary>
        /// Date the waiting list' entry has been cancelled
        /// </summary>
        [JsonProperty("cancelled_Date", NullValueHandling = NullValueHandling.Include)]
        public DateTime? Cancelled_Date
        {
            get { return _cancelled_Date; }
            set
            {
                _cancelled_Date = value;
                this.OnPropertyChanged("Cancelled_Date");
            }
        }
    }
}
