using Bravatec.Core.Enums.Sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Allocation
    /// </summary>
    public class Allocation : NotifyChangedProperty
    {
        /// <summary>
        /// A null Id is left out of the JSON.
        /// </summary>
        private long? _id; // Backing Field

        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// StringEnumConverter writes the enum member name rather than its number. Because of
        /// DefaultValueHandling.Ignore, the member with value 0 is omitted entirely.
        /// </summary>
        private TableType _type; // Backing Field

        /// <summary>
        /// Type
        /// </summary>
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public TableType Type
        {
            get { return _type; }
            set
            {
                _type = value; // Stores the new value in Backing Field
                OnPropertyChanged("Type");
            }
        }

      
    }
}
