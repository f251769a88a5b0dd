/*
 * Describes a licence sub type for JSON exchange; each setter stores its field and then calls
 * OnPropertyChanged with the property name, and DefaultValueHandling.Ignore drops any property
 * left at its default when serializing.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Licence_Sub_Type : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _name;
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _description;
        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        /// <summary>
        /// A plain bool whose default is false, so with Ignore an inactive sub type serializes with
        /// no active key at all and only true is ever written; StatusType and ActivityType use
        /// bool? instead.
        /// </summary>
        private bool _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
