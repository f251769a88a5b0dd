/*
 * Models a course as a tree of JSON-bound objects: a Type, a list of Dates, a Trainer, a Venue, an
 * Organiser and Attendees, plus nested Children courses, Properties and Configuration entries.
 * Each setter stores its value and then calls OnPropertyChanged with the property name. Replacing
 * a list fires that notification, but adding to or removing from an existing list does not pass
 * through these setters. Every member except Active is omitted from the JSON while null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    public class Course : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        /// <summary>
        /// Type resolves to the event Type class in this namespace, so a course embeds its full
        /// type object, prerequisites included.
        /// </summary>
        private Type _type;
        private List<Date> _dates;
        private Trainer _trainer;
        private Venue _venue;
        private List<Attendee> _attendees;
        /// <summary>
        /// Children holds courses of this same class, so the JSON can nest to any depth; a course
        /// that appears in its own Children chain would make Newtonsoft's default reference loop
        /// handling throw on serialization.
        /// </summary>
        private List<Course> _children;
        private Organiser _organiser;
        private bool _active;
        private string _reference;
        private List<Property> _properties;
        /// <summary>
        /// Holds entries of the event Configuration class from this namespace, not the Compliance
        /// one.
        /// </summary>
        private List<Configuration> _configuration;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof(Id) ); }
        }
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Type Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged( nameof(Type) ); }
        }
        /// <summary>
        /// Ignore omits a null list, but an empty list is not the default value and is still
        /// written as [].
        /// </summary>
        [JsonProperty("dates", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Date> Dates
        {
            get { return _dates; }
            set { _dates = value; OnPropertyChanged( nameof(Dates) ); }
        }
        [JsonProperty("trainer", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Trainer Trainer
        {
            get { return _trainer; }
            set { _trainer = value; OnPropertyChanged( nameof(Trainer) ); }
        }
        [JsonProperty("venue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Venue Venue
        {
            get { return _venue; }
            set { _venue = value; OnPropertyChanged( nameof(Venue) ); }
        }
        [JsonProperty("attendees", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Attendee> Attendees
        {
            get { return _attendees; }
            set { _attendees = value; OnPropertyChanged( nameof(Attendees) ); }
        }
        [JsonProperty("children", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Course> Children
        {
            get { return _children; }
            set { _children = value; OnPropertyChanged( nameof(Children) ); }
        }
        [JsonProperty("organiser", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Organiser Organiser
        {
            get { return _organiser; }
            set { _organiser = value; OnPropertyChanged( nameof(Organiser) ); }
        }
        /// <summary>
        /// Active is always written, so a false value also reaches the JSON; on read, an absent
        /// field leaves it false.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof(Active) ); }
        }

        [JsonProperty("reference", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Reference
        {
            get => _reference;
            set { _reference = value; OnPropertyChanged(nameof(Reference) ); }
        }

        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get => _properties;
            set { _properties = value; OnPropertyChanged( nameof(Properties) ); }
        }

        [JsonProperty("configuration", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Configuration> Configuration
        {
            get => _configuration;
            set { _configuration = value; OnPropertyChanged(nameof(Configuration)); }
        }
    }
}
