/*
 * A ref and value pair with an optional Id. Any null field is left out of the JSON. Each setter
 * raises a change notice with its property name after storing the value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin.Courses
{
    public class Property : NotifyChangedProperty
    {
        private long? _id;
        private string _ref;
        private string _value;

        /// <summary>
        /// A Property without an Id serializes with no "id" key.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("ref", NullValueHandling = NullValueHandling.Ignore)]
        public string Ref
        {
            get { return _ref; }
            set
            {
                _ref = value;
                OnPropertyChanged("Ref");
            }
        }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
