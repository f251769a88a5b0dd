/*
 * Holds a policy reached through a URL: an optional id, the URL id and text, a name, an active
 * value held as a string, a creation time, and object, type and behaviour ids. Every key uses
 * DefaultValueHandling.Populate, so on reading a key absent from the JSON is set to the type's
 * default, because no DefaultValue attribute is given, and on writing default values are still
 * emitted. Each setter stores its value and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.Url
{
    public class Get_Policy : NotifyChangedProperty
    {
        #region Variables

        private long? _id;
        private long _urlid;
        private string _url;
        private string _name;
        private string _policyactive;
        private DateTime _createDate;
        private long _objectid;
        private long _typeid;
        private int _behaviourid;

        #endregion

        #region Properties

        /// <summary>
        /// Id is long?, the only nullable id here, so Populate leaves it null when "id" is absent,
        /// whereas UrlId would become 0.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Populate)]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("urlid", DefaultValueHandling = DefaultValueHandling.Populate)]
        public long UrlId
        {
            get => _urlid;
            set
            {
                _urlid = value;
                OnPropertyChanged("UrlId");
            }
        }

        [JsonProperty("url", DefaultValueHandling = DefaultValueHandling.Populate)]
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                OnPropertyChanged("Url");
            }
        }

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Populate)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// A string rather than a number or a bool, so callers compare text; Populate makes it null
        /// when the key is absent.
        /// </summary>
        [JsonProperty("policyactive", DefaultValueHandling = DefaultValueHandling.Populate)]
        public string PolicyActive
        {
            get => _policyactive;
            set
            {
                _policyactive = value;
                OnPropertyChanged("PolicyActive");
            }
        }

        /// <summary>
        /// When the key is absent, Populate sets DateTime.MinValue, the default for DateTime.
        /// </summary>
        [JsonProperty("createdate", DefaultValueHandling = DefaultValueHandling.Populate)]
        public DateTime CreateDate
        {
            get => _createDate;
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [JsonProperty("objectid", DefaultValueHandling = DefaultValueHandling.Populate)]
        public long ObjectId
        {
            get => _objectid;
            set
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }

        [JsonProperty("typeid", DefaultValueHandling = DefaultValueHandling.Populate)]
        public long TypeId
        {
            get => _typeid;
            set
            {
                _typeid = value;
                OnPropertyChanged("TypeId");
            }
        }

        /// <summary>
        /// An int rather than a long like the other ids, so a value above int.MaxValue fails to
        /// read.
        /// </summary>
        [JsonProperty("behaviourid", DefaultValueHandling = DefaultValueHandling.Populate)]
        public int BehaviourId
        {
            get => _behaviourid;
            set
            {
                _behaviourid = value;
                OnPropertyChanged("BehaviourId");
            }
        }

        #endregion
    }
}
