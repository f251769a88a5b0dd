/*
 * Pairs an enum property name with a value of any JSON shape, for the Properties lists of courses,
 * types, users and venues.
 */
using Bravatec.Core.Enums.Api.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bravatec.Core.Models.Api.Event
{
    public class Property : NotifyChangedProperty
    {
        private Enums.Api.Event.Property _name;
        private object _value;

        [JsonConverter( typeof( StringEnumConverter ) )]
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Enums.Api.Event.Property Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged( nameof( Name ) ); }
        }
        /// <summary>
        /// Because Value is typed as object, Newtonsoft reads it back as a primitive such as long,
        /// double, string or bool, or as a JObject or JArray for nested JSON.
        /// </summary>
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public object Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged( nameof( Value ) ); }
        }
    }
}
