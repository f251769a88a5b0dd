/*
 * Pairs a cost kind with a decimal amount for an event.
 */
using Bravatec.Core.Enums.Api.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bravatec.Core.Models.Api.Event
{
    public class Cost : NotifyChangedProperty
    {
        /// <summary>
        /// Fully qualified because inside this class the bare name Cost means the class itself, not
        /// the enum.
        /// </summary>
        private Enums.Api.Event.Cost _type;
        private decimal _value;

        /// <summary>
        /// The kind is written as a string under the key name, not type, and Ignore leaves out a
        /// Value of 0.
        /// </summary>
        [JsonConverter( typeof( StringEnumConverter ) )]
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Enums.Api.Event.Cost Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged( nameof( Type ) ); }
        }
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged( nameof( Value ) ); }
        }
    }
}
