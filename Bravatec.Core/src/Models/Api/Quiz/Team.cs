/*
 * Represents a quiz team with its name, leader name, leader id and active status, exchanged as
 * JSON. Each setter assigns its backing field and then raises OnPropertyChanged. Null values are
 * left out when serializing because every key uses DefaultValueHandling.Ignore.
 */
namespace Bravatec.Core.Models.Api.Quiz
{
    using Interfaces = Bravatec.Core.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Runtime.CompilerServices;
    public class Team : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private Int64? _id;
        private string _name;
        /// <summary>
        /// Leader holds a name string and LeaderId a separate numeric id; the setters update each
        /// one without touching the other.
        /// </summary>
        private string _leader;
        private Int64? _leaderid;
        private int? _active;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Int64? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        [JsonProperty("leader", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Leader
        {
            get { return _leader; }
            set
            {
                _leader = value;
                OnPropertyChanged(nameof(Leader));
            }
        }
        [JsonProperty("leaderid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Int64? LeaderId
        {
            get { return _leaderid; }
            set
            {
                _leaderid = value;
                OnPropertyChanged(nameof(LeaderId));
            }
        }
        /// <summary>
        /// Active is a nullable int rather than the Boolean? used by the other models. The JSON
        /// therefore carries a number, and 0 is still written because only null is the default.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }
    }
}
