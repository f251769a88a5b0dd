using Bravatec.Core.Enums.Api.Journey;
using Bravatec.Core.Enums.Api;
using Bravatec.Core.Interfaces.Api;
using Bravatec.Core.Models.Api.User;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Assignment
    /// </summary>
    public class Assignment : NotifyChangedProperty, IItem
    {
        private long? _id; // Backing Field

        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Under DefaultValueHandling.Ignore, a Type_Id of 0 is not written. A reader must treat a
        /// missing "type_id" as 0.
        /// </summary>
        private int _type_id; // Backing Field

        /// <summary>
        /// Type Id
        /// </summary>
        [JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Type_Id
        {
            get { return _type_id; }
            set
            {
                _type_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Type_Id");
            }
        }

        private string _name; // Backing Field

        /// <summary>
        /// Name
        /// </summary>
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value; // Stores the new value in Backing Field
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Guid.Empty is the default value for Version, so an unset Version is omitted from the
        /// JSON.
        /// </summary>
        private Guid _version;  // Backing Field

        /// <summary>
        /// Version
        /// </summary>
        [JsonProperty("version", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Guid Version
        {
            get { return _version; }
            set
            {
                _version = value; // Stores the new value in Backing Field
                OnPropertyChanged("Version");
            }
        }

        private DateTime? _versionDate;  // Backing Field

        /// <summary>
        /// Version Date
        /// </summary>
        [JsonProperty("versionDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? VersionDate
        {
            get { return _versionDate; }
            set
            {
                _versionDate = value; // Stores the new value in Backing Field
                OnPropertyChanged("VersionDate");
            }
        }

        /// <summary>
        /// LastUpdated is omitted when it equals DateTime.MinValue, which is the value it has when
        /// unset.
        /// </summary>
        private DateTime _lastUpdated; // Backing Field

        /// <summary>
        /// Last Updated Period
        /// </summary>
        [JsonProperty("lastUpdated", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime LastUpdated
        {
            get { return _lastUpdated; }
            set
            {
                _lastUpdated = value; // Stores the new value in Backing Field
                OnPropertyChanged("LastUpdated");
            }
        }

        private string _status; // Backing Field

        /// <summary>
        /// Status
        /// </summary>
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value; // Stores the new value in Backing Field
                OnPropertyChanged("Status");
            }
        }

        private Company _site; // Backing Field

        /// <summary>
        /// Site allocated to
        /// </summary>
        [JsonProperty("site", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Company Site
        {
            get { return _site; }
            set
            {
                _site = value; // Stores the new value in Backing Field
                OnPropertyChanged("Site");
            }
        }

        private Position _position; // Backing Field

        /// <summary>
        /// Position allocated to
        /// </summary>
        [JsonProperty("position", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Position Position
        {
            get { return _position; }
            set
            {
                _position = value; // Stores the new value in Backing Field
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Backing Field for Allocation Type
        /// </summary>
        private Allocation_Rule _allocationtype;

        /// <summary>
        /// Allocation Rule For Version
        /// </summary>
        [JsonProperty("allocationtype", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Allocation_Rule AllocationType
        {
            // The JSON key "allocationtype" holds an Allocation_Rule. Automated_Allocation_Rule
            // uses "allocationType" for an AllocationType enum instead, so the two keys differ in
            // case and in type.
            get { return _allocationtype; }
            set
            {
                _allocationtype = value; // Stores the new value in Backing Field
                OnPropertyChanged("AllocationType");
            }
        }

        /// <summary>
        /// The JSON key "automatedrule" does not match the C# property name Automated_Rule. A count
        /// of 0 is left out of the JSON.
        /// </summary>
        private int _automatedrules; // Backing Field

        /// <summary>
        /// Automated Rules that is dependant on this version
        /// </summary>
        [JsonProperty("automatedrule", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Automated_Rule
        {
            get { return _automatedrules; }
            set
            {
                _automatedrules = value; // Stores the new value in Backing Field
                // The event name follows the property name Automated_Rule, not the name of the
                // backing field.
                OnPropertyChanged("Automated_Rule");
            }
        }
    }
}
