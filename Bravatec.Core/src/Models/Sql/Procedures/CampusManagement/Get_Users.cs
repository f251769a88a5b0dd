/*
 * Models a user for the CampusManagement area, implements IItem, and exchanges data as JSON
 * through Newtonsoft. Each setter writes its backing field and then calls OnPropertyChanged with
 * nameof the property, so anything that call triggers can read the new value back. The
 * identifiers, dates and active flag are nullable. A user record can therefore carry any subset of
 * them, and missing ones stay null rather than becoming 0, false or DateTime.MinValue.
 */
using Bravatec.Core.Interfaces.Api.CampusManagement;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.CampusManagement
{
    public class Get_Users : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Id and UserId are separate nullable longs, and either can be null independently of the
        /// other.
        /// </summary>
        private long? _Id;
        [JsonProperty("id")]
        public long? Id
        {
            get => _Id;
            set
            {
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private long? _userId;
        [JsonProperty("userid")]
        public long? UserId
        {
            get => _userId;
            set
            {
                _userId = value;
                OnPropertyChanged(nameof(UserId));
            }
        }


        /// <summary>
        /// Firstname and Surname are stored exactly as given; the setters do no trimming and no
        /// null check.
        /// </summary>
        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged(nameof(Firstname));
            }
        }

        private string _surname;
        [JsonProperty("surname")]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged(nameof(Surname));
            }
        }

        /// <summary>
        /// ExternalReference is the only property here that ignores nulls. A null reference is left
        /// out of serialized JSON, whereas a null Email or Telephone is written as null.
        /// </summary>
        private string _externalReference;
        [JsonProperty("externalreference", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference
        {
            get => _externalReference;
            set
            {
                _externalReference = value;
                OnPropertyChanged(nameof(ExternalReference));
            }
        }

        private string _email;
        [JsonProperty("email")]
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// StartDate, LeaveDate and DateOfBirth are DateTime?, so a user with no leave date simply
        /// reads null.
        /// </summary>
        private DateTime? _startDate;
        [JsonProperty("startdate")]
        public DateTime? StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        private DateTime? _leaveDate;
        [JsonProperty("leavedate")]
        public DateTime? LeaveDate
        {
            get => _leaveDate;
            set
            {
                _leaveDate = value;
                OnPropertyChanged(nameof(LeaveDate));
            }
        }

        private DateTime? _dateofBirth;
        [JsonProperty("dateofbirth")]
        public DateTime? DateOfBirth
        {
            get => _dateofBirth;
            set
            {
                _dateofBirth = value;
                OnPropertyChanged(nameof(DateOfBirth));
            }
        }

        /// <summary>
        /// Position, division and site each come as a nullable id plus a separate name string.
        /// Nothing here keeps the id and the name in step, so setting one does not change the
        /// other.
        /// </summary>
        private long? _positionId;
        /// <summary>
        /// These three id keys are camelCase (positionId, divisionId, siteId) while the other keys
        /// are lowercase, so serialized output mixes both styles.
        /// </summary>
        [JsonProperty("positionId")]
        public long? PositionId
        {
            get => _positionId;
            set
            {
                _positionId = value;
                OnPropertyChanged(nameof(PositionId));
            }
        }

        private string _position;
        [JsonProperty("position")]
        public string Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        private long? _divisionId;
        [JsonProperty("divisionId")]
        public long? DivisionId
        {
            get => _divisionId;
            set
            {
                _divisionId = value;
                OnPropertyChanged(nameof(DivisionId));
            }
        }

        private string _division;
        [JsonProperty("division")]
        public string Division
        {
            get => _division;
            set
            {
                _division = value;
                OnPropertyChanged(nameof(Division));
            }
        }

        private long? _siteId;
        [JsonProperty("siteId")]
        public long? SiteId
        {
            get => _siteId;
            set
            {
                _siteId = value;
                OnPropertyChanged(nameof(SiteId));
            }
        }

        private string _site;
        [JsonProperty("site")]
        public string Site
        {
            get => _site;
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        /// <summary>
        /// Status is a free string held beside the nullable bool Active, and the code links neither
        /// to the other.
        /// </summary>
        private string _status;
        [JsonProperty("status")]
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Active is bool?, giving three states: true, false, or null when no value was set.
        /// </summary>
        private bool? _active;
        [JsonProperty("active")]
        public bool? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Telephone and Mobile are plain strings, and these setters apply no format checks.
        /// </summary>
        private string _telephone;

        [JsonProperty("telephone")]
        public string Telephone
        {
            get => _telephone;
            set
            {
                _telephone = value;
                OnPropertyChanged(nameof(Telephone));
            }
        }

        private string _mobile;

        [JsonProperty("mobile")]
        public string Mobile
        {
            get => _mobile;
            set
            {
                _mobile = value;
                OnPropertyChanged(nameof(Mobile));
            }
        }

        /// <summary>
        /// Username and Displayname are independent strings. Displayname is not built from
        /// Firstname and Surname here.
        /// </summary>
        private string _username;

        [JsonProperty("username")]
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        private string _displayname;

        [JsonProperty("displayname")]
        public string Displayname
        {
            get => _displayname;
            set
            {
                _displayname = value;
                OnPropertyChanged(nameof(Displayname));
            }
        }
    }
}
