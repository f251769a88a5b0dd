using Bravatec.Core.Interfaces.Api.Journey;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Dependancy Value
    /// </summary>
    public class DependancyValue : Dependancy, IDependancyObject
    {
        /// <summary>
        /// Value is a string, so it is dropped from the JSON only when null. An empty string is
        /// still written.
        /// </summary>
        private string _value; // Backing Field

        /// <summary>
        /// Value
        /// </summary>
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value; // Stores the new value in Backing Field
                OnPropertyChanged("Value");
            }
        }
    }
}
