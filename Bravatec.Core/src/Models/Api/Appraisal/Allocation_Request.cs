/*
 * Carries the filters for creating allocations as a JSON request body. It has an optional
 * allocation id, arrays of ids that select staff by user group, site, position or user, arrays
 * that select managers and sign-off managers by user group or user, and an allowDuplicates flag.
 * Each setter stores its value and passes a name to OnPropertyChanged. Every member is nullable
 * and uses NullValueHandling.Ignore, so only the filters a caller has set are written.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Allocation_Request : NotifyChangedProperty
    {
        private long? _allocationid;
        /// <summary>
        /// The arrays are kept by reference exactly as assigned. Changing an element afterwards
        /// alters this request without any OnPropertyChanged call, because only reassigning the
        /// whole property goes through the setter.
        /// </summary>
        private long[] _staffUserGroups;
        private long[] _staffSites;
        private long[] _staffPositions;
        private long[] _managerUserGroups;

        /// <summary>
        /// An empty array is not the same as null here: null is left out of the JSON, while an
        /// empty array is written as [].
        /// </summary>
        private long[] _signOffManagerUserGroups;
        private long[] _staffUsers;
        private long[] _managerUsers;
        private long[] _signOffManagerUsers;
       
        /// <summary>
        /// allowDuplicates has three states, true, false and null, and null is left out of the JSON
        /// entirely.
        /// </summary>
        private bool? _allowDuplicates;

        [JsonProperty("allocationid", NullValueHandling = NullValueHandling.Ignore)]
        public long? AllocationId
        {
            get { return _allocationid; }
            set
            {
                _allocationid = value;
                OnPropertyChanged("AllocationId");
            }
        }
        [JsonProperty("staffUserGroups", NullValueHandling = NullValueHandling.Ignore)]
        public long[] staffUserGroups
        {
            get { return _staffUserGroups; }
            set
            {
                _staffUserGroups = value;
                OnPropertyChanged("staffUserGroups");
            }
        }

        /// <summary>
        /// The wire name is "staffSite", while the property and its change notification both use
        /// "staffSites". JSON written under the key "staffSites" would therefore not map to this
        /// member.
        /// </summary>
        [JsonProperty("staffSite", NullValueHandling = NullValueHandling.Ignore)]
        public long[] staffSites
        {
            get { return _staffSites; }
            set
            {
                _staffSites = value;
                OnPropertyChanged("staffSites");
            }
        }

        [JsonProperty("staffPositions", NullValueHandling = NullValueHandling.Ignore)]
        public long[] staffPositions
        {
            get { return _staffPositions; }
            set
            {
                _staffPositions = value;
                OnPropertyChanged("staffPositions");
            }
        }

        [JsonProperty("managerUserGroups", NullValueHandling = NullValueHandling.Ignore)]
        public long[] managerUserGroups
        {
            get { return _managerUserGroups; }
            set
            {
                _managerUserGroups = value;
                OnPropertyChanged("managerUserGroups");
            }
        }

        [JsonProperty("signOffManagerUserGroups", NullValueHandling = NullValueHandling.Ignore)]
        public long[] signOffManagerUserGroups
        {
            get { return _signOffManagerUserGroups; }
            set
            {
                _signOffManagerUserGroups = value;
                OnPropertyChanged("signOffManagerUserGroups");
            }
        }

        [JsonProperty("staffUsers", NullValueHandling = NullValueHandling.Ignore)]
        public long[] staffUsers
        {
            get { return _staffUsers; }
            set
            {
                _staffUsers = value;
                OnPropertyChanged("staffUsers");
            }
        }

        [JsonProperty("managerUsers", NullValueHandling = NullValueHandling.Ignore)]
        public long[] managerUsers
        {
            get { return _managerUsers; }
            set
            {
                _managerUsers = value;
                OnPropertyChanged("managerUsers");
            }
        }

        [JsonProperty("signOffManagerUsers", NullValueHandling = NullValueHandling.Ignore)]
        public long[] signOffManagerUsers
        {
            get { return _signOffManagerUsers; }
            set
            {
                _signOffManagerUsers = value;
                OnPropertyChanged("signOffManagerUsers");
            }
        }

        [JsonProperty("allowDuplicates", NullValueHandling = NullValueHandling.Ignore)]
        public bool? allowDuplicates
        {
            get { return _allowDuplicates; }
            set
            {
                _allowDuplicates = value;
                OnPropertyChanged("allowDuplicates");
            }
        }
    }
}
