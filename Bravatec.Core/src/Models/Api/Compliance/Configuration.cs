/*
 * Carries a configuration value attached to an object identified by Object_Id together with an
 * Object_Type of TableType. Type nests a full Configuration_Type object from this namespace rather
 * than an id, and each setter reports its change through OnPropertyChanged by property name.
 */
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Compliance
{
    public class Configuration : NotifyChangedProperty, IItem
    {
        private long? _id;
        private long _object_id;
        private Configuration_Type _type;
        private TableType _object_type;
        private string _value;
        private bool _active;
        private DateTime _amend_date;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
        /// <summary>
        /// Ignore drops Object_Id when it is 0, and drops Type and Object_Type when they equal
        /// their types' defaults, so a record with only Value set serializes without these keys.
        /// </summary>
        [JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged( nameof( Object_Id ) ); }
        }
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Configuration_Type Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged( nameof( Type ) ); }
        }
        [JsonProperty("object_type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TableType Object_Type
        {
            get { return _object_type; }
            set { _object_type = value; OnPropertyChanged( nameof( Object_Type ) ); }
        }
        /// <summary>
        /// Under default settings Value, Active and Amend_Date are always written; an unset
        /// Amend_Date goes out as 0001-01-01T00:00:00.
        /// </summary>
        [JsonProperty("value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged( nameof( Value ) ); }
        }
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof( Active ) ); }
        }
        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get { return _amend_date; }
            set { _amend_date = value; OnPropertyChanged( nameof( Amend_Date ) ); }
        }
    }
}
