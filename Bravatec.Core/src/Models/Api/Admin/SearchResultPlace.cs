/*
 * Represents one row of a place search as twenty-three properties that Newtonsoft.Json fills from
 * the keys in their JsonProperty attributes, most of them camelCase. Each setter stores the value
 * in its private field and then calls OnPropertyChanged with the property's name as a literal
 * string. The address is held as flat strings on the row rather than as an Address object. Two
 * numbered area-manager slots and a parent link sit alongside it. No property reads another, so
 * keeping paired values consistent rests with whatever fills the row.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// One row of a place search. Nullable ids distinguish "none" (null) from a real key.
    /// </summary>
    public class SearchResultPlace : Base
    {
        /// <summary>
        /// Most fields are named after their properties, but _externalRef and the _areaMan fields
        /// are shortened. The JsonProperty attributes, not these names, decide the JSON keys.
        /// </summary>
        private int _multiId;
        private string _name;
        private string _address1;
        private string _address2;
        private string _address3;
        private string _town;
        private string _county;
        private string _postCode;
        private string _telephone;
        private string _fax;
        private string _email;
        private string _domain;
        private string _externalRef;
        private string _region;
        /// <summary>
        /// Size is a string, so a numeric value from the service is kept as text and is not parsed.
        /// </summary>
        private string _size;
        private string _areaMan1Name;
        private string _areaMan2Name;
        /// <summary>
        /// The two area-manager slots pair by number: AreaManagerName with AreaManagerId, and
        /// AreaManagerName2 with AreaManagerId2.
        /// </summary>
        private int? _areaMan1Id;
        private int? _areaMan2Id;
        private bool _active;
        /// <summary>
        /// This field is nullable, so a missing or null key leaves it null, whereas the int MultiId
        /// falls back to 0.
        /// </summary>
        private int? _parent_multiid;
        private string _parent_companyname;
        private int _favourite;

        /// <summary>
        /// As a plain int, MultiId gets 0 when a row has no "multiId" key, and that 0 cannot be
        /// told apart from a real key of 0.
        /// </summary>
        [JsonProperty("multiId")]
        public int MultiId { get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("name")]
        public string Name { get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [JsonProperty("address1")]
        public string Address1 { get => _address1;
            set
            {
                _address1 = value;
                OnPropertyChanged("Address1");
            }
        }

        [JsonProperty("address2")]
        public string Address2 { get => _address2; 
            set
            {
                _address2 = value;
                OnPropertyChanged("Address2");
            }
        }

        [JsonProperty("address3")]
        public string Address3 { get => _address3;
            set
            {
                _address3 = value;
                OnPropertyChanged("Address3");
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

        [JsonProperty("postCode")]
        public string PostCode { get => _postCode;
            set
            {
                _postCode = value;
                OnPropertyChanged("PostCode");
            }
        }

        /// <summary>
        /// Telephone, Fax, Email and Domain are stored as given, and none of them is checked for
        /// format.
        /// </summary>
        [JsonProperty("telephone")]
        public string Telephone { get => _telephone;
            set
            {
                _telephone = value;
                OnPropertyChanged("Telephone");
            }
        }

        [JsonProperty("fax")]
        public string Fax { get => _fax; 
            set
            {
                _fax = value;
                OnPropertyChanged("Fax");
            }
        }

        [JsonProperty("email")]
        public string Email { get => _email; 
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        [JsonProperty("domain")]
        public string Domain { get => _domain;
            set
            {
                _domain = value;
                OnPropertyChanged("Domain");
            }
        }

        /// <summary>
        /// The key is "externalReference", spelled out in full, even though the backing field is
        /// _externalRef.
        /// </summary>
        [JsonProperty("externalReference")]
        public string ExternalReference { get => _externalRef;
            set
            {
                _externalRef = value;
                OnPropertyChanged("ExternalReference");
            }
        }

        [JsonProperty("region")]
        public string Region { get => _region; 
            set
            {
                _region = value;
                OnPropertyChanged("Region");
            }
        }

        [JsonProperty("size")]
        public string Size { get => _size; 
            set
            {
                _size = value;
                OnPropertyChanged("Size");
            }
        }

        /// <summary>
        /// Maps JSON "areaManagerName" to the first slot, backed by _areaMan1Name.
        /// </summary>
        [JsonProperty("areaManagerName")]
        public string AreaManagerName { get => _areaMan1Name; 
            set
            {
                _areaMan1Name = value;
                OnPropertyChanged("AreaManagerName");
            }
        }

        /// <summary>
        /// Nothing ties this name to AreaManagerId2, so the name can be set while the id is null,
        /// and the reverse.
        /// </summary>
        [JsonProperty("areaManagerName2")]
        public string AreaManagerName2 { get => _areaMan2Name; 
            set
            {
                _areaMan2Name = value;
                OnPropertyChanged("AreaManagerName2");
            }
        }

        /// <summary>
        /// Null when no first area manager is assigned. A JSON null is accepted because the type is
        /// int?.
        /// </summary>
        [JsonProperty("areaManagerId")]
        public int? AreaManagerId { get => _areaMan1Id; 
            set
            {
                _areaMan1Id = value;
                OnPropertyChanged("AreaManagerId");
            }
        }

        /// <summary>
        /// Follows the same rules as AreaManagerId: it is null when the JSON gives null or omits
        /// the key.
        /// </summary>
        [JsonProperty("areaManagerId2")]
        public int? AreaManagerId2 { get => _areaMan2Id;
            set
            {
                _areaMan2Id = value;
                OnPropertyChanged("AreaManagerId2");
            }
        }

        /// <summary>
        /// A missing "active" key leaves false.
        /// </summary>
        [JsonProperty("active")]
        public bool Active { get => _active; 
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// The JSON uses snake_case "parent_multiid" here, unlike the camelCase keys elsewhere, so
        /// the attribute string must match exactly.
        /// </summary>
        [JsonProperty("parent_multiid")]
        public int? ParentMultiId { get => _parent_multiid;
            // Setting ParentMultiId neither clears nor fills ParentCompanyName, so each must be
            // set on its own.
            set
            {
                _parent_multiid = value;
                OnPropertyChanged("ParentMultiId");
            }
        }

        /// <summary>
        /// Paired with ParentMultiId and null when there is no parent.
        /// </summary>
        [JsonProperty("parent_companyname")]
        public string ParentCompanyName { get => _parent_companyname;
            set
            {
                _parent_companyname = value;
                OnPropertyChanged("ParentCompanyName");
            }
        }
        /// <summary>
        /// Carried as an int rather than a bool, so any integer the service sends is kept as is.
        /// </summary>
        [JsonProperty("favourite")]
        public int Favourite { get => _favourite;
            set
            {
                _favourite = value;
                OnPropertyChanged("Favourite");
            }
        }
    }
}
