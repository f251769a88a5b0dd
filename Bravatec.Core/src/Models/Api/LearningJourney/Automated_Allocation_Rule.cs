using Bravatec.Core.Enums.Api.Journey;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Automated Allocation Rule
    /// </summary>
    public class Automated_Allocation_Rule : NotifyChangedProperty
    {
        /// <summary>
        /// Id is nullable, so a null Id is left out of the JSON.
        /// </summary>
        private long? _id; // Backing Field

        /// <summary>
        /// Id of Automated Allocation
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
        /// The JSON name is the all-lowercase "usergroupid", which differs from the camelCase used
        /// in Allocation_Request.
        /// </summary>
        private long? _usergroupid; // Backing Field

        /// <summary>
        /// Usergroup Id for automated allocation
        /// </summary>
        [JsonProperty("usergroupid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? UserGroupId
        {
            get { return _usergroupid; }
            set
            {
                _usergroupid = value; // Stores the new value in Backing Field
                OnPropertyChanged("UserGroupId");
            }
        }

        private string _usergroupname; // Backing Field

        /// <summary>
        /// UserGroup name
        /// </summary>
        [JsonProperty("usergroupname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string UserGroupName
        {
            get { return _usergroupname; }
            set
            {
                _usergroupname = value; // Stores the new value in Backing Field
                OnPropertyChanged("UserGroupName");
            }
        }

        /// <summary>
        /// Backing Field for Allocation Type
        /// </summary>
        public AllocationType _allocationType;

        /// <summary>
        /// Automated Allocation Type
        /// </summary>
        [JsonProperty("allocationType", NullValueHandling = NullValueHandling.Ignore)]
        public AllocationType AllocationType
        {
            // The public field _allocationType is also serialized by Json.NET under its own name.
            // Setting the field directly skips OnPropertyChanged.
            get { return _allocationType; }
            set
            {
                // NullValueHandling has no effect on a non-nullable enum, so "allocationType" is
                // always written, including its zero value.
                _allocationType = value; // Stores the new value in Backing Field
                OnPropertyChanged("AllocationType");
            }
        }
    }
}
