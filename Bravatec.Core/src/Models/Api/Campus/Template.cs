/*
 * Holds a template record for JSON exchange: an optional id, a name, a description, a
 * configuration kept as one string, and an active flag that is false until set. Each setter raises
 * OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus{

    public class Template : NotifyChangedProperty
    {
        #region "Variables"
        private long? _id = null;
        private string _name;
        private string _description = null;
        private string _configuration = null;
        private bool _active = false;
        #endregion

        public Template() { }

        #region "Interface Methods"

        /// <summary>
        /// Nullable, so a template without an id serializes as "id": null rather than 0.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        [JsonProperty("configuration")]
        public string Configuration
        {
            get { return _configuration; }
            // Stored as raw text; this class does not parse any structure inside it.
            set { _configuration = value; OnPropertyChanged("Configuration"); }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        #endregion
    }
}
