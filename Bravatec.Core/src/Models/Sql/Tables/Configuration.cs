/*
 * Carries one configuration record, keyed by a Guid, between Json.NET and the rest of the program.
 * Each setter stores the new value and then calls the inherited OnPropertyChanged with the
 * property's name, so listeners are notified on every assignment, even one that leaves the value
 * unchanged.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Configuration : NotifyChangedProperty
    {
        private Guid _id;
        private long _object_id;
        private int _object_type_id;
        private int _type_id;
        private DateTime _create_date;
        private DateTime _amend_date;
        #region Properties
        [JsonProperty("id")]
        public Guid Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// NullValueHandling.Ignore makes Json.NET skip a JSON null for this key when reading. The
        /// field then keeps its default (0 here, DateTime.MinValue for the two dates) instead of
        /// failing to put null into a non-nullable type.
        /// </summary>
        [JsonProperty("object_id", NullValueHandling = NullValueHandling.Ignore)]
        public long Object_Id { 
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }
        [JsonProperty("object_type_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Object_Type_Id { 
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }
        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Type_Id { 
            get { return _type_id; }
            set { _type_id = value; OnPropertyChanged("Type_Id"); }
        }
        [JsonProperty("create_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Create_Date { 
            get { return _create_date; }
            set { _create_date = value; OnPropertyChanged("Create_Date"); }
        }
        [JsonProperty("amend_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Amend_Date { 
            get { return _amend_date; }
            set { _amend_date = value; OnPropertyChanged("Amend_Date"); }
        }
        #endregion
    }
}
