/*
 * Holds one statement record: a long id, a string statement id, a long user id, and two DateTime
 * values, one for creation and one a timestamp. Each setter assigns its field and then raises
 * OnPropertyChanged with the property's name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class xapi_statements : NotifyChangedProperty
    {
        private long _id;
        private string _statement_id;
        private long _user_id;
        private DateTime _create_date;
        private DateTime _timestamp;
        #region Properties
        [JsonProperty("id")]
        public long Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Statement_Id, defaults to null if no value is set
        /// </summary>
        [JsonProperty("statement_id", NullValueHandling = NullValueHandling.Ignore)]
        public string Statement_Id { 
            // With NullValueHandling.Ignore, a null Statement_Id is omitted from serialized JSON
            // instead of being written as null.
            get { return _statement_id; }
            set { _statement_id = value; OnPropertyChanged("Statement_Id"); }
        }
        /// <summary>
        /// On these value-type properties, Ignore only matters when reading. A JSON null is
        /// skipped, so User_Id stays 0 and the dates stay DateTime.MinValue.
        /// </summary>
        [JsonProperty("user_id", NullValueHandling = NullValueHandling.Ignore)]
        public long User_Id { 
            get { return _user_id; }
            set { _user_id = value; OnPropertyChanged("User_Id"); }
        }
        [JsonProperty("create_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Create_Date { 
            get { return _create_date; }
            set { _create_date = value; OnPropertyChanged("Create_Date"); }
        }
        /// <summary>
        /// Timestamp is separate from Create_Date, and the setters keep no relation between the
        /// two.
        /// </summary>
        [JsonProperty("timestamp", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Timestamp { 
            get { return _timestamp; }
            set { _timestamp = value; OnPropertyChanged("Timestamp"); }
        }
        #endregion
    }
}
