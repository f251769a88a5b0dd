/*
 * Minimal named configuration entry held in the Configuration lists of Course and Type; id and
 * name are each omitted from the JSON while null, and setters notify by property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Event
{
    public class Configuration : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        private string _name;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged( nameof( Name ) ); }
        }
    }
}
