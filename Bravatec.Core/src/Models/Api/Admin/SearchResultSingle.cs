/*
 * Represents one row of a search over individuals as eight properties mapped by Newtonsoft.Json.
 * Each setter stores the value in its field and then calls OnPropertyChanged with the property's
 * name. The row carries one address line, address1, where both the place row and the Address class
 * have three.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// One row of a search over individuals. No id property is declared in this class.
    /// </summary>
    public class SearchResultSingle : Base
    {
        private string _title;
        private string _firstname;
        private string _surname;
        private string _address1;
        private string _town;
        private string _county;
        private string _postCode;
        private bool _active;

        /// <summary>
        /// All address and name fields are strings and stay null when the JSON omits them.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get => _title; 
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The key is "firstname" in all lower case, while the property capitalises only its first
        /// letter.
        /// </summary>
        [JsonProperty("firstname")]
        public string Firstname { get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        [JsonProperty("surname")]
        public string Surname { get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        /// <summary>
        /// Only the first address line is carried, so there is no address2 or address3 here.
        /// </summary>
        [JsonProperty("address1")]
        public string Address1 { get => _address1;
            set
            {
                _address1 = value;
                OnPropertyChanged("Address1");
            }
        }

        [JsonProperty("town")]
        public string Town { get => _town; 
            set
            {
                _town = value;
                OnPropertyChanged("Town");
            }
        }

        [JsonProperty("county")]
        public string County { get => _county; 
            set
            {
                _county = value;
                OnPropertyChanged("County");
            }
        }

        /// <summary>
        /// Uses the same "postCode" key as the other search rows.
        /// </summary>
        [JsonProperty("postCode")]
        public string PostCode { get => _postCode;
            set
            {
                _postCode = value;
                OnPropertyChanged("PostCode");
            }
        }

        /// <summary>
        /// A missing "active" key leaves false, the bool default.
        /// </summary>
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
