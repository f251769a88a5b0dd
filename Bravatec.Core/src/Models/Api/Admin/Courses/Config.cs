/*
 * A serializable config entry ties a string value to an object by table, id, origin table and key.
 * Each setter stores the new value and then calls the base class's OnPropertyChanged with the
 * property's name, even when the value is unchanged. Every JSON property is marked to ignore
 * nulls, both when writing and when reading.
 */
using Bravatec.Core.Enums.Sql;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin.Courses
{
    public class Config : NotifyChangedProperty
    {
        private long? _id;
        private TableType _objecttable;
        private long _objectid;
        private TableType _origin_table;
        private int _key_id;
        private string _value;

        /// <summary>
        /// Because nulls are ignored, an entry whose Id is still null serializes with no "id" key
        /// at all rather than "id": null.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("objecttable", NullValueHandling = NullValueHandling.Ignore)]
        public TableType ObjectTable
        {
            get { return _objecttable; }
            set
            {
                _objecttable = value;
                OnPropertyChanged("ObjectTable");
            }
        }

        /// <summary>
        /// ObjectId is a non-nullable long, so Ignore never drops it when writing, and 0 is still
        /// written; when reading, a JSON null is skipped and the field keeps its previous value
        /// instead of failing.
        /// </summary>
        [JsonProperty("objectid", NullValueHandling = NullValueHandling.Ignore)]
        public long ObjectId
        {
            get { return _objectid; }
            set
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }

        [JsonProperty("origin_table", NullValueHandling = NullValueHandling.Ignore)]
        public TableType Origin_Table
        {
            get { return _origin_table; }
            set
            {
                _origin_table = value;
                OnPropertyChanged("Origin_Table");
            }
        }

        /// <summary>
        /// Key_Id behaves the same way: an int that is always written, with a JSON null on input
        /// leaving it unchanged.
        /// </summary>
        [JsonProperty("key_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Key_Id
        {
            get { return _key_id; }
            set
            {
                _key_id = value;
                OnPropertyChanged("Key_Id");
            }
        }

        /// <summary>
        /// A null Value is left out of the output entirely, so readers see a missing key rather
        /// than a null.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
    }
}
