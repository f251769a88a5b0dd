/*
 * Holds an activity type with its nested status types and action type groups, for exchange as
 * JSON. ActivityType and ActionTypes follow one pattern: every setter stores the value in its
 * backing field and then calls OnPropertyChanged with the property's own name. There is no check
 * for an unchanged value, so assigning the same value again still makes the call. Every property
 * carries DefaultValueHandling.Ignore, so Json.NET leaves a property out of serialized JSON when
 * it holds its type's default, which here is null for each of them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Licence
{
    public class ActivityType : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id 
        {
            get { return _id; }
            set
            {
                _id = value;
                // The string must stay equal to the property name; renaming Id without updating it
                // sends notifications under the old name.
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
        /// Being nullable, this keeps three states through serialization: null is omitted, while an
        /// explicit false is written as "active": false.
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
        private List<StatusType> _statuses;
        [JsonProperty("statuses", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<StatusType> Statuses
        {
            get { return _statuses; }
            set
            {
                _statuses = value;
                OnPropertyChanged("Statuses");
            }
        }
        /// <summary>
        /// Each entry groups one Type with its Values; an empty list is still written as [] because
        /// only null counts as the default.
        /// </summary>
        private List<ActionTypes> _actiontypes;
        [JsonProperty("actiontypes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<ActionTypes> ActionTypes
        {
            get { return _actiontypes; }
            set
            {
                _actiontypes = value;
                OnPropertyChanged("ActionTypes");
            }
        }

    }
    public class ActionTypes : NotifyChangedProperty
    {
        private string _type;
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        private List<string> _values;
        [JsonProperty("values", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<string> Values
        {
            get { return _values; }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
            }
        }
    }
}
