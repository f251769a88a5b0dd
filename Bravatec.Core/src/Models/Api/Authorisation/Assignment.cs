/*
 * Holds one authorisation assignment as exchanged with the API through Newtonsoft.Json. It links
 * an employee and their manager to an authorisation and its group, with dates, status, comment
 * counts, evidence flags and nested lists of comments, resources, uploads and chain entries. Every
 * property is backed by a private field. Its setter stores the value and then calls the inherited
 * OnPropertyChanged with the property's own name, so both code and the deserializer, which assigns
 * through these public setters, produce notifications. Attributes fix each JSON key and say
 * whether empty values are left out.
 */
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Authorisation
{
    /// <summary>
    /// Nullable scalar members use NullValueHandling.Ignore: a null is left out of written JSON,
    /// and a JSON null is skipped on read, leaving the field's current value. Object and list
    /// members use DefaultValueHandling.Ignore, which for reference types also leaves null out.
    /// </summary>
    public class Assignment : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// These fields are read and written only through their properties in this class, so
        /// writing a field directly would skip the change notification.
        /// </summary>
        private long? _id;
        private long? _employeeid;
        private long? _authorisationId;
        private string _authorisationName;
        private long? _authorisationgroupId;
        private string _authorisationGroupName;
        private string _groupPath;
        private string _employeename;
        private Company _employeesite;
        private Position _employeeposition;
        private Division _employeedivision;
        private long? _managerid;
        private string _managername;

        /// <summary>
        /// Nullable flags and dates keep an absent value distinct from false, zero or
        /// DateTime.MinValue.
        /// </summary>
        private bool? _archived;
        private DateTime? _authdate;
        private DateTime? _selfauthdate;
        private int? _na;
        private DateTime? _nadate;
        private long? _authorisedById;
        private string _authorisedBy;
        private string _status;

        /// <summary>
        /// _allowComments is a string rather than a bool, so whatever the API sends is kept as
        /// text. The two counters are nullable, while the evidence flags are plain bools that
        /// default to false.
        /// </summary>
        private string _allowComments;
        private int? _numberofUserComments;
        private int? _numberofManagerComments;
        private bool _employeeEvidenceRequired;
        private bool _managerEvidenceRequired;

        private string _breadcrumb;

        /// <summary>
        /// The list fields start as null rather than empty, so a payload without these keys leaves
        /// them null and loops over them need a null check.
        /// </summary>
        private List<AssignComment> _comments;
        private List<LinkedResource> _resources;
        private List<EvidenceUploaded> _uploaded;
        private List<Chain> _chain;
        /// <summary>
        /// _active is a plain bool, so an assignment read without an "active" key reads as false.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Id has no null handling of its own, so whether a null Id is written follows the
        /// serializer settings in use, unlike the other nullable members.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            // The setter calls OnPropertyChanged on every assignment, even when the new value
            // equals the old one, because nothing compares the two first.
            set
            {
                _id = value;
                // nameof keeps the reported name in step if the property is renamed; the same
                // pattern repeats in every setter below.
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("employeeid", NullValueHandling = NullValueHandling.Ignore)]
        public long? EmployeeId
        {
            get => _employeeid;
            set
            {
                _employeeid = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }

        [JsonProperty("authorisationid", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisationId
        {
            get => _authorisationId;
            set
            {
                _authorisationId = value;
                OnPropertyChanged(nameof(AuthorisationId));
            }
        }

        [JsonProperty("authorisationname", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisationName
        {
            get => _authorisationName;
            set
            {
                _authorisationName = value;
                OnPropertyChanged(nameof(AuthorisationName));
            }
        }

        /// <summary>
        /// Unlike its lower-case neighbours, this key is written exactly as the mixed-case string
        /// "authorisationgroupId".
        /// </summary>
        [JsonProperty("authorisationgroupId", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisationGroupId
        {
            get => _authorisationgroupId;
            set
            {
                _authorisationgroupId = value;
                OnPropertyChanged(nameof(AuthorisationGroupId));
            }
        }

        [JsonProperty("authorisationgroupname", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisationGroupName
        {
            get => _authorisationGroupName;
            set
            {
                _authorisationGroupName = value;
                OnPropertyChanged(nameof(AuthorisationGroupName));
            }
        }

        [JsonProperty("groupPath", NullValueHandling = NullValueHandling.Ignore)]
        public string GroupPath
        {
            get => _groupPath;
            set
            {
                _groupPath = value;
                OnPropertyChanged(nameof(GroupPath));
            }
        }

        [JsonProperty("employeename", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeName
        {
            get => _employeename;
            set
            {
                _employeename = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }

        /// <summary>
        /// Company, Position and Division come from the user models; DefaultValueHandling.Ignore
        /// drops them from written JSON when they are null.
        /// </summary>
        [JsonProperty("employeesite", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Company EmployeeSite
        {
            get => _employeesite;
            set
            {
                _employeesite = value;
                OnPropertyChanged(nameof(EmployeeSite));
            }
        }

        [JsonProperty("employeeposition", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Position EmployeePosition
        {
            get => _employeeposition;
            set
            {
                _employeeposition = value;
                OnPropertyChanged(nameof(EmployeePosition));
            }
        }

        [JsonProperty("employeedivision", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Division EmployeeDivision
        {
            get => _employeedivision;
            set
            {
                _employeedivision = value;
                OnPropertyChanged(nameof(EmployeeDivision));
            }
        }

        [JsonProperty("managerid", NullValueHandling = NullValueHandling.Ignore)]
        public long? ManagerId
        {
            get => _managerid;
            set
            {
                _managerid = value;
                OnPropertyChanged(nameof(ManagerId));
            }
        }

        [JsonProperty("managername", NullValueHandling = NullValueHandling.Ignore)]
        public string ManagerName
        {
            get => _managername;
            set
            {
                _managername = value;
                OnPropertyChanged(nameof(ManagerName));
            }
        }

        [JsonProperty("archived", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Archived
        {
            get => _archived;
            set
            {
                _archived = value;
                OnPropertyChanged(nameof(Archived));
            }
        }

        /// <summary>
        /// An unset date stays null rather than DateTime.MinValue, and a null date is left out of
        /// written JSON.
        /// </summary>
        [JsonProperty("authdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AuthDate
        {
            get => _authdate;
            set
            {
                _authdate = value;
                OnPropertyChanged(nameof(AuthDate));
            }
        }

        [JsonProperty("selfauthdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? SelfAuthDate
        {
            get => _selfauthdate;
            set
            {
                _selfauthdate = value;
                OnPropertyChanged(nameof(SelfAuthDate));
            }
        }

        [JsonProperty("na", NullValueHandling = NullValueHandling.Ignore)]
        public int? NA
        {
            get => _na;
            set
            {
                _na = value;
                OnPropertyChanged(nameof(NA));
            }
        }

        [JsonProperty("nadate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? NADate
        {
            get => _nadate;
            set
            {
                _nadate = value;
                OnPropertyChanged(nameof(NADate));
            }
        }

        /// <summary>
        /// AuthorisedById and AuthorisedBy are set independently; nothing here keeps the id and the
        /// name consistent with each other.
        /// </summary>
        [JsonProperty("authorisedById", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisedById
        {
            get => _authorisedById;
            set
            {
                _authorisedById = value;
                OnPropertyChanged(nameof(AuthorisedById));
            }
        }

        [JsonProperty("authorisedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisedBy
        {
            get => _authorisedBy;
            set
            {
                _authorisedBy = value;
                OnPropertyChanged(nameof(AuthorisedBy));
            }
        }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        [JsonProperty("allowComments", NullValueHandling = NullValueHandling.Ignore)]
        public string AllowComments
        {
            get => _allowComments;
            set
            {
                _allowComments = value;
                OnPropertyChanged(nameof(AllowComments));
            }
        }

        /// <summary>
        /// The counters are separate from the Comments list, and nothing in this class updates them
        /// when Comments changes, so they hold whatever the API sent.
        /// </summary>
        [JsonProperty("numberofUserComments", NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfUserComments
        {
            get => _numberofUserComments;
            set
            {
                _numberofUserComments = value;
                OnPropertyChanged(nameof(NumberOfUserComments));
            }
        }

        [JsonProperty("numberofManagerComments", NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfManagerComments
        {
            get => _numberofManagerComments;
            set
            {
                _numberofManagerComments = value;
                OnPropertyChanged(nameof(NumberOfManagerComments));
            }
        }

        /// <summary>
        /// NullValueHandling on a non-nullable bool never omits it when writing, since it cannot be
        /// null. On reading, it makes a JSON null be skipped instead of failing the conversion to
        /// bool, so the flag stays false.
        /// </summary>
        [JsonProperty("employeeEvidenceRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool EmployeeEvidenceRequired
        {
            get => _employeeEvidenceRequired;
            set
            {
                _employeeEvidenceRequired = value;
                OnPropertyChanged(nameof(EmployeeEvidenceRequired));
            }
        }

        [JsonProperty("managerEvidenceRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool ManagerEvidenceRequired
        {
            get => _managerEvidenceRequired;
            set
            {
                _managerEvidenceRequired = value;
                OnPropertyChanged(nameof(ManagerEvidenceRequired));
            }
        }

        [JsonProperty("breadcrumb", NullValueHandling = NullValueHandling.Ignore)]
        public string Breadcrumb
        {
            get => _breadcrumb;
            set
            {
                _breadcrumb = value;
                OnPropertyChanged(nameof(Breadcrumb));
            }
        }

        /// <summary>
        /// The JSON key is "assignComment", not "comments", so a payload must use that name for
        /// this list to be filled. Adding to the list in place raises no notification; only
        /// replacing it through this setter does.
        /// </summary>
        [JsonProperty("assignComment", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<AssignComment> Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        [JsonProperty("resources", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<LinkedResource> Resources
        {
            get => _resources;
            set
            {
                _resources = value;
                OnPropertyChanged(nameof(Resources));
            }
        }

        /// <summary>
        /// In the same way, the key "uploaded" fills the EvidenceUploaded property.
        /// </summary>
        [JsonProperty("uploaded", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<EvidenceUploaded> EvidenceUploaded
        {
            get => _uploaded;
            set
            {
                _uploaded = value;
                OnPropertyChanged(nameof(EvidenceUploaded));
            }
        }
        
        /// <summary>
        /// The list keeps whatever order the API sends; nothing here sorts the entries by Level.
        /// </summary>
        [JsonProperty("chain", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Chain> Chain
        {
            get => _chain;
            set
            {
                _chain = value;
                OnPropertyChanged(nameof(Chain));
            }
        }

        /// <summary>
        /// Active is a non-nullable bool, so it is always written when serializing, even when
        /// false.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }
    }
}
