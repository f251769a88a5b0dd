/*
 * Models the checklist module payload. A Checklists root wraps a list of Checklist entries. Each
 * entry holds identifiers and names for an employee, manager, authorisation and group, along with
 * status, flags, dates, comment settings and lists of comments, resources, uploaded evidence and
 * chain items. Every Checklist property stores into a private field and then passes its own name
 * to OnPropertyChanged. Json.NET writes keys with the exact casing given, which mixes lower case
 * ("employeeid") with camel case ("groupPath"). Scalar keys drop nulls through NullValueHandling,
 * while nested objects and lists drop defaults through DefaultValueHandling, and for reference
 * types the default is null.
 */
using Bravatec.Core.Interfaces.Api.Modules;
using System;
using System.Collections.Generic;
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using Bravatec.Core.Models.Api.Authorisation;
using Newtonsoft.Json.Linq;

namespace Bravatec.Core.Models.Api.Modules
{
    /// <summary>
    /// Root that implements IModuleData. Its Id is a plain auto-property with no attribute, so it
    /// is written as "Id", nulls included, and raises no change notice.
    /// </summary>
    public class Checklists : NotifyChangedProperty, IModuleData
    {
        public long? Id { get; set; }

        List<Checklist> _assignments;
        /// <summary>
        /// Assigning a new list notifies under "Assignments"; changing the contents of the existing
        /// list does not, because List&lt;T&gt; has no change events. A null list is left out of
        /// the written JSON.
        /// </summary>
        [JsonProperty("assignments", NullValueHandling = NullValueHandling.Ignore)]
        public List<Checklist> Assignments
        {
            get
            {
                return _assignments;
            }
            set
            {
                _assignments = value;
                OnPropertyChanged("Assignments");
            }
        }

        

    }

    public class Checklist : NotifyChangedProperty
    {
        long? _id;
        /// <summary>
        /// Unlike the other scalar keys in this class, no NullValueHandling is set. A null Id is
        /// therefore written as an explicit "id": null rather than left out.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        long? _employeeid;
        /// <summary>
        /// Nullable long: an entry can carry no employee id, and then the key is omitted when
        /// writing.
        /// </summary>
        [JsonProperty("employeeid", NullValueHandling = NullValueHandling.Ignore)]
        public long? EmployeeId
        {
            get
            {
                return _employeeid;
            }
            set
            {
                _employeeid = value;
                OnPropertyChanged("EmployeeId");
            }
        }
        long? _authorisationId;
        /// <summary>
        /// The authorisation id and name are stored separately. Nothing here keeps the name
        /// consistent with the id.
        /// </summary>
        [JsonProperty("authorisationid", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisationId
        {
            get
            {
                return _authorisationId;
            }
            set
            {
                _authorisationId = value;
                OnPropertyChanged("AuthorisationId");
            }
        }
        string _authorisationName;
        [JsonProperty("authorisationname", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisationName
        {
            get
            {
                return _authorisationName;
            }
            set
            {
                _authorisationName = value;
                OnPropertyChanged("AuthorisationName");
            }
        }
        long? _authorisationgroupId;
        /// <summary>
        /// The key "authorisationgroupId" is written with this exact casing. On reading, Json.NET
        /// falls back to a case-insensitive match, so other casings are still accepted.
        /// </summary>
        [JsonProperty("authorisationgroupId", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisationGroupId
        {
            get
            {
                return _authorisationgroupId;
            }
            set
            {
                _authorisationgroupId = value;
                OnPropertyChanged("AuthorisationGroupId");
            }
        }
        string _authorisationGroupName;
        [JsonProperty("authorisationgroupname", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisationGroupName
        {
            get
            {
                return _authorisationGroupName;
            }
            set
            {
                _authorisationGroupName = value;
                OnPropertyChanged("AuthorisationGroupName");
            }
        }
        string _groupPath;
        /// <summary>
        /// Camel-case key "groupPath". It is written exactly so, unlike the lower-case keys around
        /// it.
        /// </summary>
        [JsonProperty("groupPath", NullValueHandling = NullValueHandling.Ignore)]
        public string GroupPath
        {
            get
            {
                return _groupPath;
            }
            set
            {
                _groupPath = value;
                OnPropertyChanged("GroupPath");
            }
        }
        string _employeename;
        [JsonProperty("employeename", NullValueHandling = NullValueHandling.Ignore)]
        public string EmployeeName
        {
            get
            {
                return _employeename;
            }
            set
            {
                _employeename = value;
                OnPropertyChanged("EmployeeName");
            }
        }
        Company _employeesite;
        /// <summary>
        /// DefaultValueHandling.Ignore leaves out the object when it equals its default, which for
        /// a reference type means null. A set Company is always written.
        /// </summary>
        [JsonProperty("employeesite", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Company EmployeeSite
        {
            get
            {
                return _employeesite;
            }
            set
            {
                _employeesite = value;
                OnPropertyChanged("EmployeeSite");
            }
        }
        Position _employeeposition;
        /// <summary>
        /// Follows the same omit-when-null rule as EmployeeSite. EmployeeDivision below does too.
        /// </summary>
        [JsonProperty("employeeposition", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Position EmployeePosition
        {
            get
            {
                return _employeeposition;
            }
            set
            {
                _employeeposition = value;
                OnPropertyChanged("EmployeePosition");
            }
        }
        Division _employeedivision;
        [JsonProperty("employeedivision", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Division EmployeeDivision
        {
            get
            {
                return _employeedivision;
            }
            set
            {
                _employeedivision = value;
                OnPropertyChanged("EmployeeDivision");
            }
        }
        long? _managerid;
        /// <summary>
        /// ManagerId and ManagerName are independent. Either can be present without the other.
        /// </summary>
        [JsonProperty("managerid", NullValueHandling = NullValueHandling.Ignore)]
        public long? ManagerId
        {
            get
            {
                return _managerid;
            }
            set
            {
                _managerid = value;
                OnPropertyChanged("ManagerId");
            }
        }
        string _managername;
        [JsonProperty("managername", NullValueHandling = NullValueHandling.Ignore)]
        public string ManagerName
        {
            get
            {
                return _managername;
            }
            set
            {
                _managername = value;
                OnPropertyChanged("ManagerName");
            }
        }
        bool? _archived;
        /// <summary>
        /// Three states: true, false, or null when not sent. Only null is dropped on write; false
        /// is still written.
        /// </summary>
        [JsonProperty("archived", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Archived
        {
            get
            {
                return _archived;
            }
            set
            {
                _archived = value;
                OnPropertyChanged("Archived");
            }
        }
        DateTime? _authdate;
        /// <summary>
        /// AuthDate and SelfAuthDate are separate nullable dates. Nothing here orders them or
        /// requires one before the other.
        /// </summary>
        [JsonProperty("authdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? AuthDate
        {
            get
            {
                return _authdate;
            }
            set
            {
                _authdate = value;
                OnPropertyChanged("AuthDate");
            }
        }
        DateTime? _selfauthdate;
        [JsonProperty("selfauthdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? SelfAuthDate
        {
            get
            {
                return _selfauthdate;
            }
            set
            {
                _selfauthdate = value;
                OnPropertyChanged("SelfAuthDate");
            }
        }
        int? _na;
        /// <summary>
        /// An int? rather than a bool, so any integer the JSON carries is kept. NADate below is a
        /// separate nullable date.
        /// </summary>
        [JsonProperty("na", NullValueHandling = NullValueHandling.Ignore)]
        public int? NA
        {
            get
            {
                return _na;
            }
            set
            {
                _na = value;
                OnPropertyChanged("NA");
            }
        }
        DateTime? _nadate;
        [JsonProperty("nadate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? NADate
        {
            get
            {
                return _nadate;
            }
            set
            {
                _nadate = value;
                OnPropertyChanged("NADate");
            }
        }
        long? _authorisedById;
        /// <summary>
        /// Camel-case keys "authorisedById" and "authorisedBy" are written with exactly this
        /// casing.
        /// </summary>
        [JsonProperty("authorisedById", NullValueHandling = NullValueHandling.Ignore)]
        public long? AuthorisedById
        {
            get
            {
                return _authorisedById;
            }
            set
            {
                _authorisedById = value;
                OnPropertyChanged("AuthorisedById");
            }
        }
        string _authorisedBy;
        [JsonProperty("authorisedBy", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorisedBy
        {
            get
            {
                return _authorisedBy;
            }
            set
            {
                _authorisedBy = value;
                OnPropertyChanged("AuthorisedBy");
            }
        }
        string _status;
        /// <summary>
        /// Free text, not limited here to a fixed set of values.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        string _allowComments;
        /// <summary>
        /// Held as a string even though the name reads like a flag, so the JSON text is kept
        /// without conversion.
        /// </summary>
        [JsonProperty("allowComments", NullValueHandling = NullValueHandling.Ignore)]
        public string AllowComments
        {
            get
            {
                return _allowComments;
            }
            set
            {
                _allowComments = value;
                OnPropertyChanged("AllowComments");
            }
        }
        bool _managerOnly;
        /// <summary>
        /// NullValueHandling has no effect on a non-nullable bool. False is always written, and a
        /// JSON null is skipped, which leaves false.
        /// </summary>
        [JsonProperty("managerOnly", NullValueHandling = NullValueHandling.Ignore)]
        public bool ManagerOnly
        {
            get
            {
                return _managerOnly;
            }
            set
            {
                _managerOnly = value;
                OnPropertyChanged("ManagerOnly");
            }
        }
        int? _numberofUserComments;
        /// <summary>
        /// Nullable counts: null means the count was not sent, which is distinct from 0. The
        /// manager count below follows the same rule.
        /// </summary>
        [JsonProperty("numberofUserComments", NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfUserComments
        {
            get
            {
                return _numberofUserComments;
            }
            set
            {
                _numberofUserComments = value;
                OnPropertyChanged("NumberOfUserComments");
            }
        }
        int? _numberofManagerComments;
        [JsonProperty("numberofManagerComments", NullValueHandling = NullValueHandling.Ignore)]
        public int? NumberOfManagerComments
        {
            get
            {
                return _numberofManagerComments;
            }
            set
            {
                _numberofManagerComments = value;
                OnPropertyChanged("NumberOfManagerComments");
            }
        }
        bool _employeeEvidenceRequired;
        /// <summary>
        /// Non-nullable bools like this and ManagerEvidenceRequired always appear in written JSON,
        /// even when false.
        /// </summary>
        [JsonProperty("employeeEvidenceRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool EmployeeEvidenceRequired
        {
            get
            {
                return _employeeEvidenceRequired;
            }
            set
            {
                _employeeEvidenceRequired = value;
                OnPropertyChanged("EmployeeEvidenceRequired");
            }
        }
        bool _managerEvidenceRequired;
        [JsonProperty("managerEvidenceRequired", NullValueHandling = NullValueHandling.Ignore)]
        public bool ManagerEvidenceRequired
        {
            get
            {
                return _managerEvidenceRequired;
            }
            set
            {
                _managerEvidenceRequired = value;
                OnPropertyChanged("ManagerEvidenceRequired");
            }
        }
        string _breadcrumb;
        /// <summary>
        /// Free text. A null value is left out when writing.
        /// </summary>
        [JsonProperty("breadcrumb", NullValueHandling = NullValueHandling.Ignore)]
        public string Breadcrumb
        {
            get
            {
                return _breadcrumb;
            }
            set
            {
                _breadcrumb = value;
                OnPropertyChanged("Breadcrumb");
            }
        }

        List<AssignComment> _comments;
        /// <summary>
        /// The JSON key "assignComment" differs from the property name Comments. A null list is
        /// omitted on write, while an empty list is still written.
        /// </summary>
        [JsonProperty("assignComment", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<AssignComment> Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        List<LinkedResource> _resources;
        /// <summary>
        /// Follows the same rule as Comments: a null list is omitted, and an empty list is written
        /// as [].
        /// </summary>
        [JsonProperty("resources", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<LinkedResource> Resources
        {
            get
            {
                return _resources;
            }
            set
            {
                _resources = value;
                OnPropertyChanged("Resources");
            }
        }

        List<EvidenceUploaded> _uploaded;
        /// <summary>
        /// The property has the same name as its element type, and its JSON key is "uploaded".
        /// Inside this class, the bare name EvidenceUploaded in an expression refers to this
        /// property.
        /// </summary>
        [JsonProperty("uploaded", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<EvidenceUploaded> EvidenceUploaded
        {
            get
            {
                return _uploaded;
            }
            set
            {
                _uploaded = value;
                OnPropertyChanged("EvidenceUploaded");
            }
        }

        List<Chain> _chain;
        /// <summary>
        /// The property and its element type are both named Chain, and the JSON key is "chain". A
        /// null list is omitted on write.
        /// </summary>
        [JsonProperty("chain", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Chain> Chain
        {
            get
            {
                return _chain;
            }
            set
            {
                _chain = value;
                OnPropertyChanged("Chain");
            }
        }
        
        bool _active;
        /// <summary>
        /// A non-nullable bool: false is written out, and a missing key leaves false.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }



}
