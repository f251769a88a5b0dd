/*
 * Describes one kind of compliance configuration, nested by Configuration.Type, with an id, a type
 * string, a description and an active flag; each setter reports its property name through
 * OnPropertyChanged.
 */
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Compliance
{
    public class Configuration_Type : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _type;
        private string _description;
        private bool _active;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged( nameof( Type ) ); }
        }
        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged( nameof( Description ) ); }
        }
        /// <summary>
        /// Unlike the Active flags on Allocation and Configuration, this one is marked Ignore, so
        /// false is left out of the JSON and only true is written.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof( Active ) ); }
        }
    }
}
