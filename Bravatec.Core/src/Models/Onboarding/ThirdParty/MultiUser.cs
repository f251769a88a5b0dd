/*
 * Carries one user record exchanged with a third-party integration, mapped to and from JSON by
 * Newtonsoft.Json through the key in each JsonProperty attribute. The first group of properties
 * mirrors the user's own data. The second group (exception details, event type, employment id,
 * third-party id, create id, virtual user) holds values used while the integration processes the
 * record. Every setter stores the value and then calls the inherited OnPropertyChanged with nameof
 * the property, so renaming a property keeps its notifications matched. No attribute sets
 * NullValueHandling, so null values are written out as explicit JSON nulls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Onboarding.ThirdParty
{
    public class MultiUser : NotifyChangedProperty
    {
        #region MultiUser Fields

        /// <summary>
        /// MultiId and MultiUserId are non-nullable long. A record whose JSON lacks either key ends
        /// up with 0, and a JSON null for either fails deserialization.
        /// </summary>
        private long _multiId;
        private string _title;
        private string _firstname;
        private string _surname;
        private string _email;
        private string _mobile;
        private DateTime? _dateOfBirth;
        private string _username;
        private string _password;
        /// <summary>
        /// Active is a nullable int rather than a bool, so callers compare numbers and must allow
        /// for null when the key is missing.
        /// </summary>
        private int? _active;
        private DateTime? _startDate;
        private DateTime? _leaveDate;
        /// <summary>
        /// Siteid, PositionId and DivisionId are int? here, while Position.PositionId and
        /// Division.DivisionId are long?, so comparing values across these models widens the int
        /// values.
        /// </summary>
        private int? _siteid;
        private int? _positionid;
        private string _segment;
        private int? _divisionid;
        private string _externalReference;
        private string _passwordHash;
        private string _salt;
        private long _multiUserId;
        private string _gender;
        private string _personalEmail;
        private string _niNumber;
        private int? _createId;
        private int? _virtualUser;

        #endregion MultiUser Fields

        #region Internal Processing

        /// <summary>
        /// Null until a caller assigns a list. Appending to the list afterwards raises no change
        /// notification, because the setter is not called.
        /// </summary>
        private List<string> _exceptionDetails;
        private string _eventType;
        private int? _employmentUniqueId;
        /// <summary>
        /// A non-nullable enum, so a record deserialized without thirdPartyId holds the enum's zero
        /// value.
        /// </summary>
        private Enums.Sql.Integration.ThirdParty _thirdPartyId;

        #endregion Internal Processing

        #region MultiUser Properties

        [JsonProperty("multiId")]
        public long MultiId { get { return _multiId; } set { _multiId = value; OnPropertyChanged(nameof(MultiId)); } }

        [JsonProperty("title")]
        public string Title { get { return _title; } set { _title = value; OnPropertyChanged(nameof(Title)); } }

        [JsonProperty("firstname")]
        public string Firstname { get { return _firstname; } set { _firstname = value; OnPropertyChanged(nameof(Firstname)); } }

        [JsonProperty("surname")]
        public string Surname { get { return _surname; } set { _surname = value; OnPropertyChanged(nameof(Surname)); } }

        [JsonProperty("email")]
        public string Email { get { return _email; } set { _email = value; OnPropertyChanged(nameof(Email)); } }

        [JsonProperty("mobile")]
        public string Mobile { get { return _mobile; } set { _mobile = value; OnPropertyChanged(nameof(Mobile)); } }

        /// <summary>
        /// The key is spelled dateofBirth, which differs in case from the property name.
        /// Serialization writes it exactly in that form.
        /// </summary>
        [JsonProperty("dateofBirth")]
        public DateTime? DateOfBirth { get { return _dateOfBirth; } set { _dateOfBirth = value; OnPropertyChanged(nameof(DateOfBirth)); } }

        [JsonProperty("username")]
        public string Username { get { return _username; } set { _username = value; OnPropertyChanged(nameof(Username)); } }

        [JsonProperty("password")]
        public string Password { get { return _password; } set { _password = value; OnPropertyChanged(nameof(Password)); } }

        [JsonProperty("active")]
        public int? Active { get { return _active; } set { _active = value; OnPropertyChanged(nameof(Active)); } }

        [JsonProperty("startDate")]
        public DateTime? StartDate { get { return _startDate; } set { _startDate = value; OnPropertyChanged(nameof(StartDate)); } }

        [JsonProperty("leaveDate")]
        public DateTime? LeaveDate { get { return _leaveDate; } set { _leaveDate = value; OnPropertyChanged(nameof(LeaveDate)); } }

        [JsonProperty("siteid")]
        public int? Siteid { get { return _siteid; } set { _siteid = value; OnPropertyChanged(nameof(Siteid)); } }

        [JsonProperty("positionid")]
        public int? PositionId { get { return _positionid; } set { _positionid = value; OnPropertyChanged(nameof(PositionId)); } }

        [JsonProperty("segment")]
        public string Segment { get { return _segment; } set { _segment = value; OnPropertyChanged(nameof(Segment)); } }

        [JsonProperty("divisionid")]
        public int? DivisionId { get { return _divisionid; } set { _divisionid = value; OnPropertyChanged(nameof(DivisionId)); } }

        [JsonProperty("externalreference")]
        public string ExternalReference { get { return _externalReference; } set { _externalReference = value; OnPropertyChanged(nameof(ExternalReference)); } }

        /// <summary>
        /// Password, PasswordHash and Salt are ordinary string properties serialized under their
        /// keys like any other field. Any JSON written from this object includes whatever they
        /// hold.
        /// </summary>
        [JsonProperty("passwordHash")]
        public string PasswordHash { get { return _passwordHash; } set { _passwordHash = value; OnPropertyChanged(nameof(PasswordHash)); } }

        [JsonProperty("salt")]
        public string Salt { get { return _salt; } set { _salt = value; OnPropertyChanged(nameof(Salt)); } }

        [JsonProperty("multiUserId")]
        public long MultiUserId { get { return _multiUserId; } set { _multiUserId = value; OnPropertyChanged(nameof(MultiUserId)); } }

        [JsonProperty("gender")]
        public string Gender { get { return _gender; } set { _gender = value; OnPropertyChanged(nameof(Gender)); } }

        [JsonProperty("personalEmail")]
        public string PersonalEmail { get { return _personalEmail; } set { _personalEmail = value; OnPropertyChanged(nameof(PersonalEmail)); } }

        [JsonProperty("niNumber")]
        public string NINumber { get { return _niNumber; } set { _niNumber = value; OnPropertyChanged(nameof(NINumber)); } }

        #endregion MultiUser Properties

        #region Internal Itegration Process Properties

        [JsonProperty("createId")]
        public int? CreateId { get { return _createId; } set { _createId = value; OnPropertyChanged(nameof(CreateId)); } }

        [JsonProperty("virtualUser")]
        public int? VirtualUser { get { return _virtualUser; } set { _virtualUser = value; OnPropertyChanged(nameof(VirtualUser)); } }

        [JsonProperty("exceptionDetails")]
        public List<string> ExceptionDetails { get { return _exceptionDetails; } set { _exceptionDetails = value; OnPropertyChanged(nameof(ExceptionDetails)); } }

        [JsonProperty("eventType")]
        public string EventType { get { return _eventType; } set { _eventType = value; OnPropertyChanged(nameof(EventType)); } }

        /// <summary>
        /// Nullable, so a record lacking an employment identifier deserializes with null rather
        /// than 0.
        /// </summary>
        [JsonProperty("employmentUniqueId")]
        public int? EmploymentUniqueId { get { return _employmentUniqueId; } set { _employmentUniqueId = value; OnPropertyChanged(nameof(EmploymentUniqueId)); } }

        [JsonProperty("thirdPartyId")]
        public Enums.Sql.Integration.ThirdParty ThirdPartyId { get { return _thirdPartyId; } set { _thirdPartyId = value; OnPropertyChanged(nameof(ThirdPartyId)); } }

        #endregion Internal Itegration Process Properties
    }
}
