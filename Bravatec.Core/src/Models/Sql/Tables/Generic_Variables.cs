/*
 * A key/value pair of strings tied to two integer ids, Object_Id and
 * Object_Generic_Configuration_Table_Id, plus creation and amendment stamps. Each setter stores
 * the value and then passes the property's own name to OnPropertyChanged. The JsonProperty
 * attributes give the snake_case keys used by Newtonsoft.Json, and no member converts, parses or
 * validates anything.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Generic_Variables : NotifyChangedProperty
    {
        /// <summary>
        /// Id is int? here, unlike the int Id of the other table models, so a row with no id key
        /// keeps null instead of 0.
        /// </summary>
        private int? _id;
        [JsonProperty("id")]
        public int? Id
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

        private int _object_Id;
        [JsonProperty("object_id")]
        public int Object_Id
        {
            get
            {
                return _object_Id;
            }
            set
            {
                _object_Id = value;
                OnPropertyChanged("Object_Id");
            }
        }

        /// <summary>
        /// Non-nullable, so an absent object_generic_configuration_table_id becomes 0. A JSON null
        /// here makes Newtonsoft.Json fail the conversion to int.
        /// </summary>
        private int _object_Generic_Configuration_Table_Id;
        [JsonProperty("object_generic_configuration_table_id")]
        public int Object_Generic_Configuration_Table_Id
        {
            get
            {
                return _object_Generic_Configuration_Table_Id;
            }
            set
            {
                _object_Generic_Configuration_Table_Id = value;
                OnPropertyChanged("Object_Generic_Configuration_Table_Id");
            }
        }

        private string _key;
        [JsonProperty("key")]
        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }

        /// <summary>
        /// Value stays a string whatever it holds, and any typed reading is up to the caller. The
        /// underscore on the field keeps it apart from the setter's implicit value parameter in
        /// _value = value.
        /// </summary>
        private string _value;
        [JsonProperty("value")]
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

        /// <summary>
        /// Create_Id and Amend_Id are ints that default to 0; Create_Date and Amend_Date default to
        /// DateTime.MinValue when unset.
        /// </summary>
        private int _create_Id;
        [JsonProperty("create_id")]
        public int Create_Id
        {
            get
            {
                return _create_Id;
            }
            set
            {
                _create_Id = value;
                OnPropertyChanged("Create_Id");
            }
        }

        private DateTime  _create_Date;
        [JsonProperty("create_date")]
        public DateTime  Create_Date
        {
            get
            {
                return _create_Date;
            }
            set
            {
                _create_Date = value;
                OnPropertyChanged("Create_Date");
            }
        }

        private int _amend_Id;
        [JsonProperty("amend_id")]
        public int Amend_Id
        {
            get
            {
                return _amend_Id;
            }
            set
            {
                _amend_Id = value;
                OnPropertyChanged("Amend_Id");
            }
        }

        private DateTime  _amend_Date;
        [JsonProperty("amend_date")]
        public DateTime  Amend_Date
        {
            get
            {
                return _amend_Date;
            }
            set
            {
                _amend_Date = value;
                OnPropertyChanged("Amend_Date");
            }
        }

        public Generic_Variables()
        { }
    }
}
