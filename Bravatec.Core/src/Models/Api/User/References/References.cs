/*
 * Two reference kinds, Internal and Workspace, each implementing IReference with a single string
 * Value under the JSON key value.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User.References
{
    public class Internal : NotifyChangedProperty, IReference
    {
        private string _value;
        /// <summary>
        /// DefaultValueHandling.Ignore omits value when it is null, so a reference whose Value is
        /// not set serializes as an empty object.
        /// </summary>
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }
    }
    public class Workspace : NotifyChangedProperty, IReference
    {
        private string _value;
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }
    }
}
