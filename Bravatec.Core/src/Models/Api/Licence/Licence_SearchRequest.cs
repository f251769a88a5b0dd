/*
 * Collects licence search criteria as a bindable object that serializes to JSON. Every criterion
 * is nullable, a list or a dictionary, so DefaultValueHandling.Ignore drops any criterion left
 * null. Unlike the other licence models, it implements no IItem interface and has no Id.
 */
using System;
using System.Collections.Generic;
using Bravatec.Core.Interfaces;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Licence
{
    /// <summary>
    /// This will accept all search options, if a param is not supplied it won't be included in the query.
    /// </summary>
    public class Licence_SearchRequest : NotifyChangedProperty
    {
        #region "Properties"

        private long? _licenceId;
        [JsonProperty("licenceId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? LicenceId
        {
            get { return _licenceId; }
            set
            {
                _licenceId = value;
                OnPropertyChanged("LicenceId");
            }
        }
        private int? _type;
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        /// <summary>
        /// Because Active is bool?, three states are possible: null is omitted, while true and
        /// false are both written, since false is not the null default. For example, Active = false
        /// sends "active": false.
        /// </summary>
        private bool? _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        /// <summary>
        /// Only a null list is omitted; an empty list is not the default and is written as
        /// "statusids": []. To leave the key out entirely, set null rather than emptying the list.
        /// </summary>
        private List<int> _statusids;
        [JsonProperty("statusids", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<int> StatusIds
        {
            get { return _statusids; }
            set
            {
                _statusids = value;
                OnPropertyChanged("StatusIds");
            }
        }
        /// <summary>
        /// The JSON keys here are lower case (bookingdate, expirydate), while Licence uses
        /// bookingDate and expiryDate.
        /// </summary>
        private DateTime? _bookingDate;
        [JsonProperty("bookingdate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? BookingDate
        {
            get { return _bookingDate; }
            set
            {
                _bookingDate = value;
                OnPropertyChanged("BookingDate");
            }
        }
        private DateTime? _expiryDate;
        [JsonProperty("expirydate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChanged("ExpiryDate");
            }
        }
        /// <summary>
        /// MultiIds and SiteIds follow the same rule as StatusIds: null is omitted and an empty
        /// list goes out as [].
        /// </summary>
        private List<int> _multiids;
        [JsonProperty("multiids", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<int> MultiIds
        {
            get { return _multiids; }
            set
            {
                _multiids = value;
                OnPropertyChanged("MultiIds");
            }
        }
        private List<int> _siteids;
        [JsonProperty("siteids", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<int> SiteIds
        {
            get { return _siteids; }
            set
            {
                _siteids = value;
                OnPropertyChanged("SiteIds");
            }
        }

        /// <summary>
        /// Serialized as a JSON object of string keys to string values; as with the lists, an empty
        /// dictionary is written as {} and only null is omitted.
        /// </summary>
        private Dictionary<string, string> _filters;
        [JsonProperty("filters", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Dictionary<string, string> Filters
        {
            get { return _filters; }
            set
            {
                _filters = value;
                OnPropertyChanged("Filters");
            }
        }
        #endregion
    }
}
