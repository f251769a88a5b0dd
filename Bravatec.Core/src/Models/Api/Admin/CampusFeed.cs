/*
 * Carries one campus feed to and from JSON through Newtonsoft's JsonProperty keys: its id, text,
 * activation window, sharing details and assignment flag. Each setter stores the value and then
 * calls OnPropertyChanged with the property's own name, without checking whether the value
 * changed. Several members use NullValueHandling.Ignore, which Newtonsoft applies in both
 * directions: null values are left out when writing, and a JSON null is skipped when reading.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class CampusFeed : NotifyChangedProperty
    {
        private long _FeedId;
        [JsonProperty("feedid")]
        public long FeedId
        {
            get { return _FeedId; }
            set { _FeedId = value; OnPropertyChanged("FeedId"); }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        
        /// <summary>
        /// Non-nullable, so a missing "activationdate" leaves DateTime.MinValue, while
        /// DeactivationDate below can hold null.
        /// </summary>
        private DateTime _activationDate;
        [JsonProperty("activationdate")]
        public DateTime ActivationDate
        {
            get { return _activationDate; }
            set { _activationDate = value; OnPropertyChanged("ActivationDate"); }
        }

        private DateTime? _deactivationDate;
        [JsonProperty("deactivationdate")]
        public DateTime? DeactivationDate
        {
            get { return _deactivationDate; }
            set { _deactivationDate = value; OnPropertyChanged("DeactivationDate"); }
        }

        private bool _shared;
        [JsonProperty("shared")]
        public bool Shared
        {
            get { return _shared; }
            set { _shared = value; OnPropertyChanged("Shared"); }
        }

        /// <summary>
        /// The JSON key "sharedCompanyName" differs from the property name SharedCompany, and the
        /// notification uses the property name; a null company is left out of the output.
        /// </summary>
        private string _sharedCompanyName;
        [JsonProperty("sharedCompanyName", NullValueHandling = NullValueHandling.Ignore)]
        public string SharedCompany
        {
            get { return _sharedCompanyName; }
            set { _sharedCompanyName = value; OnPropertyChanged("SharedCompany"); }
        }

        private string _originCompanyName;
        [JsonProperty("originCompanyName", NullValueHandling = NullValueHandling.Ignore)]
        public string OriginCompany
        {
            get { return _originCompanyName; }
            set { _originCompanyName = value; OnPropertyChanged("OriginCompany"); }
        }

        /// <summary>
        /// Active and OriginMultiId are value types, so Ignore never drops them when writing; a
        /// JSON null for either is skipped on read, leaving false or 0.
        /// </summary>
        private bool _active;
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private long _originMultiId;
        [JsonProperty("originMultiId", NullValueHandling = NullValueHandling.Ignore)]
        public long OriginMultiId
        {
            get { return _originMultiId; }
            set { _originMultiId = value; OnPropertyChanged("OriginMultiId"); }
        }

        /// <summary>
        /// Nullable, so unlike Active a null HasAssigned is left out of the serialized JSON.
        /// </summary>
        private bool? _hasAssigned;
        [JsonProperty("hasAssigned", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasAssigned
        {
            get { return _hasAssigned; }
            set { _hasAssigned = value; OnPropertyChanged("HasAssigned"); }
        }

    }
}
