using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Dependancy
    /// </summary>
    public class Dependancy : NotifyChangedProperty
    {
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

        private string _description; // Backing Field

        /// <summary>
        /// Description
        /// </summary>
        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value; // Stores the new value in Backing Field
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// DefaultValueHandling.Include forces Active to be written even when it is false. This
        /// lets a reader tell inactive apart from not sent.
        /// </summary>
        private bool _active; // Backing Field

        /// <summary>
        /// Active
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value; // Stores the new value in Backing Field
                OnPropertyChanged("Active");
            }
        }


    }
}
