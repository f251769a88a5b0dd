/*
 * Describes an event type with an id, name, reference, an Active flag, Properties, Configuration
 * entries and a list of prerequisite types. Every setter stores its value and then notifies by
 * property name, and the list members are omitted from the JSON while null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    public class Type : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        private string _name;
        private string _reference;
        private bool _active;
        private List<Property> _properties;
        /// <summary>
        /// Even with using System, Type here resolves to this class, because types in the enclosing
        /// namespace are found before those from using directives.
        /// </summary>
        private List<Type> _prerequisite;
        private List<Configuration> _configuration;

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
        /// Active is always written, so a false value also reaches the JSON.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof( Active ) ); }
        }
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get { return _properties; }
            set { _properties = value; OnPropertyChanged(nameof(Properties)); }
        }
        /// <summary>
        /// Prerequisites are full Type objects, so each can carry its own prerequisites; a type
        /// reachable through its own PreRequisite chain would make Newtonsoft's default reference
        /// loop handling throw on serialization.
        /// </summary>
        [JsonProperty("prerequisite", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Type> PreRequisite
        {
            get { return _prerequisite; }
            set { _prerequisite = value; OnPropertyChanged(nameof(PreRequisite) ); }
        }
        [JsonProperty("configuration", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Configuration> Configuration
        {
            get => _configuration;
            set { _configuration = value; OnPropertyChanged(nameof(Configuration)); }
        }
    }
}
