/*
 * Holds one mail attachment as an id, a name, string data and an inbound flag, with setters that
 * store the value and then call OnPropertyChanged with the property name. Every JsonProperty here
 * sets DefaultValueHandling.Ignore, so Newtonsoft.Json leaves out any member still at its type
 * default when serializing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Mail_Attachment : NotifyChangedProperty
    {
        private long _id;
        /// <summary>
        /// With DefaultValueHandling.Ignore, an attachment with Id 0, Name "a.txt", Data null and
        /// Inbound false serializes to just {"name":"a.txt"}.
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

        /// <summary>
        /// Data is kept as a string, and this class neither encodes nor decodes it.
        /// </summary>
        private string _data;
        [JsonProperty("data", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                OnPropertyChanged("Data");
            }
        }

        private bool _inbound;
        /// <summary>
        /// false is the default for bool, so outbound attachments are written without an inbound
        /// key. Reading that JSON back still yields false.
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

        public Mail_Attachment()
        { }
    }
}
