/*
 * Holds one user row of a journey report: an id, an optional percentage and status string, names,
 * position, site, division and an active flag. Each setter assigns its backing field and then
 * calls OnPropertyChanged with the C# property name, so listeners see "SiteName" where the JSON
 * says "site". Percentage and Status are omitted from written JSON when null; the other properties
 * follow the serializer settings.
 */
using Bravatec.Core;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report.Journey
{
    public class User : NotifyChangedProperty
    {
        /// <summary>
        /// The nullable ints keep an absent percentage, site, division or position id as null
        /// rather than 0.
        /// </summary>
        private long _id;
        private int? _percentage;
        private string _status;
        private string _firstname;
        private string _surname;
        private string _position;
        private int? _siteId;
        private string _siteName;
        private string _division;
        private int? _divisionId;
        private int? _positionId;
        private bool _active;

        /// <summary>
        /// Unlike the compliance user, the id here comes from the JSON key "id" rather than
        /// "userid".
        /// </summary>
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// A null percentage is omitted from serialized output, but a 0 is still written: the
        /// default of int? is null, not 0, so 0 does not count as a default.
        /// </summary>
        [JsonProperty("percentage", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Percentage
        {
            get { return _percentage; }
            set
            {
                _percentage = value;
                OnPropertyChanged("Percentage");
            }
        }

        /// <summary>
        /// Null status strings are left out of written JSON.
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        [JsonProperty("firstname")]
        public string Firstname
        {
            get { return _firstname; }
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        [JsonProperty("surname")]
        public string Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        [JsonProperty("position")]
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        [JsonProperty("siteId")]
        public int? SiteId
        {
            get { return _siteId; }
            set
            {
                _siteId = value;
                OnPropertyChanged("SiteId");
            }
        }

        /// <summary>
        /// The JSON key "site" binds to SiteName, and the notification name stays "SiteName".
        /// </summary>
        [JsonProperty("site")]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        [JsonProperty("division")]
        public string Division
        {
            get { return _division; }
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

        /// <summary>
        /// DivisionId and Division are set independently; nothing here keeps the id and the name in
        /// step.
        /// </summary>
        [JsonProperty("divisionId")]
        public int? DivisionId
        {
            get { return _divisionId; }
            set
            {
                _divisionId = value;
                OnPropertyChanged("DivisionId");
            }
        }

        [JsonProperty("positionId")]
        public int? PositionId
        {
            get { return _positionId; }
            set
            {
                _positionId = value;
                OnPropertyChanged("PositionId");
            }
        }

        /// <summary>
        /// An absent "active" key leaves Active false, the field's default.
        /// </summary>
        [JsonProperty("active")]
        public bool Active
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
