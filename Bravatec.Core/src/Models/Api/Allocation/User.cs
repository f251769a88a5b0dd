/*
 * An allocatable user implementing IItem. It holds an id, a type id, the first name and surname,
 * the site as a Company, a Position, an active flag and the user groups. Each setter stores the
 * value and then raises a change notification. Company and Position are written with the full
 * Core.Models.Api.User path, because a bare User inside this namespace would resolve to this
 * class.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class User : NotifyChangedProperty, IItem
    {
        private long? _id;
        private int _typeId;
        private string _firstname;
        private string _surname;
        /// <summary>
        /// The site is held as a Company object from the user models, not as the Site class in this
        /// namespace.
        /// </summary>
        private Core.Models.Api.User.Company _site;
        private Core.Models.Api.User.Position _position;
        private bool? _active;
        private List<UserGroup> _userGroups;

        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// TypeId is a non-nullable int, so Ignore only matters on read: a JSON null is skipped,
        /// leaving 0.
        /// </summary>
        [JsonProperty("typeid", NullValueHandling = NullValueHandling.Ignore)]
        public int TypeId
        {
            get => _typeId;
            set
            {
                _typeId = value;
                OnPropertyChanged(nameof(TypeId));
            }
        }

        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged(nameof(Firstname));
            }
        }

        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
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
        /// DefaultValueHandling.Include writes these members even when they are null or default.
        /// For example, a user without a site still sends "site": null.
        /// </summary>
        [JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Include)]
        public Core.Models.Api.User.Company Site
        {
            get => _site;
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        [JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Include)]
        public Core.Models.Api.User.Position Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Include)]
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
        /// The groups are written and read under the JSON key properties, not under a key named
        /// after user groups.
        /// </summary>
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Include)]
        public List<UserGroup> UserGroups
        {
            get => _userGroups;
            set
            {
                _userGroups = value;
                OnPropertyChanged(nameof(UserGroups));
            }
        }
    }
}
