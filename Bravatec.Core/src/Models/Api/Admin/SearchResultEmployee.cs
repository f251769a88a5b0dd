/*
 * Represents one employee row in a search result: name, position, the site's multi id and name,
 * division, external reference, active and virtual flags, and company name. Json.NET maps each
 * property through its JsonProperty key. Each setter then calls OnPropertyChanged, which is
 * inherited through Base. No setter checks or changes the incoming value.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SearchResultEmployee : Base
    {
        /// <summary>
        /// Set these fields only through their properties, because writing a field directly skips
        /// the OnPropertyChanged call.
        /// </summary>
        private int _multiid;
        private string _firstname;
        private string _surname;
        private string _position;
        private int _siteMultiId;
        private string _siteName;
        private string _division;
        private string _externalReference;
        private bool _active;
        private bool _virtual;
        private string _companyName;

        /// <summary>
        /// MultiId and SiteMultiId are both ints read from different keys, so a missing key leaves
        /// 0 in either.
        /// </summary>
        [JsonProperty("multiId")]
        public int MultiId { get => _multiid; set
            {
                _multiid = value;
                OnPropertyChanged("MultiId");
            }
        }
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

        [JsonProperty("position")]
        public string Position { get => _position; 
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }


        [JsonProperty("siteMultiId")]
        public int SiteMultiId { get => _siteMultiId; 
            set
            {
                _siteMultiId = value;
                OnPropertyChanged("SiteMultiId");
            }
        }

        /// <summary>
        /// The JSON key is site, not siteName. Renaming the property leaves the wire format
        /// unchanged, but editing the attribute text changes it.
        /// </summary>
        [JsonProperty("site")]
        public string SiteName { get => _siteName; 
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        [JsonProperty("division")]
        public string Division { get => _division; 
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

        [JsonProperty("externalReference")]
        public string ExternalReference { get => _externalReference; 
            set
            {
                _externalReference = value;
                OnPropertyChanged("ExternalReference");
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

        /// <summary>
        /// Active and Virtual are independent flags, and nothing here ties one to the other.
        /// </summary>
        [JsonProperty("virtual")]
        public bool Virtual { get => _virtual; 
            set
            {
                _virtual = value;
                OnPropertyChanged("Virtual");
            }
        }

        [JsonProperty("companyName")]
        public string CompanyName { get => _companyName;

            set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
    }
}
