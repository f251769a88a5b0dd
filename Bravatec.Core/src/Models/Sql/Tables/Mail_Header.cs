/*
 * Holds one mail header as an id, a name/value pair of strings and an inbound flag, with
 * store-then-notify setters. All four JsonProperty attributes use DefaultValueHandling.Ignore, so
 * Newtonsoft.Json skips a member while it holds its type default: 0, null or false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Mail_Header : NotifyChangedProperty
    {
        private long _id;
        /// <summary>
        /// An Id of 0 is omitted from the output, so a header that has not been given an id
        /// serializes with no id key.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _name;
        [JsonProperty("name", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _value;
        /// <summary>
        /// A null Value is dropped from the JSON, but any non-null string is written.
        /// </summary>
        [JsonProperty("value", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        private bool _inbound;
        /// <summary>
        /// false is omitted on write and comes back as false on read, so the round trip keeps the
        /// value.
        /// </summary>
        [JsonProperty("inbound", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public bool Inbound
        {
            get
            {
                return _inbound;
            }
            set
            {
                _inbound = value;
                OnPropertyChanged("Inbound");
            }
        }

        public Mail_Header()
        { }
    }
}
