/*
 * Carries one membership record for JSON exchange: an id, a name, three non-nullable dates and a
 * price list keyed by price type. Setters store the value and then call OnPropertyChanged with the
 * property name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Misc
{
    public class Membership : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _membershipName;
        [JsonProperty("membershipName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string MembershipName
        {
            get { return _membershipName; }
            set
            {
                _membershipName = value;
                OnPropertyChanged("MembershipName");
            }
        }
        /// <summary>
        /// DateTime is not nullable, so an unset date stays DateTime.MinValue, which
        /// DefaultValueHandling.Ignore treats as the default and omits; Start and End behave the
        /// same way.
        /// </summary>
        private DateTime _created;
        [JsonProperty("created", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Created
        {
            get { return _created; }
            set
            {
                _created = value;
                OnPropertyChanged("Created");
            }
        }
        private DateTime _start;
        [JsonProperty("start", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime Start
        {
            get { return _start; }
            set
            {
                _start = value;
                OnPropertyChanged("Start");
            }
        }
        /// <summary>
        /// Start and End are independent values, and the class enforces no ordering between them;
        /// each is stored exactly as assigned or deserialized.
        /// </summary>
        private DateTime _end;
        [JsonProperty("end", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime End
        {
            get { return _end; }
            set
            {
                _end = value;
                OnPropertyChanged("End");
            }
        }
        /// <summary>
        /// Same shape as Book.PriceList: a null list is omitted, while an empty one serializes as
        /// [].
        /// </summary>
        private List<KeyValuePair<Enums.Api.PriceType, decimal>> _priceList;
        [JsonProperty("pricelist", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<KeyValuePair<Enums.Api.PriceType, decimal>> PriceList
        {
            get { return _priceList; }
            set
            {
                _priceList = value;
                OnPropertyChanged("PriceList");
            }
        }
        
    }
}
