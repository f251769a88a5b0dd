using Bravatec.Core.Enums.Api.Journey;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Journey Allocation Request
    /// </summary>
    public class Allocation_Request : NotifyChangedProperty
    {

        /// <summary>
        /// NullValueHandling cannot apply to a non-nullable long, so "journeyid" is always written,
        /// even when it is 0.
        /// </summary>
        private long _journeyId; // Backing Field

        /// <summary>
        /// Journey ID
        /// </summary>
        [JsonProperty("journeyid", NullValueHandling = NullValueHandling.Ignore)]
        public long JourneyId
        {
            get { return _journeyId; }
            set
            {
                _journeyId = value; // Stores the new value in Backing Field
                OnPropertyChanged("JourneyId");
            }
        }

        /// <summary>
        /// UserGroups, MultiUsers and SingleUsers are omitted when null. An empty array is still
        /// written as [].
        /// </summary>
        private long[] _userGroups; // Backing Field

        /// <summary>
        /// User Groups that is assigned to journey
        /// </summary>
        [JsonProperty("userGroups", NullValueHandling = NullValueHandling.Ignore)]
        public long[] UserGroups
        {
            get { return _userGroups; }
            set
            {
                _userGroups = value; // Stores the new value in Backing Field
                OnPropertyChanged("UserGroups");
            }
        }

        private long[] _multiUsers; // Backing Field

        /// <summary>
        /// Array of users
        /// </summary>
        [JsonProperty("multiUsers", NullValueHandling = NullValueHandling.Ignore)]
        public long[] MultiUsers
        {
            get { return _multiUsers; }
            set
            {
                _multiUsers = value; // Stores the new value in Backing Field
                OnPropertyChanged("MultiUsers");
            }
        }

        /// <summary>
        /// Single User Array
        /// </summary>
        private long[] _singleUsers; // Backing Field
        
        /// <summary>
        /// Array od single users to be allocated
        /// </summary>
        [JsonProperty("singleUsers", NullValueHandling = NullValueHandling.Ignore)]
        public long[] SingleUsers
        {
            get { return _singleUsers; }
            set
            {
                _singleUsers = value; // Stores the new value in Backing Field
                OnPropertyChanged("SingleUsers");
            }
        }


        /// <summary>
        /// VersionId to assign to
        /// </summary>
        public Guid? _versionId;

        /// <summary>
        /// Version to assign
        /// </summary>
        [JsonProperty("versionId", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? VersionId
        {
            // The public field _versionId is also serialized by Json.NET under its own name, and
            // writing to it directly skips change notification.
            get { return _versionId; }
            set
            {
                // A null VersionId is omitted from the JSON.
                _versionId = value; // Stores the new value in Backing Field
                OnPropertyChanged("VersionId");
            }
        }


        /// <summary>
        /// Backing Field for Allocation Type
        /// </summary>
        public AllocationType _allocationType;

        /// <summary>
        /// Allocation Type
        /// </summary>
        [JsonProperty("allocationType", NullValueHandling = NullValueHandling.Ignore)]
        public AllocationType AllocationType
        {
            // _allocationType is a public field, so it is serialized alongside this property.
            // Assigning to the field directly raises no change event.
            get { return _allocationType; }
            set
            {
                _allocationType = value; // Stores the new value in Backing Field
                OnPropertyChanged("AllocationType");
            }
        }


        /// <summary>
        /// Automated starts as false and is always written, because NullValueHandling cannot affect
        /// a bool.
        /// </summary>
        private bool _automated = false; // Backing Field

        /// <summary>
        /// Automated
        /// </summary>
        [JsonProperty("automated", NullValueHandling = NullValueHandling.Ignore)]
        public bool Automated
        {
            get { return _automated; }
            set
            {
                _automated = value; // Stores the new value in Backing Field
                OnPropertyChanged("Automated");
            }
        }

    }
}
