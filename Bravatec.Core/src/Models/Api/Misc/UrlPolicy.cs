/*
 * Holds one URL policy record for JSON exchange, pairing a URL and name with several numeric ids
 * and a creation date. Setters store the value and then call OnPropertyChanged with the property
 * name. Only Id is nullable; the other ids and CreateDate are value types, so with
 * DefaultValueHandling.Ignore a value of 0 or DateTime.MinValue is left out of serialized JSON
 * exactly as an unset one would be.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Misc
{
    /// <summary>
    /// Class the represents the data avaialble in the content policy table
    /// </summary>
    public class UrlPolicy : NotifyChangedProperty, Bravatec.Core.Interfaces.Api.IItem
    {
        /// <summary>
        /// Nullable, unlike UrlId, so Id can be absent as null while UrlId can only be absent as 0.
        /// </summary>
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
        private long _urlid;
        [JsonProperty("urlid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long UrlId
        {
            get { return _urlid; }
            set
            {
                _urlid = value;
                OnPropertyChanged("UrlId");
            }
        }
        private string _url;
        [JsonProperty("url", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged("Url");
            }
        }
        private string _name;
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Held as a string rather than a bool, so callers must compare text; no parsing into true
        /// or false happens here.
        /// </summary>
        private string _policyactive;
        [JsonProperty("policyactive", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PolicyActive
        {
            get { return _policyactive; }
            set
            {
                _policyactive = value;
                OnPropertyChanged("PolicyActive");
            }
        }
        private DateTime _createDate;
        /// <summary>
        /// The wire key is all lower case, "createdate", unlike the property name; an unassigned
        /// date stays DateTime.MinValue and is omitted.
        /// </summary>
        [JsonProperty("createdate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        private long _objectid;
        [JsonProperty("objectid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ObjectId
        {
            get { return _objectid; }
            set
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }
        private long _typeid;
        [JsonProperty("typeid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TypeId
        {
            get { return _typeid; }
            set
            {
                _typeid = value;
                OnPropertyChanged("TypeId");
            }
        }
        /// <summary>
        /// An int rather than a long like the other ids, so values past int.MaxValue (2147483647)
        /// cannot be held; 0 is omitted when serializing.
        /// </summary>
        private int _behaviourid;
        [JsonProperty("behaviourid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int BehaviourId
        {
            get { return _behaviourid; }
            set
            {
                _behaviourid = value;
                OnPropertyChanged("BehaviourId");
            }
        }
    }
}
