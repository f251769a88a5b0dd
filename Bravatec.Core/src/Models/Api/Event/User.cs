/*
 * Base shape for people on an event, inherited by Attendee, Trainer, Organiser and Invidilator, so
 * every key here also appears in their JSON. It keeps its own Id apart from UserId and links a
 * Position and a Site from the user models. Each setter stores its value and then calls
 * OnPropertyChanged with its name, and every member is left out of the JSON while null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    public class User : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        private long? _userid;
        private string _firstname;
        private string _surname;
        private List<Property> _properties;
        /// <summary>
        /// Active is bool?, so Ignore drops only null and writes both true and false; a plain bool
        /// under Ignore would lose false.
        /// </summary>
        private bool? _active;
        /// <summary>
        /// Fully qualified because inside this class a bare User would mean this class, not the
        /// user models namespace.
        /// </summary>
        private Models.Api.User.Position _position;
        private Models.Api.User.Company _site;
        private string _externalReference;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
        [JsonProperty("userid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? UserId
        {
            get => _userid;
            set { _userid = value; OnPropertyChanged(nameof(UserId) ); }
        }
        [JsonProperty("firstname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Firstname
        {
            get { return _firstname; }
            set { _firstname = value; OnPropertyChanged( nameof( Firstname ) ); }
        }
        [JsonProperty("surname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Surname
        {
            get { return _surname; }
            set { _surname = value; OnPropertyChanged( nameof( Surname ) ); }
        }
        [JsonProperty("properties", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Property> Properties
        {
            get { return _properties; }
            set { _properties = value; OnPropertyChanged(nameof(Properties)); }
        }
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged(nameof(Active) ); }
        }
        [JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Models.Api.User.Position Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged(nameof(Position) ); }
        }
        /// <summary>
        /// The JSON key is site, but the value is a Company.
        /// </summary>
        [JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Models.Api.User.Company Site
        {
            get => _site;
            set { _site = value; OnPropertyChanged(nameof(Site) ); }
        }

        /// <summary>
        /// This key is camel-cased as externalReference, unlike the all-lowercase keys above.
        /// </summary>
        [JsonProperty("externalReference", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ExternalReference
        {
            get { return _externalReference; }
            set { _externalReference = value; OnPropertyChanged( nameof( ExternalReference ) ); }
        }
    }
}
