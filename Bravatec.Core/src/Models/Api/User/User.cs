/*
 * User-related API shapes for Newtonsoft JSON: id-and-description records (Assembly, UserGroup,
 * Position, User_Group_Assembly), two IAssociation implementations of differing detail,
 * Association wrapping a list of them, and SingleCreate holding a user's full record. Multiuser
 * nests its position, company, user groups, references, module permission tree and report
 * permissions. Each mapped setter stores its field and then calls OnPropertyChanged with the
 * property's name.
 */
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.Report;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// Unlike the other id-and-description classes here, Assembly uses a nullable id with
    /// DefaultValueHandling.Ignore on both members, so a new instance with nothing set serializes
    /// as an empty object.
    /// </summary>
    public class Assembly : NotifyChangedProperty
    {
        private long? _id;
        private string _description;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }

    /// <summary>
    /// Same shape as Position and User_Group_Assembly, but a separate type, so one cannot be
    /// assigned where another is expected.
    /// </summary>
    public class UserGroup : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }
    /// <summary>
    /// The smaller IAssociation form: id, type id and name only.
    /// </summary>
    public class Singleuser : NotifyChangedProperty, IAssociation
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private int _typeId;
        /// <summary>
        /// TypeId is an int while Id is a long; this class stores the value without interpreting
        /// it.
        /// </summary>
        [JsonProperty("typeid")]
        public int TypeId
        {
            get { return _typeId; }
            set { _typeId = value; OnPropertyChanged("TypeId"); }
        }
        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname
        {
            get { return _firstname; }
            set { _firstname = value; OnPropertyChanged("Firstname"); }
        }
        private string _surname;
        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set { _surname = value; OnPropertyChanged("Surname"); }
        }
        private DateTime? _createDate;
        /// <summary>
        /// Only createDate ignores null here; the other keys follow the serializer's null setting.
        /// The keys also mix casing, typeid in lowercase and createDate in camelCase.
        /// </summary>
        [JsonProperty("createDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }
    }

    /// <summary>
    /// The fuller IAssociation form, carrying position, company, user groups, references and both
    /// permission lists alongside the name.
    /// </summary>
    public class Multiuser : NotifyChangedProperty, IAssociation
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private int _typeId;
        [JsonProperty("typeid")]
        public int TypeId
        {
            get { return _typeId; }
            set { _typeId = value; OnPropertyChanged("TypeId"); }
        }
        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname
        {
            get { return _firstname; }
            set { _firstname = value; OnPropertyChanged("Firstname"); }
        }
        private string _surname;
        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set { _surname = value; OnPropertyChanged("Surname"); }
        }
        private Position _position;
        [JsonProperty("position")]
        public Position Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged("Position"); }
        }
        private Company _company;
        [JsonProperty("company")]
        public Company Company
        {
            get { return _company; }
            set { _company = value; OnPropertyChanged("Company"); }
        }
        private List<UserGroup> _userGroups;
        /// <summary>
        /// The field is plural but the property is named UserGroup, and the notification passes the
        /// property name UserGroup, not the JSON key usergroups.
        /// </summary>
        [JsonProperty("usergroups")]
        public List<UserGroup> UserGroup
        {
            get { return _userGroups; }
            set { _userGroups = value; OnPropertyChanged("UserGroup"); }
        }
        private List<IReference> _references;
        /// <summary>
        /// References is typed to the IReference interface, so Newtonsoft can only fill it from
        /// JSON when told which concrete class, such as Internal or Workspace, to create for each
        /// element, for example through type-name handling or a converter.
        /// </summary>
        [JsonProperty("references")]
        public List<IReference> References
        {
            get { return _references; }
            set { _references = value; OnPropertyChanged("References"); }
        }
        private List<Permission.Module> _modulePermission;
        /// <summary>
        /// The field names the type as Permission.Module and the property spells out the full
        /// namespace; both are the same Module class, whose Children lists make each entry the root
        /// of a tree.
        /// </summary>
        [JsonProperty("modulepermission")]
        public List<Bravatec.Core.Models.Api.User.Permission.Module> ModulePermission
        {
            get { return _modulePermission; }
            set { _modulePermission = value; OnPropertyChanged("ModulePermission"); }
        }
        private DateTime? _createDate;
        [JsonProperty("createDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }
        private List<ObjectPermission> _reportPermission;
        /// <summary>
        /// ObjectPermission comes from the Report namespace imported above; the key
        /// reportPermission is camelCase while modulepermission is all lowercase.
        /// </summary>
        [JsonProperty("reportPermission")]
        public List<ObjectPermission> ReportPermission
        {
            get { return _reportPermission; }
            set { _reportPermission = value; OnPropertyChanged("ReportPermission"); }
        }
    }
    /// <summary>
    /// Wraps a list of IAssociation items under one id; the list can mix Singleuser and Multiuser
    /// entries since both implement the interface, and reading it from JSON needs the same
    /// concrete-type information as References.
    /// </summary>
    public class Association : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private List<IAssociation> _associations;
        [JsonProperty("associations")]
        public List<IAssociation> Associations
        {
            get { return _associations; }
            set { _associations = value; OnPropertyChanged("Associations"); }
        }
    }
    /// <summary>
    /// Used as the type of Multiuser.Position; its Id is a non-nullable long, so it reads 0 when
    /// the JSON omits it.
    /// </summary>
    public class Position : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }
    /// <summary>
    /// A full user record with name, address, contact, flag, audit, login and lockout fields. No
    /// member sets null or default handling, so the serializer's settings decide whether null
    /// strings and dates appear in the JSON.
    /// </summary>
    public class SingleCreate : NotifyChangedProperty
    {
        private string _title;
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname
        {
            get { return _firstname; }
            set { _firstname = value; OnPropertyChanged("Firstname"); }
        }
        private string _initials;
        [JsonProperty("initials")]
        public string Initials
        {
            get { return _initials; }
            set { _initials = value; OnPropertyChanged("Initials"); }
        }
        private string _middleName;
        [JsonProperty("middleName")]
        public string MiddleName
        {
            get { return _middleName; }
            set { _middleName = value; OnPropertyChanged("MiddleName"); }
        }
        private string _surname;
        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set { _surname = value; OnPropertyChanged("Surname"); }
        }
        private string _address1;
        [JsonProperty("address1")]
        public string Address1
        {
            get { return _address1; }
            set { _address1 = value; OnPropertyChanged("Address1"); }
        }
        private string _address2;
        [JsonProperty("address2")]
        public string Address2
        {
            get { return _address2; }
            set { _address2 = value; OnPropertyChanged("Address2"); }
        }
        private string _address3;
        [JsonProperty("address3")]
        public string Address3
        {
            get { return _address3; }
            set { _address3 = value; OnPropertyChanged("Address3"); }
        }
        private string _town;
        [JsonProperty("town")]
        public string Town
        {
            get { return _town; }
            set { _town = value; OnPropertyChanged("Town"); }
        }
        private string _county;
        [JsonProperty("county")]
        public string County
        {
            get { return _county; }
            set { _county = value; OnPropertyChanged("County"); }
        }
        private string _postcode;
        [JsonProperty("postcode")]
        public string Postcode
        {
            get { return _postcode; }
            set { _postcode = value; OnPropertyChanged("Postcode"); }
        }
        private string _telephoneDay;
        [JsonProperty("telephoneDay")]
        public string TelephoneDay
        {
            get { return _telephoneDay; }
            set { _telephoneDay = value; OnPropertyChanged("TelephoneDay"); }
        }
        private string _telephoneEvening;
        [JsonProperty("telephoneEvening")]
        public string TelephoneEvening
        {
            get { return _telephoneEvening; }
            set { _telephoneEvening = value; OnPropertyChanged("TelephoneEvening"); }
        }
        private string _mobile;
        [JsonProperty("mobile")]
        public string Mobile
        {
            get { return _mobile; }
            set { _mobile = value; OnPropertyChanged("Mobile"); }
        }
        private string _email;
        [JsonProperty("email")]
        public string Email
        {
            get { return _email; }
            set { _email = value; OnPropertyChanged("Email"); }
        }
        private bool _mPS;
        /// <summary>
        /// The five bool flags MPS, TPS, EPS, SMSPS and FPS map to keys in the same mixed case,
        /// such as mPS; each defaults to false when the JSON omits it.
        /// </summary>
        [JsonProperty("mPS")]
        public bool MPS
        {
            get { return _mPS; }
            set { _mPS = value; OnPropertyChanged("MPS"); }
        }
        private bool _tPS;
        [JsonProperty("tPS")]
        public bool TPS
        {
            get { return _tPS; }
            set { _tPS = value; OnPropertyChanged("TPS"); }
        }
        private bool _ePS;
        [JsonProperty("ePS")]
        public bool EPS
        {
            get { return _ePS; }
            set { _ePS = value; OnPropertyChanged("EPS"); }
        }
        private bool _sMSPS;
        [JsonProperty("sMSPS")]
        public bool SMSPS
        {
            get { return _sMSPS; }
            set { _sMSPS = value; OnPropertyChanged("SMSPS"); }
        }
        private bool _fPS;
        [JsonProperty("fPS")]
        public bool FPS
        {
            get { return _fPS; }
            set { _fPS = value; OnPropertyChanged("FPS"); }
        }
        private DateTime? _createDate;
        /// <summary>
        /// CreateId and AmendId are int? here while Assignment's CreatedById and AmendedById are
        /// long?, so an id above 2147483647 fits those but not these.
        /// </summary>
        [JsonProperty("createDate")]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }
        private int? _createId;
        [JsonProperty("createId")]
        public int? CreateId
        {
            get { return _createId; }
            set { _createId = value; OnPropertyChanged("CreateId"); }
        }
        private DateTime? _amendDate;
        [JsonProperty("amendDate")]
        public DateTime? AmendDate
        {
            get { return _amendDate; }
            set { _amendDate = value; OnPropertyChanged("AmendDate"); }
        }
        private int? _amendId;
        [JsonProperty("amendId")]
        public int? AmendId
        {
            get { return _amendId; }
            set { _amendId = value; OnPropertyChanged("AmendId"); }
        }
        private DateTime? _lastLogin;
        [JsonProperty("lastLogin")]
        public DateTime? LastLogin
        {
            get { return _lastLogin; }
            set { _lastLogin = value; OnPropertyChanged("LastLogin"); }
        }
        private string _username;
        [JsonProperty("username")]
        public string Username
        {
            get { return _username; }
            set { _username = value; OnPropertyChanged("Username"); }
        }
        private string _password;
        /// <summary>
        /// Password, Password_Hash and Salt are three separate strings; nothing in this class
        /// derives one from another.
        /// </summary>
        [JsonProperty("password")]
        public string Password
        {
            get { return _password; }
            set { _password = value; OnPropertyChanged("Password"); }
        }
        private string _reminderQuestion;
        [JsonProperty("reminderQuestion")]
        public string ReminderQuestion
        {
            get { return _reminderQuestion; }
            set { _reminderQuestion = value; OnPropertyChanged("ReminderQuestion"); }
        }
        private string _reminderAnswer;
        [JsonProperty("reminderAnswer")]
        public string ReminderAnswer
        {
            get { return _reminderAnswer; }
            set { _reminderAnswer = value; OnPropertyChanged("ReminderAnswer"); }
        }
        private int _active;
        /// <summary>
        /// Active is an int here, not a bool as in Section, so any integer is accepted and stored
        /// without interpretation.
        /// </summary>
        [JsonProperty("active")]
        public int Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        private int _sourceId;
        [JsonProperty("sourceId")]
        public int SourceId
        {
            get { return _sourceId; }
            set { _sourceId = value; OnPropertyChanged("SourceId"); }
        }
        private string _password_Hash;
        [JsonProperty("password_Hash")]
        public string Password_Hash
        {
            get { return _password_Hash; }
            set { _password_Hash = value; OnPropertyChanged("Password_Hash"); }
        }
        private string _salt;
        [JsonProperty("salt")]
        public string Salt
        {
            get { return _salt; }
            set { _salt = value; OnPropertyChanged("Salt"); }
        }
        private int _failedLoginCount;
        /// <summary>
        /// FailedLoginCount and LockoutDateTime are only stored; no counting or locking logic lives
        /// in this class.
        /// </summary>
        [JsonProperty("failedLoginCount")]
        public int FailedLoginCount
        {
            get { return _failedLoginCount; }
            set { _failedLoginCount = value; OnPropertyChanged("FailedLoginCount"); }
        }
        private DateTime? _lockoutDateTime;
        [JsonProperty("lockoutDateTime")]
        public DateTime? LockoutDateTime
        {
            get { return _lockoutDateTime; }
            set { _lockoutDateTime = value; OnPropertyChanged("LockoutDateTime"); }
        }
    }
    /// <summary>
    /// Same id-and-description shape as UserGroup with a non-nullable long id, so Id reads 0 when
    /// the JSON omits it.
    /// </summary>
    public class User_Group_Assembly : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
    }

}
