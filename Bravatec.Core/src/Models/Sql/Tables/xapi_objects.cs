/*
 * Holds one record with a long id, a string identifier, an int type id and a creation date. Each
 * setter stores the value and then raises OnPropertyChanged with the property's name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class xapi_objects : NotifyChangedProperty
    {
        private long _id;
        private string _identifier;
        private int _type_id;
        private DateTime _create_date;
        #region Properties
        [JsonProperty("id")]
        public long Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Identifier, defaults to null if no value is set
        /// </summary>
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier { 
            // NullValueHandling.Ignore leaves a null Identifier out of the serialized JSON
            // entirely rather than writing it as null.
            get { return _identifier; }
            set { _identifier = value; OnPropertyChanged("Identifier"); }
        }
        /// <summary>
        /// A non-nullable int or DateTime is never null, so it is always written. When reading,
        /// Ignore skips a JSON null and leaves 0 or DateTime.MinValue in place.
        /// </summary>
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
        #endregion
    }
}
