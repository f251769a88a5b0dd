/*
 * Holds a connection profile: host, an optional port, username and password strings, an optional
 * SSL flag, a sender address and display name, and an active flag. Each setter stores the value
 * and then passes the property name to OnPropertyChanged. Every JsonProperty uses
 * DefaultValueHandling.Ignore, so what Newtonsoft.Json omits depends on each member's type
 * default. For example, a nullable member is dropped only when null, while a non-nullable one is
 * dropped at 0 or false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Mail_Profile : NotifyChangedProperty
    {
        private long _id;
        /// <summary>
        /// An Id of 0 is omitted when serializing, because 0 is the default for long.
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

        private string _host;
        [JsonProperty("host", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                _host = value;
                OnPropertyChanged("Host");
            }
        }

        private int? _port;
        /// <summary>
        /// int? has null as its default, so only a null Port is omitted. A Port of 0 is still
        /// written as "port":0.
        /// </summary>
        [JsonProperty("port", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public int? Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
                OnPropertyChanged("Port");
            }
        }

        private string _credentials_username;
        /// <summary>
        /// Both credential strings are omitted only when null. Any set value is written under its
        /// own key.
        /// </summary>
        [JsonProperty("credentials_username", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Credentials_Username
        {
            get
            {
                return _credentials_username;
            }
            set
            {
                _credentials_username = value;
                OnPropertyChanged("Credentials_Username");
            }
        }

        private string _credentials_password;
        [JsonProperty("credentials_password", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string Credentials_Password
        {
            get
            {
                return _credentials_password;
            }
            set
            {
                _credentials_password = value;
                OnPropertyChanged("Credentials_Password");
            }
        }

        private bool? _enable_ssl;
        /// <summary>
        /// bool? defaults to null, so false is written while null is omitted. Unlike Active below,
        /// false and unset stay distinguishable in the JSON.
        /// </summary>
        [JsonProperty("enable_ssl", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public bool? Enable_SSL
        {
            get
            {
                return _enable_ssl;
            }
            set
            {
                _enable_ssl = value;
                OnPropertyChanged("Enable_SSL");
            }
        }

        private string _from_address;
        /// <summary>
        /// No format check is made on the address or display name. Each is dropped from the JSON
        /// only when null.
        /// </summary>
        [JsonProperty("from_address", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string From_Address
        {
            get
            {
                return _from_address;
            }
            set
            {
                _from_address = value;
                OnPropertyChanged("From_Address");
            }
        }

        private string _from_display_name;
        [JsonProperty("from_display_name", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public string From_Display_Name
        {
            get
            {
                return _from_display_name;
            }
            set
            {
                _from_display_name = value;
                OnPropertyChanged("From_Display_Name");
            }
        }

        private bool _active;
        /// <summary>
        /// false is the default for bool, so an inactive profile serializes with no active key.
        /// Reading that JSON back gives false again.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling
            = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        public Mail_Profile()
        { }
    }
}
