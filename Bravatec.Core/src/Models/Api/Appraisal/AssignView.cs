/*
 * Flattens one assigned appraisal into a single JSON-mapped, change-notifying model. It holds the
 * appraisal's id, title, introduction, term and video URL; the employee, manager and line manager
 * names with their user ids; and the employee's position, site and division ids. It also holds the
 * manager's site and position ids, status and meeting details, assign, complete and archive dates,
 * and nullable ints for line-manager comments and appraisal end. Each setter stores its field and
 * passes the property name to OnPropertyChanged. Unlike in Allocation, every id here is an int
 * rather than a long.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class AssignView : NotifyChangedProperty
    {
      
        private int _appraisalid; 
        private string _title;
        private string _introduction;
        private string _employee;
        private string _manager;
        private string _linemanager;
        private string _appraisalstatus;
        private string _meetinglocation;
        private int _AppraisalAssignId;
        private int _EmployeeMultiUserId;
        private int _ManagerMultiUserId;
        private int? _EmployeePositionId;
        private int? _EmployeeSiteId;
        private int? _EmployeeDivisionId;
        private int? _ManagerSiteId;
        private int? _ManagerPositionId;
        private DateTime? _AssignDate;
        private DateTime? _CompleteDate;
        private int _MultiId;
        private int? _LineManagerMultiUserId;
        private DateTime? _MeetingDate;
        private int? _LineManComments;
        private string _IntroVideoUrl;
        private int _EmployeeMultiId;
        private int? _AppraisalEnded;
        private string _AppraisalTerm;
        private DateTime? _ArchivedDate;
        private int? _ArchivedById;


        /// <summary>
        /// AppraisalId, Title and Introduction set no null handling. Under default serializer
        /// settings a null Title or Introduction is written out, and a JSON null for the
        /// non-nullable AppraisalId fails to convert.
        /// </summary>
        [JsonProperty("appraisalid")]
        public int AppraisalId
        {
            get { return _appraisalid; }
            set
            {
                _appraisalid = value;
                OnPropertyChanged("AppraisalId");
            }
        }
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("introduction")]
        public string Introduction
        {
            get { return _introduction; }
            set
            {
                _introduction = value;
                OnPropertyChanged("Introduction");
            }
        }

        [JsonProperty("employee", NullValueHandling = NullValueHandling.Ignore)]
        public string Employee
        {
            get { return _employee; }
            set
            {
                _employee = value;
                OnPropertyChanged("Employee");
            }
        }

        [JsonProperty("manager", NullValueHandling = NullValueHandling.Ignore)]
        public string Manager
        {
            get { return _manager; }
            set
            {
                _manager = value;
                OnPropertyChanged("Manager");
            }
        }
        [JsonProperty("linemanager", NullValueHandling = NullValueHandling.Ignore)]
        public string LineManager
        {
            get { return _linemanager; }
            set
            {
                _linemanager = value;
                OnPropertyChanged("LineManager");
            }
        }


        [JsonProperty("appraisalstatus", NullValueHandling = NullValueHandling.Ignore)]
        public string AppraisalStatus
        {
            get { return _appraisalstatus; }
            set
            {
                _appraisalstatus = value;
                OnPropertyChanged("AppraisalStatus");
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

        /// <summary>
        /// NullValueHandling.Ignore does nothing on write for a non-nullable int, since the value
        /// is never null, so an unset AppraisalAssignId is written as 0. On read it makes a JSON
        /// null be skipped, so the field keeps 0 instead of the conversion failing.
        /// </summary>
        [JsonProperty("appraisalAssignId", NullValueHandling = NullValueHandling.Ignore)]
        public int AppraisalAssignId
        {
            get { return _AppraisalAssignId; }
            set
            {
                _AppraisalAssignId = value;
                OnPropertyChanged("AppraisalAssignId");
            }
        }

        /// <summary>
        /// EmployeeMultiUserId and ManagerMultiUserId are non-nullable ints, while
        /// LineManagerMultiUserId is int?. Only the line manager's user id can be null; a missing
        /// employee or manager id shows up as 0.
        /// </summary>
        [JsonProperty("employeeMultiUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int EmployeeMultiUserId
        {
            get { return _EmployeeMultiUserId; }
            set
            {
                _EmployeeMultiUserId = value;
                OnPropertyChanged("EmployeeMultiUserId");
            }
        }

        [JsonProperty("managerMultiUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int ManagerMultiUserId
        {
            get { return _ManagerMultiUserId; }
            set
            {
                _ManagerMultiUserId = value;
                OnPropertyChanged("ManagerMultiUserId");
            }
        }

        /// <summary>
        /// The employee and manager position, site and division ids are int?. A null value is left
        /// out of the JSON, while 0 is written.
        /// </summary>
        [JsonProperty("employeePositionId", NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeePositionId
        {
            get { return _EmployeePositionId; }
            set
            {
                _EmployeePositionId = value;
                OnPropertyChanged("EmployeePositionId");
            }
        }

        [JsonProperty("employeeSiteId", NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeSiteId
        {
            get { return _EmployeeSiteId; }
            set
            {
                _EmployeeSiteId = value;
                OnPropertyChanged("EmployeeSiteId");
            }
        }

        [JsonProperty("employeeDivisionId", NullValueHandling = NullValueHandling.Ignore)]
        public int? EmployeeDivisionId
        {
            get { return _EmployeeDivisionId; }
            set
            {
                _EmployeeDivisionId = value;
                OnPropertyChanged("EmployeeDivisionId");
            }
        }
        [JsonProperty("managerSiteId", NullValueHandling = NullValueHandling.Ignore)]
        public int? ManagerSiteId
        {
            get { return _ManagerSiteId; }
            set
            {
                _ManagerSiteId = value;
                OnPropertyChanged("ManagerSiteId");
            }
        }

        [JsonProperty("managerPositionId", NullValueHandling = NullValueHandling.Ignore)]
        public int? ManagerPositionId
        {
            get { return _ManagerPositionId; }
            set
            {
                _ManagerPositionId = value;
                OnPropertyChanged("ManagerPositionId");
            }
        }

        [JsonProperty("assignDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AssignDate
        {
            get { return _AssignDate; }
            set
            {
                _AssignDate = value;
                OnPropertyChanged("AssignDate");
            }
        }

        /// <summary>
        /// The key here is "completeDate", whereas Allocation uses "completeddate", so each model
        /// reads the completion date from a different key.
        /// </summary>
        [JsonProperty("completeDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CompleteDate
        {
            get { return _CompleteDate; }
            set
            {
                _CompleteDate = value;
                OnPropertyChanged("CompleteDate");
            }
        }

        /// <summary>
        /// A JSON number outside the int range, for example 3000000000, cannot be read into MultiId
        /// or the other int ids, and deserialization fails.
        /// </summary>
        [JsonProperty("multiId", NullValueHandling = NullValueHandling.Ignore)]
        public int MultiId
        {
            get { return _MultiId; }
            set
            {
                _MultiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("lineManagerMultiUserId", NullValueHandling = NullValueHandling.Ignore)]
        public int? LineManagerMultiUserId
        {
            get { return _LineManagerMultiUserId; }
            set
            {
                _LineManagerMultiUserId = value;
                OnPropertyChanged("LineManagerMultiUserId");
            }
        }

        [JsonProperty("meetingDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? MeetingDate
        {
            get { return _MeetingDate; }
            set
            {
                _MeetingDate = value;
                OnPropertyChanged("MeetingDate");
            }
        }

        /// <summary>
        /// LineManComments and AppraisalEnded are int?, so any integer or null can arrive, and
        /// nothing here narrows them to particular values.
        /// </summary>
        [JsonProperty("lineManComments", NullValueHandling = NullValueHandling.Ignore)]
        public int? LineManComments
        {
            get { return _LineManComments; }
            set
            {
                _LineManComments = value;
                OnPropertyChanged("LineManComments");
            }
        }

        [JsonProperty("introVideoUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string IntroVideoUrl
        {
            get { return _IntroVideoUrl; }
            set
            {
                _IntroVideoUrl = value;
                OnPropertyChanged("IntroVideoUrl");
            }
        }

        [JsonProperty("employeeMultiId", NullValueHandling = NullValueHandling.Ignore)]
        public int EmployeeMultiId
        {
            get { return _EmployeeMultiId; }
            set
            {
                _EmployeeMultiId = value;
                OnPropertyChanged("EmployeeMultiId");
            }
        }

        [JsonProperty("appraisalEnded", NullValueHandling = NullValueHandling.Ignore)]
        public int? AppraisalEnded
        {
            get { return _AppraisalEnded; }
            set
            {
                _AppraisalEnded = value;
                OnPropertyChanged("AppraisalEnded");
            }
        }

        [JsonProperty("appraisalTerm", NullValueHandling = NullValueHandling.Ignore)]
        public string AppraisalTerm
        {
            get { return _AppraisalTerm; }
            set
            {
                _AppraisalTerm = value;
                OnPropertyChanged("AppraisalTerm");
            }
        }
        /// <summary>
        /// ArchivedDate and ArchivedById are set on their own: assigning one neither sets nor
        /// checks the other, so both may be null or only one may be set.
        /// </summary>
        [JsonProperty("archivedDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? ArchivedDate
        {
            get { return _ArchivedDate; }
            set
            {
                _ArchivedDate = value;
                OnPropertyChanged("ArchivedDate");
            }
        }
        [JsonProperty("archivedById", NullValueHandling = NullValueHandling.Ignore)]
        public int? ArchivedById
        {
            get { return _ArchivedById; }
            set
            {
                _ArchivedById = value;
                OnPropertyChanged("ArchivedById");
            }
        }
    }
}
