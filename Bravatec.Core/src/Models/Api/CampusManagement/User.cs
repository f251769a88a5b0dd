/*
 * Campus user record: identity and contact strings, optional dates, Lookup references for
 * position, division, site and company, a status string, an active flag and a list of courses.
 * Each setter stores the value and calls OnPropertyChanged with the property name. Under default
 * serializer settings, the keys without NullValueHandling (id, userid, firstname, surname,
 * username and displayname) are written as JSON null when unset, while every other key is omitted
 * when null.
 */
using Bravatec.Core.Interfaces.Api.CampusManagement;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    /// <summary>
    /// Implements the CampusManagement IItem, so a User can sit in List.Items alongside Lookup and
    /// Course entries.
    /// </summary>
    public class User : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _Id;
        private string _firstname;
        private string _surname;
        private string _emailAddress;
        /// <summary>
        /// The dates are nullable and omitted when null; under default Newtonsoft settings a set
        /// date is written in ISO 8601 form.
        /// </summary>
        private DateTime? _dateOfBirth;
        private DateTime? _startDate;
        private DateTime? _leaveDate;
        /// <summary>
        /// Position, division, site and company are Lookup objects rather than bare ids, so each
        /// carries its own nullable id and name; a null reference drops the whole key.
        /// </summary>
        private Lookup _position;
        private Lookup _division;
        private Lookup _site;
        private string _externalReference;
        private string _status;
        /// <summary>
        /// Active is nullable: null leaves the key out, while false is written, so an absent value
        /// and false stay distinct in the JSON.
        /// </summary>
        private bool? _active;
        private Lookup _company;
        /// <summary>
        /// Courses is typed on the CampusManagement IItem interface, which Course satisfies through
        /// Lookup. Reading it from JSON needs a converter or type-name handling to pick the
        /// concrete class.
        /// </summary>
        private List<IItem> _courses;
        /// <summary>
        /// UserId maps to the separate key "userid", apart from Id on "id"; the two are set
        /// independently and nothing here keeps them equal.
        /// </summary>
        private long? _userId;
        private string _telephone;
        private string _mobile;
        private string _username;
        private string _displayname;
        #endregion
        #region Public Properties
        [JsonProperty("courses", NullValueHandling = NullValueHandling.Ignore)]
        public List<IItem> Courses { get => _courses; set { _courses = value; OnPropertyChanged(nameof(Courses)); } }
        [JsonProperty("id")]
        public long? Id { get => _Id; set { _Id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("userid")]
        public long? UserId { get => _userId; set { _userId = value; OnPropertyChanged(nameof(UserId)); } }
        [JsonProperty("firstname")]
        public string Firstname { get => _firstname; set { _firstname = value; OnPropertyChanged(nameof(Firstname)); } }
        [JsonProperty("surname")]
        public string Surname { get => _surname; set { _surname = value; OnPropertyChanged(nameof(Surname)); } }
        [JsonProperty("emailaddress", NullValueHandling = NullValueHandling.Ignore)]
        public string EmailAddress { get => _emailAddress; set { _emailAddress = value; OnPropertyChanged(nameof(EmailAddress)); } }
        [JsonProperty("dateofbirth", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? DateOfBirth { get => _dateOfBirth; set { _dateOfBirth = value; OnPropertyChanged(nameof(DateOfBirth)); } }
        [JsonProperty("startdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartDate { get => _startDate; set { _startDate = value; OnPropertyChanged(nameof(StartDate)); } }
        [JsonProperty("leavedate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LeaveDate { get => _leaveDate; set { _leaveDate = value; OnPropertyChanged(nameof(LeaveDate)); } }
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public Lookup Position { get => _position; set { _position = value; OnPropertyChanged(nameof(Position)); } }
        [JsonProperty("division", NullValueHandling = NullValueHandling.Ignore)]
        public Lookup Division { get => _division; set { _division = value; OnPropertyChanged(nameof(Division)); } }
        [JsonProperty("site", NullValueHandling = NullValueHandling.Ignore)]
        public Lookup Site { get => _site; set { _site = value; OnPropertyChanged(nameof(Site)); } }
        [JsonProperty("externalreference", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference { get => _externalReference; set { _externalReference = value; OnPropertyChanged(nameof(ExternalReference)); } }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get => _status; set { _status = value; OnPropertyChanged(nameof(Status)); } }
        [JsonProperty("company", NullValueHandling = NullValueHandling.Ignore)]
        public Lookup Company { get => _company; set { _company = value; OnPropertyChanged(nameof(Company)); } }
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active { get => _active; set { _active = value; OnPropertyChanged(nameof(Active)); } }
        [JsonProperty("telephone", NullValueHandling = NullValueHandling.Ignore)]
        public string Telephone { get => _telephone; set { _telephone = value; OnPropertyChanged(nameof(Telephone)); } }
        [JsonProperty("mobile", NullValueHandling = NullValueHandling.Ignore)]
        public string Mobile { get => _mobile; set { _mobile = value; OnPropertyChanged(nameof(Mobile)); } }
        [JsonProperty("username")]
        public string Username { get => _username; set { _username = value; OnPropertyChanged(nameof(Username)); } }
        [JsonProperty("displayname")]
        public string Displayname { get => _displayname; set { _displayname = value; OnPropertyChanged(nameof(Displayname)); } }
        #endregion
    }
}
