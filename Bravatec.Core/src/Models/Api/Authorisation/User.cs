using Bravatec.Core.Models.Api;
using Bravatec.Core.Models.Api.User;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Authorisation
{
    /// <summary>
    /// A class representation of a user
    /// </summary>
    public class User : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// The Id is always written, even when null, because this property has no null-handling
        /// override.
        /// </summary>
        private long? _id;
        /// <summary>
        /// A unique integer representation of the user
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                // Each notification passes the property name as a string. Renaming the property
                // without updating this string makes listeners see the wrong name.
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// When TypeId is null the key is left out of the JSON. On reading, a missing key leaves it
        /// null.
        /// </summary>
        private int? _typeId;
        /// <summary>
        /// A unique integer representation of the users type
        /// </summary>
        [JsonProperty("typeid", NullValueHandling = NullValueHandling.Ignore)]
        public int? TypeId
        {
            get { return _typeId; }
            set 
            {
                _typeId = value;
                OnPropertyChanged("TypeId");
            }
        }

        private string _firstname;
        /// <summary>
        /// The first name of the user
        /// </summary>
        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname
        {
            get { return _firstname; }
            set 
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        private string _surname;
        /// <summary>
        /// The surname of the user
        /// </summary>
        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
        public string Surname
        {
            get { return _surname; }
            set 
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        /// <summary>
        /// DefaultValueHandling.Ignore leaves out a null Site, so a missing "site" key and a null
        /// one read back the same.
        /// </summary>
        private Company _site;
        /// <summary>
        /// The site the user belongs to
        /// </summary>
        [JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Company Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        private Position _position;
        /// <summary>
        /// The position of the user
        /// </summary>
        [JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Position Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>
        /// Because Active is nullable, only null counts as the default and is left out. Both false
        /// and true are written.
        /// </summary>
        private bool? _active;
        /// <summary>
        /// The active status of the user
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// DefaultValueHandling.Ignore on an int leaves out zero. For example, 0 outstanding
        /// authorisations sends no key, and a missing key reads back as 0.
        /// </summary>
        private int _outstandingAuthorisations;
        /// <summary>
        /// The number of outstanding 'authorisations'
        /// </summary>
        [JsonProperty("outstandingauthorisations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int OutstandingAuthorisations
        {
            get { return _outstandingAuthorisations; }
            set
            {
                _outstandingAuthorisations = value;
                OnPropertyChanged(nameof(OutstandingAuthorisations));
            }
        }

        /// <summary>
        /// Zero is left out here in the same way, so a missing "noemployeeactions" key cannot be
        /// told apart from a count of 0.
        /// </summary>
        private int _noEmployeeActions;
        /// <summary>
        /// The number of outstanding employee actions
        /// </summary>
        [JsonProperty("noemployeeactions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int NoEmployeeActions
        {
            get { return _noEmployeeActions; }
            set
            {
                _noEmployeeActions = value;
                OnPropertyChanged(nameof(NoEmployeeActions));
            }
        }
    }
}
