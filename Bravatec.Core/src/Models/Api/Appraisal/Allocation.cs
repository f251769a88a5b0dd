/*
 * Holds one appraisal allocation as a JSON-mapped, change-notifying model: an employee with their
 * site, position and division, their manager and line manager by id and name, a status string, and
 * the assign, completion and meeting details. Each property pairs a private backing field with a
 * getter and a setter. The setter stores the value and then passes the property's own name to
 * OnPropertyChanged from NotifyChangedProperty. No setter compares the old and new values, so
 * assigning the same value again still makes that call. The properties do not depend on each
 * other, so they can be set in any order.
 */
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;
using Bravatec.Core.Interfaces.Api;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Allocation : NotifyChangedProperty, IItem
    {

        private long? _id;
        private long? _employeeid;
        private string _employeename;
        private Company _employeesite;
        private Position _employeeposition;
        private Division _employeedivision;
        private long? _managerid;
        private string _managername;
        private long? _linemanagerid;
        private string _status;
        private string _linemanagername;
        private DateTime? _assigndate;
        private DateTime? _completeddate;
        private string _meetinglocation;
        private DateTime? _meetingdate;

        /// <summary>
        /// Id has no null handling of its own, so an unset Id follows the serializer's setting and
        /// by default is written as "id": null. The attribute-level Ignore on the other properties
        /// drops those members from the output instead.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// With NullValueHandling.Ignore, a null EmployeeId is left out when writing, and a JSON
        /// null for "employeeid" is skipped when reading. The field then keeps what it already
        /// held, which is null on a new instance.
        /// </summary>
        [JsonProperty("employeeid", NullValueHandling = NullValueHandling.Ignore)]
        public long? EmployeeId
        {
            get { return _employeeid; }
            set
            {
                _employeeid = value;
                OnPropertyChanged("EmployeeId");
            }
        }

        [JsonProperty("employeename", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeName
        {
            get { return _employeename; }
            set
            {
                _employeename = value;
                OnPropertyChanged("EmployeeName");
            }
        }

        /// <summary>
        /// DefaultValueHandling.Ignore leaves a member out when writing if it equals its type's
        /// default. For this reference type the default is null, so an unset site is omitted just
        /// as NullValueHandling.Ignore would omit it. EmployeePosition and EmployeeDivision behave
        /// the same way.
        /// </summary>
        [JsonProperty("employeesite", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Company EmployeeSite
        {
            get { return _employeesite; }
            set
            {
                _employeesite = value;
                OnPropertyChanged("EmployeeSite");
            }
        }

        [JsonProperty("employeeposition", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Position EmployeePosition
        {
            get { return _employeeposition; }
            set
            {
                _employeeposition = value;
                OnPropertyChanged("EmployeePosition");
            }
        }

        [JsonProperty("employeedivision", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Division EmployeeDivision
        {
            get { return _employeedivision; }
            set
            {
                _employeedivision = value;
                OnPropertyChanged("EmployeeDivision");
            }
        }

        [JsonProperty("managerid", NullValueHandling = NullValueHandling.Ignore)]
        public long? ManagerId
        {
            get { return _managerid; }
            set
            {
                _managerid = value;
                OnPropertyChanged("ManagerId");
            }
        }

        [JsonProperty("managername", NullValueHandling = NullValueHandling.Ignore)]
        public string ManagerName
        {
            get { return _managername; }
            set
            {
                _managername = value;
                OnPropertyChanged("ManagerName");
            }
        }
        /// <summary>
        /// The line manager's id and name are stored apart from ManagerId and ManagerName, so
        /// setting one pair neither reads nor changes the other.
        /// </summary>
        [JsonProperty("linemanagerid", NullValueHandling = NullValueHandling.Ignore)]
        public long? LineManagerId
        {
            get { return _linemanagerid; }
            set
            {
                _linemanagerid = value;
                OnPropertyChanged("LineManagerId");
            }
        }

        /// <summary>
        /// Status is a free string, and no set of allowed values is enforced here.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        [JsonProperty("linemanagername", NullValueHandling = NullValueHandling.Ignore)]
        public string LineManagerName
        {
            get { return _linemanagername; }
            set
            {
                _linemanagername = value;
                OnPropertyChanged("LineManagerName");
            }
        }

        /// <summary>
        /// AssignDate, CompletedDate and MeetingDate are nullable, so null stands for a date that
        /// is not set, and a null date is left out of the JSON. Nothing here checks how the three
        /// dates relate to each other.
        /// </summary>
        [JsonProperty("assigndate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AssignDate
        {
            get { return _assigndate; }
            set
            {
                _assigndate = value;
                OnPropertyChanged("AssignDate");
            }
        }
             
        [JsonProperty("completeddate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CompletedDate
        {
            get { return _completeddate; }
            set
            {
                _completeddate = value;
                OnPropertyChanged("CompletedDate");
            }
        }

        [JsonProperty("meetinglocation", NullValueHandling = NullValueHandling.Ignore)]
        public string MeetingLocation
        {
            get { return _meetinglocation; }
            set
            {
                _meetinglocation = value;
                OnPropertyChanged("MeetingLocation");
            }
        }

        [JsonProperty("meetingdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? MeetingDate
        {
            get { return _meetingdate; }
            set
            {
                _meetingdate = value;
                OnPropertyChanged("MeetingDate");
            }
        }
        
    }
}
