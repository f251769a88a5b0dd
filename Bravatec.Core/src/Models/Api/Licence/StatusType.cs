/*
 * Models a status type, the element type of ActivityType.Statuses, as a JSON object whose keys are
 * fixed by JsonProperty. Setters store the value and then call OnPropertyChanged with the matching
 * property name each time they are assigned.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Licence
{
    public class StatusType : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
        /// <summary>
        /// Null until assigned, and null is omitted when serializing, so a status sent without an
        /// Id carries no id key.
        /// </summary>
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
        /// Nullable so that an unset value (null) is dropped by DefaultValueHandling.Ignore while
        /// an explicit false is still serialized.
        /// </summary>
        private bool? _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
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
