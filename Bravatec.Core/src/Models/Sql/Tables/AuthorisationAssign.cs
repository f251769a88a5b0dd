using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// Row of an authorisation assignment joined with employee, site, division and manager details.
    /// Every setter stores the value and then raises a change notification under the property name,
    /// so a rename must update the string too.
    /// </summary>
    public class AuthorisationAssign : NotifyChangedProperty
    {
        /// <summary>
        /// Nullable long so a new assignment can be serialised before the database has given it an
        /// id.
        /// </summary>
        private long? _authorisationAssignId;
        /// <summary>
        /// Unique Identifier for the authorisation
        /// </summary>        
        [JsonProperty("authorisationassignid")]
        public long? AuthorisationAssignId
        {
            get { return _authorisationAssignId; }
            set
            {
                _authorisationAssignId = value;
                this.OnPropertyChanged("AuthorisationAssignId");
            }
        }

        private int? _authorisationId;
        /// <summary>
        /// Link to Authorisation table for the type of authorisation
        /// </summary>        
        [JsonProperty("authorisationid")]
        public int? AuthorisationId
        {
            get { return _authorisationId; }
            set
            {
                _authorisationId = value;
                this.OnPropertyChanged("AuthorisationId");
            }
        }

        /// <summary>
        /// The underscore names map to the lower case JSON keys in the attributes. Renaming the C#
        /// property leaves the JSON name unchanged.
        /// </summary>
        private string _authorisation_Name;
        /// <summary>
        /// Name of the authorisation
        /// </summary>        
        [JsonProperty("authorisation_name")]
        public string Authorisation_Name
        {
            get { return _authorisation_Name; }
            set
            {
                _authorisation_Name = value;
                this.OnPropertyChanged("Authorisation_Name");
            }
        }

        private int? _multiUserId;
        /// <summary>
        /// Link to multi user table for the employee with the authorisation
        /// </summary>        
        [JsonProperty("multiuserid")]
        public int? MultiUserId
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                this.OnPropertyChanged("MultiUserId");
            }
        }

        private string _employee_Name;
        /// <summary>
        /// Name of the employee with the authorisation
        /// </summary>        
        [JsonProperty("employee_name")]
        public string Employee_Name
        {
            get { return _employee_Name; }
            set
            {
                _employee_Name = value;
                this.OnPropertyChanged("Employee_Name");
            }
        }

        private string _employee_position;
        /// <summary>
        /// Position of the employee with the authorisation
        /// </summary>        
        [JsonProperty("employee_position")]
        public string Employee_Position
        {
            get { return _employee_position; }
            set
            {
                _employee_position = value;
                this.OnPropertyChanged("Employee_Position");
            }
        }

        /// <summary>
        /// The position, site and division ids sit beside their display strings. Both are set
        /// separately and nothing here keeps them in step.
        /// </summary>
        private int? _positionid;
        /// <summary>
        /// Id of the position
        /// </summary>        
        [JsonProperty("positionid")]
        public int? PositionID
        {
            get { return _positionid; }
            set
            {
                _positionid = value;
                this.OnPropertyChanged("PositionID");
            }
        }

        /// <summary>
        /// Holds the site as it was when the authorisation was assigned, not the employee's current
        /// site.
        /// </summary>
        private string _employee_site;
        /// <summary>
        /// Site the employee is assoicated with when assigned the authorisation
        /// </summary>        
        [JsonProperty("employee_site")]
        public string Employee_Site
        {
            get { return _employee_site; }
            set
            {
                _employee_site = value;
                this.OnPropertyChanged("Employee_Site");
            }
        }

        private int? _siteid;
        /// <summary>
        /// Id of the site
        /// </summary>        
        [JsonProperty("siteid")]
        public int? SiteID
        {
            get { return _siteid; }
            set
            {
                _siteid = value;
                this.OnPropertyChanged("SiteID");
            }
        }

        private string _employee_division;
        /// <summary>
        /// Division the employee is associated with when assigned the authorisation
        /// </summary>        
        [JsonProperty("employee_division")]
        public string Employee_Division
        {
            get { return _employee_division; }
            set
            {
                _employee_division = value;
                this.OnPropertyChanged("Employee_Division");
            }
        }

        private int? _divisionid;
        /// <summary>
        /// Id of the division
        /// </summary>        
        [JsonProperty("divisionid")]
        public int? DivisionID
        {
            get { return _divisionid; }
            set
            {
                _divisionid = value;
                this.OnPropertyChanged("DivisionID");
            }
        }

        private DateTime? _selfAuthDate;
        /// <summary>
        /// Date the employee self-authorised
        /// </summary>        
        [JsonProperty("selfauthdate")]
        public DateTime? SelfAuthDate
        {
            get { return _selfAuthDate; }
            set
            {
                _selfAuthDate = value;
                this.OnPropertyChanged("SelfAuthDate");
            }
        }

        /// <summary>
        /// Unlike the other keys, this JSON name is camel case ("authorisedBy"). Clients must send
        /// that exact key.
        /// </summary>
        private string _authorisedBy;
        /// <summary>
        /// Name of the person who has authorised the employee
        /// </summary>        
        [JsonProperty("authorisedBy")]
        public string AuthorisedBy
        {
            get { return _authorisedBy; }
            set
            {
                _authorisedBy = value;
                this.OnPropertyChanged("AuthorisedBy");
            }
        }

        /// <summary>
        /// A name and an id are kept for the authoriser. Setting one does not update the other.
        /// </summary>
        private int? _authorisedById;
        /// <summary>
        /// Link to multi user table for the person who has validated the employee
        /// </summary>        
        [JsonProperty("authorisedbyid")]
        public int? AuthorisedById
        {
            get { return _authorisedById; }
            set
            {
                _authorisedById = value;
                this.OnPropertyChanged("AuthorisedById");
            }
        }

        private DateTime? _authorisedDate;
        /// <summary>
        /// Date the person validated the employee
        /// </summary>        
        [JsonProperty("authoriseddate")]
        public DateTime? AuthorisedDate
        {
            get { return _authorisedDate; }
            set
            {
                _authorisedDate = value;
                this.OnPropertyChanged("AuthorisedDate");
            }
        }

        private string _comments;
        /// <summary>
        /// Comments the person has added to the authorisation
        /// </summary>        
        [JsonProperty("comments")]
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                this.OnPropertyChanged("Comments");
            }
        }

        private int? _commentId;
        /// <summary>
        /// Link to the comments table for the authorisation
        /// </summary>        
        [JsonProperty("commentid")]
        public int? CommentId
        {
            get { return _commentId; }
            set
            {
                _commentId = value;
                this.OnPropertyChanged("CommentId");
            }
        }

        private DateTime? _commentDate;
        /// <summary>
        /// Date the employees adds a comment
        /// </summary>        
        [JsonProperty("commentdate")]
        public DateTime? CommentDate
        {
            get { return _commentDate; }
            set
            {
                _commentDate = value;
                this.OnPropertyChanged("CommentDate");
            }
        }

        private string _employeeComments;
        /// <summary>
        /// Comments added by the employee when the selfauthorise themselves
        /// </summary>        
        [JsonProperty("employeecomments")]
        public string EmployeeComments
        {
            get { return _employeeComments; }
            set
            {
                _employeeComments = value;
                this.OnPropertyChanged("EmployeeComments");
            }
        }

        private int? _managerMultiUserId;
        /// <summary>
        /// Link to multi user table for the manager who is the manager of the employee
        /// </summary>        
        [JsonProperty("managermultiuserid")]
        public int? ManagerMultiUserId
        {
            get { return _managerMultiUserId; }
            set
            {
                _managerMultiUserId = value;
                this.OnPropertyChanged("ManagerMultiUserId");
            }
        }

        private string _manager_Name;
        /// <summary>
        /// Name of the manager of the employee
        /// </summary>        
        [JsonProperty("manager_name")]
        public string Manager_Name
        {
            get { return _manager_Name; }
            set
            {
                _manager_Name = value;
                this.OnPropertyChanged("Manager_Name");
            }
        }

        /// <summary>
        /// An int id used as a flag, not a bool. Null and a set value are told apart to show
        /// whether the assignment was made by someone else or by self.
        /// </summary>
        private int? _nA;
        /// <summary>
        /// Id of the person who assigns the authorisation, used to flag whether the assignment was done by someone else or by self
        /// </summary>        
        [JsonProperty("na")]
        public int? NA
        {
            get { return _nA; }
            set
            {
                _nA = value;
                this.OnPropertyChanged("NA");
            }
        }

        /// <summary>
        /// Nullable, so null is a third state alongside true and false. Callers should decide how
        /// null is treated.
        /// </summary>
        private bool? _archived;
        /// <summary>
        /// Indication wehter an authorisation has been archived and therefore seen as hint
        /// </summary>        
        [JsonProperty("archived")]
        public bool? Archived
        {
            get { return _archived; }
            set
            {
                _archived = value;
                this.OnPropertyChanged("Archived");
            }
        }

        /// <summary>
        /// Filled in when the NA value is set, so the date is remembered. Nothing here sets it
        /// automatically.
        /// </summary>
        private DateTime? _nADate;
        /// <summary>
        /// Date when n/a is set for the authorisation, used to remember date when set
        /// </summary>        
        [JsonProperty("nadate")]
        public DateTime? NADate
        {
            get { return _nADate; }
            set
            {
                _nADate = value;
                this.OnPropertyChanged("NADate");
            }
        }
    }
}
