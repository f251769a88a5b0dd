/*
 * Represents a campus module as an IItem with a nullable id, a name, a description and two
 * separate flags, Active and Enabled; each setter stores the value and then calls
 * OnPropertyChanged with its property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus
{
    public class Module : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// A missing or null "id" leaves Id null rather than 0.
        /// </summary>
        private long? _id;
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id");  }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        /// <summary>
        /// Active and Enabled are independent booleans read from separate keys; a missing key
        /// leaves either one false.
        /// </summary>
        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private bool _Enabled;
        [JsonProperty("enabled")]
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; OnPropertyChanged("Enabled"); }
        }
    }
}
