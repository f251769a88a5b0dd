/*
 * Holds one compliance group configuration row, pairing a string Value with numeric identifiers
 * and an active flag. Properties round-trip through Newtonsoft.Json under snake_case keys. Each
 * setter updates its field first and then raises OnPropertyChanged for that property, even when
 * the value is unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Bravatec.Core.Models.Sql;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Compliance
{
    public class Group_Configuration : NotifyChangedProperty
    {
        private long _id;
        private long _object_id;
        private long _object_table_id;
        private int _type_id;
        /// <summary>
        /// Typed as String whatever Type_Id says, so any number or flag carried here arrives as
        /// text and must be converted by the reader.
        /// </summary>
        private String _value;
        /// <summary>
        /// Non-nullable: with Newtonsoft.Json defaults, a JSON null for "active" fails
        /// deserialization, while a missing key leaves false.
        /// </summary>
        private bool _active;
        private DateTime _amend_date;

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("object_id")]
        public long Object_Id
        {
            get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged("Object_Id");
            }
        }

        [JsonProperty("object_table_id")]
        public long Object_Table_Id
        {
            get => _object_table_id;
            set
            {
                _object_table_id = value;
                OnPropertyChanged("Object_Table_Id");
            }
        }

        [JsonProperty("type_id")]
        public int Type_Id
        {
            get => _type_id;
            set
            {
                _type_id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        [JsonProperty("value")]
        public String Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get => _amend_date;
            set
            {
                _amend_date = value;
                OnPropertyChanged("Amend_Date");
            }
        }
    }
}
