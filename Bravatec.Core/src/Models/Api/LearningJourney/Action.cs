using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Journey Action
    /// </summary>
    public class Action : Base
    {
        /// <summary>
        /// Target
        /// </summary>
        private string _target; // Backing Field

        /// <summary>
        /// Target
        /// </summary>
        [JsonProperty("target")]
        public string Target
        {
            // Target has no DefaultValueHandling set, so a null Target is still written.
            get { return _target; }
            set
            {
                _target = value; // Stores the new value in Backing Field
                OnPropertyChanged("Target");
            }
        }

        /// <summary>
        /// Properties
        /// </summary>
        private List<Property> _properties; // Backing Field

        /// <summary>
        /// Properties
        /// </summary>
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            // Properties is omitted when null. Each Property adds only the Base fields.
            get { return _properties; }
            set
            {
                _properties = value; // Stores the new value in Backing Field
                OnPropertyChanged("Properties");
            }
        }
    }
}
