/*
 * Holds one bespoke user flag record. It ties a long object id and an int table id to a DateTime
 * value, a short type id and an int behaviour id, with a creator id and an optional create date
 * and active flag. Each setter stores its value and then raises OnPropertyChanged with the
 * property's name. Json.NET attributes map the properties to snake_case keys.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class User_Flag_Bespoke : NotifyChangedProperty
    {
        private long _id;
        private long _object_id;
        private int _object_table_id;
        /// <summary>
        /// The flag's value is stored as a DateTime, not a bool or number, so JSON for value must
        /// hold a date Json.NET can parse.
        /// </summary>
        private DateTime _value;
        /// <summary>
        /// Type_Id is a short, so the JSON value must fit between -32768 and 32767 or reading
        /// fails.
        /// </summary>
        private short _type_id;
        private int _behaviour_id;
        private long _create_id;
        /// <summary>
        /// Create_Date and Active are nullable, unlike the matching fields on the pathway classes.
        /// A missing date or flag stays null instead of DateTime.MinValue or false.
        /// </summary>
        private DateTime? _create_date;
        private bool? _active;
        #region Properties
        [JsonProperty("id")]
        public long Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// The property names end in a lower-case "id", and change notifications use those exact
        /// strings.
        /// </summary>
        [JsonProperty("object_id")]
        public long Object_id { 
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_id"); }
        }
        [JsonProperty("object_table_id")]
        public int Object_Table_id { 
            get { return _object_table_id; }
            set { _object_table_id = value; OnPropertyChanged("Object_Table_id"); }
        }
        [JsonProperty("value")]
        public DateTime Value { 
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }
        [JsonProperty("type_id")]
        public short Type_Id { 
            get { return _type_id; }
            set { _type_id = value; OnPropertyChanged("Type_Id"); }
        }
        [JsonProperty("behaviour_id")]
        public int Behaviour_Id { 
            get { return _behaviour_id; }
            set { _behaviour_id = value; OnPropertyChanged("Behaviour_Id"); }
        }
        [JsonProperty("create_id")]
        public long Create_Id { 
            get { return _create_id; }
            set { _create_id = value; OnPropertyChanged("Create_Id"); }
        }
        [JsonProperty("create_date")]
        public DateTime? Create_Date { 
            get { return _create_date; }
            set { _create_date = value; OnPropertyChanged("Create_Date"); }
        }
        [JsonProperty("active")]
        public bool? Active { 
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        #endregion
    }
}
