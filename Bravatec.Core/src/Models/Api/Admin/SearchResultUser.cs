/*
 * Holds one user row from a search result, with an id, a creation id, a username, a display name
 * and an active flag. Each setter stores its value and calls OnPropertyChanged with a name string.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SearchResultUser : NotifyChangedProperty
    {
        /// <summary>
        /// Id and Create_Id are longs, unlike the int ids in several sibling models.
        /// </summary>
        private long _id;
        private long _createId;
        private string _username;
        private string _displayname;
        private bool _active;

        [JsonProperty("id")]
        public long Id { get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// The key create_id is in snake case while displayName below is camelCase, so the
        /// attribute text, not the property name, is what goes on the wire.
        /// </summary>
        [JsonProperty("create_id")]
        public long Create_Id { get => _createId; 
            set
            {
                _createId = value;
                OnPropertyChanged("Create_Id");
            }
        }

        [JsonProperty("username")]
        public string Username { get => _username; 
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        [JsonProperty("displayName")]
        public string DisplayName { get => _displayname;
            set
            {
                _displayname = value;
                OnPropertyChanged("DisplayName");
            }
        }

        [JsonProperty("active")]
        public bool Active { get => _active; 
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
