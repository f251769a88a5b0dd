/*
 * Describes where a course takes place, with an id, name, reference, Admin Address and a
 * Properties list, and reports each change through OnPropertyChanged.
 */
using Bravatec.Core.Models.Api.Admin;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    /// <summary>
    /// A venue; nulls are left out of the JSON, while Active is always written, false included.
    /// </summary>
    public class Venue : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        private string _name;
        private string _reference;
        private bool _active;
        private Address _address;
        private List<Property> _properties;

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
        [JsonProperty("reference", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Reference
        {
            get { return _reference; }
            set { _reference = value; OnPropertyChanged( nameof( Reference ) ); }
        }
        /// <summary>
        /// No per-property DefaultValueHandling is given, so Active follows the serializer's own
        /// setting; under its default, Include, false is written.
        /// </summary>
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof( Active ) ); }
        }
        [JsonProperty("address", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Address Address
        {
            get { return _address; }
            set { _address = value; OnPropertyChanged( nameof( Address ) ); }
        }
        /// <summary>
        /// Uses the event Property class, so each property name is written as an enum string.
        /// </summary>
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get { return _properties; }
            set { _properties = value; OnPropertyChanged( nameof( Properties ) ); }
        }
    }
}
