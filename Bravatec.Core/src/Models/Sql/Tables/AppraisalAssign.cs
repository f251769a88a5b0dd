/*
 * Holds one assignment row: who is appraised, who manages them, where and in what role, plus
 * status, meeting and archive details. Newtonsoft.Json maps it under lowercase keys that keep the
 * underscores found in the property names, such as employee_name and line_manager_name. Every
 * setter stores the value and then calls the inherited OnPropertyChanged with its own name. No
 * setter compares the old and new values, and none touches any other property. Each id and its
 * matching display name can therefore drift apart unless callers set both.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class AppraisalAssign : NotifyChangedProperty
    {
        private int _appraisalAssignId;
        /// <summary>
        /// AppraisalId is a long here but an int on Appraisals and AppraisalQuestions. Copying it
        /// into those types needs an explicit cast, and in an unchecked context that cast wraps
        /// values above int.MaxValue, so 2147483648 becomes -2147483648.
        /// </summary>
        private long _appraisalId;

        /// <summary>
        /// EmployeeMultiUserId is a long, while ManagerMultiUserId and LineManagerMultiUserId are
        /// ints. An id that fits this field may not fit the manager fields without a cast.
        /// </summary>
        private long _employeeMultiUserId;

        /// <summary>
        /// Each display name sits beside an id: Employee_Position with PositionID, Employee_Site
        /// with SiteID, Employee_Division with DivisionID. Setting one never updates the other.
        /// </summary>
        private string _employee_Name;

        private string _employee_position;

        private long _positionid;

        private string _employee_site;

        private long _siteid;

        private string _employee_division;

        private long _divisionid;

        /// <summary>
        /// ManagerMultiUserId is required and becomes 0 when its key is absent.
        /// LineManagerMultiUserId is nullable, so only the line manager can be missing and stay
        /// null.
        /// </summary>
        private int _managerMultiUserId;

        private string _manager_Name;

        /// <summary>
        /// Free text. This type enforces no set of allowed status values.
        /// </summary>
        private string _appraisalStatus;

        /// <summary>
        /// All four dates are nullable and independent. Nothing here orders them, so a CompleteDate
        /// earlier than AssignDate is accepted.
        /// </summary>
        private DateTime? _assignDate;

        private DateTime? _completeDate;

        private DateTime? _meetingDate;

        private int? _lineManagerMultiUserId;

        private string _line_manager_name;

        private string _meetingLocation;

        /// <summary>
        /// ArchivedDate and ArchivedById are set separately. Assigning one leaves the other
        /// unchanged, so a date can exist with a null archiver or the reverse.
        /// </summary>
        private DateTime? _archivedDate;

        private int? _archivedById;

        private DateTime? _amend_Date;

        /// <summary>
        /// This type has amend fields but no create fields, unlike AppraisalAnswers, which carries
        /// both pairs.
        /// </summary>
        private int? _amend_Id;

        #region Properties

        [JsonProperty("appraisalassignid")]
        public int AppraisalAssignId
        {
            get => _appraisalAssignId;
            set
            {
                _appraisalAssignId = value;
                OnPropertyChanged(nameof(AppraisalAssignId));
            }
        }

        /// <summary>
        /// The getter returns the full long. JSON numbers beyond the long range fail to deserialize
        /// into this property rather than being truncated.
        /// </summary>
        [JsonProperty("appraisalid")]
        public long AppraisalId
        {
            get => _appraisalId;

            set
            {
                _appraisalId = value;
                OnPropertyChanged(nameof(AppraisalId));

            }
        }

        [JsonProperty("employeemultiuserid")]
        public long EmployeeMultiUserId
        {
            get => _employeeMultiUserId;

            set
            {
                _employeeMultiUserId = value;
                OnPropertyChanged(nameof(EmployeeMultiUserId));
            }
        }

        [JsonProperty("employee_name")]
        public string Employee_Name
        {
            get => _employee_Name;

            set
            {
                _employee_Name = value;
                OnPropertyChanged(nameof(Employee_Name));
            }
        }

        [JsonProperty("employee_position")]
        public string Employee_Position
        {
            get => _employee_position;

            set
            {
                _employee_position = value;
                OnPropertyChanged(nameof(Employee_Position));
            }
        }

        [JsonProperty("positionid")]
        public long PositionID
        {
            get => _positionid;

            set
            {
                _positionid = value;
                OnPropertyChanged(nameof(PositionID));
            }
        }

        [JsonProperty("employee_site")]
        public string Employee_Site
        {
            get => _employee_site;
            set
            {
                _employee_site = value;
                OnPropertyChanged(nameof(Employee_Site));
            }
        }

        [JsonProperty("siteid")]
        public long SiteID
        {
            get => _siteid;

            set
            {
                _siteid = value;
                OnPropertyChanged(nameof(SiteID));
            }
        }

        [JsonProperty("employee_division")]
        public string Employee_Division
        {
            get => _employee_division;

            set
            {
                _employee_division = value;
                OnPropertyChanged(nameof(Employee_Division));
            }
        }

        [JsonProperty("divisionid")]
        public long DivisionID
        {
            get => _divisionid;

            set
            {
                _divisionid = value;
                OnPropertyChanged(nameof(DivisionID));
            }
        }

        [JsonProperty("managermultiuserid")]
        public int ManagerMultiUserId
        {
            get => _managerMultiUserId;

            set
            {
                _managerMultiUserId = value;
                OnPropertyChanged(nameof(ManagerMultiUserId));
            }
        }

        [JsonProperty("manager_name")]
        public string Manager_Name
        {
            get => _manager_Name;
            set
            {
                _manager_Name = value;
                OnPropertyChanged(nameof(Manager_Name));
            }
        }

        [JsonProperty("appraisalstatus")]
        public string AppraisalStatus
        {
            get => _appraisalStatus;

            set
            {
                _appraisalStatus = value;
                OnPropertyChanged(nameof(AppraisalStatus));
            }
        }

        [JsonProperty("assigndate")]
        public DateTime? AssignDate
        {
            get => _assignDate;

            set
            {
                _assignDate = value;
                OnPropertyChanged(nameof(AssignDate));
            }
        }

        [JsonProperty("completedate")]
        public DateTime? CompleteDate
        {
            get => _completeDate;

            set
            {
                _completeDate = value;
                OnPropertyChanged(nameof(CompleteDate));
            }
        }

        [JsonProperty("meetingdate")]
        public DateTime? MeetingDate
        {
            get => _meetingDate;

            set
            {
                _meetingDate = value;
                OnPropertyChanged(nameof(MeetingDate));
            }
        }

        [JsonProperty("linemanagermultiuserid")]
        public int? LineManagerMultiUserId
        {
            get => _lineManagerMultiUserId;

            set
            {
                _lineManagerMultiUserId = value;
                OnPropertyChanged(nameof(LineManagerMultiUserId));
            }
        }

        [JsonProperty("line_manager_name")]
        public string Line_Manager_Name
        {
            get => _line_manager_name;
            set
            {
                _line_manager_name = value;
                OnPropertyChanged(nameof(Line_Manager_Name));
            }
        }

        [JsonProperty("meetinglocation")]
        public string MeetingLocation
        {
            get => _meetingLocation;

            set
            {
                _meetingLocation = value;
                OnPropertyChanged(nameof(MeetingLocation));
            }
        }

        [JsonProperty("archiveddate")]
        public DateTime? ArchivedDate
        {
            get => _archivedDate;

            set
            {
                _archivedDate = value;
                OnPropertyChanged(nameof(ArchivedDate));
            }
        }

        [JsonProperty("archivedbyid")]
        public int? ArchivedById
        {
            get => _archivedById;

            set
            {
                _archivedById = value;
                OnPropertyChanged(nameof(ArchivedById));
            }
        }

        [JsonProperty("amend_date")]
        public DateTime? Amend_Date
        {
            get => _amend_Date;




            // Like every setter here, it stores first and notifies second. Re-assigning the same
            // date still notifies.
            set
            {
                _amend_Date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }

        [JsonProperty("amend_id")]
        public int? Amend_Id
        {
            get => _amend_Id;
            set
            {
                _amend_Id = value;
                OnPropertyChanged(nameof(Amend_Id));
            }
        }
        #endregion
    }
}
