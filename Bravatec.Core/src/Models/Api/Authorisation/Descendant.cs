/*
 * Holds one person record exchanged with the API as JSON through Newtonsoft.Json, and reports
 * every property assignment to change listeners through the inherited OnPropertyChanged. Each
 * property keeps its value in a private backing field, and its setter stores the value before
 * raising the notification. The JsonProperty attributes map each property to its JSON key and
 * decide which unset values are left out of serialized output.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class Descendant : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Id is nullable but carries no null handling, so an unset Id is serialized as "id": null
        /// rather than omitted.
        /// </summary>
        private long? _id;
        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                // The notification fires on every assignment, even when the new value equals the
                // old one, and it uses the C# property name, so renaming a property means changing
                // this string as well.
                OnPropertyChanged("Id");
            }
        }

        private int _multiUserId;
        /// <summary>
        /// Listeners see "MultiUser_Id" while the JSON key is "multiuserId". Because int is not
        /// nullable, a zero is always written, including when the value was never set.
        /// </summary>
        [JsonProperty("multiuserId")]
        public int MultiUser_Id
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUser_Id");
            }
        }

        private int _multiId;
        [JsonProperty("multiId")]
        public int Multi_Id
        {
            get { return _multiId; }
            set
            {
                _multiId = value;
                OnPropertyChanged("Multi_Id");
            }
        }

        private string _firstname;
        /// <summary>
        /// With NullValueHandling.Ignore, a null Firstname is left out of the JSON on output, and a
        /// JSON null on input is skipped, so the field keeps its current value.
        /// </summary>
        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname
        {
            get { return _firstname; }
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        private string _surname;
        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
        public string Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        private int? _siteId;
        [JsonProperty("siteId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Site_Id
        {
            get { return _siteId; }
            set
            {
                _siteId = value;
                OnPropertyChanged("Site_Id");
            }
        }

        private string _siteName;
        [JsonProperty("sitename", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        private int? _positionId;
        [JsonProperty("psoitionId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Position_Id
        {
            get { return _positionId; }
            set
            {
                _positionId = value;
                OnPropertyChanged("Position_Id");
            }
        }

        private string _position;
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        private string _externalReference;
        /// <summary>
        /// For a string the default value is null, so only null is omitted from the output. An
        /// empty string is still written.
        /// </summary>
        [JsonProperty("externalReference", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ExternalReference
        {
            get => _externalReference;
            set
            {
                _externalReference = value;
                OnPropertyChanged("ExternalReference");
            }
        }

        private string _email;
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        private string _mobile;
        [JsonProperty("mobile", NullValueHandling = NullValueHandling.Ignore)]
        public string Mobile
        {
            get { return _mobile; }
            set
            {
                _mobile = value;
                OnPropertyChanged("Mobile");
            }
        }

        /// <summary>
        /// Json.NET can build an instance through this constructor. Fields start as null or 0 until
        /// the setters assign them.
        /// </summary>
        public Descendant() { }
    }
}
