/*
 * Holds a role with its id, multi id, description, colour code and a flag for console exclusion,
 * mapped to camelCase JSON keys. Each setter stores the value and calls OnPropertyChanged with the
 * property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Role : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Id and MultiId are separate ints, each read from its own JSON key (id and multiId), and
        /// neither is derived from the other.
        /// </summary>
        private int _multiId;
        private string _description;
        private string _colourCode;
        private bool _excludeFromConsole;

        [JsonProperty("id")]
        public int Id { get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("multiId")]
        public int MultiId { get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }


        [JsonProperty("description")]
        public string Description { get => _description; 
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// ColourCode is kept as the raw string from the JSON, and no format is checked here.
        /// </summary>
        [JsonProperty("colourCode")]
        public string ColourCode { get => _colourCode; 
            set
            {
                _colourCode = value;
                OnPropertyChanged("ColourCode");
            }
        }

        [JsonProperty("excludeFromConsole")]
        public bool ExcludeFromConsole { get => _excludeFromConsole; 
            set
            {
                _excludeFromConsole = value;
                OnPropertyChanged("ExcludeFromConsole");
            }
        }
    }
}
