using Bravatec.Core.Models.Api.Campus.List;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Journey Content
    /// </summary>
    public class Content : Base
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        private string _name; // Backing Field

        /// <summary>
        /// Name of the property
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            // This property carries no handling attribute, so a null Name is written as "name":
            // null.
            get { return _name; }
            set
            {
                _name = value; // Stores the new value in Backing Field
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Style
        /// </summary>
        private Style _style; // Backing Field

        /// <summary>
        /// Style
        /// </summary>
        [JsonProperty("style", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value; // Stores the new value in Backing Field
                OnPropertyChanged("Style");
            }
        }
    }
}
