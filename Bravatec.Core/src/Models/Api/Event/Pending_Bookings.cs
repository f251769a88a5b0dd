/*
 * Models event booking requests. Pending_Bookings extends Course with booking ids, the employee
 * and the manager as Configuration objects, a creation date, an attendance value and two
 * Pending_Request_Date records for the manager's and the organiser's decisions. PendingBookingData
 * groups bookings into a pending list and a manager-approved list, and Pending_Request_Date holds
 * nullable approved and rejected times. No member sets NullValueHandling, so Newtonsoft writes
 * null values as JSON null.
 */
using Bravatec.Core.Models.Api.Campus.List;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    /// <summary>
    /// Inherits every member of Course and adds its own keys, so one JSON object carries both the
    /// course fields and the booking fields.
    /// </summary>
    public class Pending_Bookings : Course
    {
        /// <summary>
        /// The pending booking id is a long, while BookingId and EventCourseId are ints, so each
        /// maps to a different range of JSON numbers.
        /// </summary>
        private long _pendingbookingid;
        [JsonProperty("pendingbookingid")]
        public long PendingBookingId
        {
            get { return _pendingbookingid ; }
            set { _pendingbookingid = value; OnPropertyChanged("PendingBookingId"); }
        }

        private int _bookingid;
        [JsonProperty("bookingid")]
        public int BookingId
        {
            get { return _bookingid; }
            set { _bookingid = value; OnPropertyChanged("BookingId"); }
        }

        private int _eventcourseid;
        [JsonProperty("eventcourseid")]
        public int EventCourseId
        {
            get { return _eventcourseid; }
            set { _eventcourseid = value; OnPropertyChanged("EventCourseId"); }
        }
        
        private Configuration _employee;
        [JsonProperty("employee")]
        public Configuration Employee
        {
            get { return _employee; }
            set { _employee = value; OnPropertyChanged("Employee"); }
        }

        private Configuration _manager;
        [JsonProperty("manager")]
        public Configuration Manager
        {
            get { return _manager; }
            set { _manager = value; OnPropertyChanged("Manager"); }
        }

        private DateTime _createdate;
        [JsonProperty("createdate")]
        public DateTime CreateDate
        {
            get { return _createdate; }
            set { _createdate = value; OnPropertyChanged("CreateDate"); }
        }

        /// <summary>
        /// A nullable int, so a JSON null stays distinct from 0.
        /// </summary>
        private int? _attendanceconfirmed;
        [JsonProperty("attendanceconfirmed")]
        public int? AttendanceConfirmed
        {
            get { return _attendanceconfirmed; }
            set { _attendanceconfirmed = value; OnPropertyChanged("AttendanceConfirmed"); }
        }

        /// <summary>
        /// The manager's and organiser's decisions share the Pending_Request_Date shape; either
        /// object may be null when its key is missing or null.
        /// </summary>
        private Pending_Request_Date _manager_dates;
        [JsonProperty("manager_dates")]
        public Pending_Request_Date Manager_Dates
        {
            get { return _manager_dates; }
            set { _manager_dates = value; OnPropertyChanged("Manager_Dates"); }
        }

        private Pending_Request_Date _organiser_dates;
        [JsonProperty("organiser_dates")]
        public Pending_Request_Date Organiser_Dates
        {
            get { return _organiser_dates; }
            set { _organiser_dates = value; OnPropertyChanged("Organiser_Dates"); }
        }
    }

    /// <summary>
    /// Holds two lists of the same booking type under separate keys; each list stays null when its
    /// key is absent.
    /// </summary>
    public class PendingBookingData : NotifyChangedProperty
    {

        private List<Pending_Bookings> _PendingBookings;
        [JsonProperty("pendingbookings") ]
        public List<Pending_Bookings> PendingBookings
        {
            get { return _PendingBookings;  }
            set { _PendingBookings = value; OnPropertyChanged("PendingBookings"); }
        }

        private List<Pending_Bookings> _managerapprovedbookings;
        [JsonProperty("managerapprovedbookings")]
        public List<Pending_Bookings> ManagerApprovedBookings
        {
            get { return _managerapprovedbookings; }
            set { _managerapprovedbookings = value; OnPropertyChanged("ManagerApprovedBookings"); }
        }

    }

    /// <summary>
    /// Approved and Rejected are both nullable, so neither, one or both times can be set; nothing
    /// here keeps them exclusive.
    /// </summary>
    public class Pending_Request_Date: NotifyChangedProperty
    {
        private DateTime? _approved;
        [JsonProperty("approved")]
        public DateTime? Approved
        {
            get { return _approved; }
            set { _approved = value; OnPropertyChanged("Approved"); }
        }

        private DateTime? _rejected;
        [JsonProperty("rejected")]
        public DateTime? Rejected
        {
            get { return _rejected; }
            set { _rejected = value; OnPropertyChanged("Rejected"); }
        }
    }
}
