/*
 * Describes one entry in an assignment's chain: an id, a name and a numeric level read from and
 * written to JSON. Each setter stores its value and then calls the inherited OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class Chain : NotifyChangedProperty
    {
        private long? _id;
        private string _name;
        private int _level;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Level is a plain int, so a missing or null "level" leaves it at 0, and it is always
        /// written.
        /// </summary>
        [JsonProperty("level", NullValueHandling = NullValueHandling.Ignore)]
        public int Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged(nameof(Level));
            }
        }
    }
}
