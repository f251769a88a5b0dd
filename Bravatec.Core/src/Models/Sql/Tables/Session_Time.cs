/*
 * Holds one session time record, keyed by a Guid. It has user and object ids and type ids, and a
 * nullable session length. Each setter assigns its field and then raises OnPropertyChanged with
 * the property's name. The JSON keys mix camelCase and snake_case.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Session_Time : NotifyChangedProperty
    {
        private Guid _sessionIdentifier;
        private long _user_id;
        private int _user_type_id;
        private long _object_id;
        private int _object_type_id;
        private int? _session_length;
        #region Properties
        /// <summary>
        /// This key and sessionLength are camelCase while the others are snake_case, so JSON from
        /// either side must use these exact spellings.
        /// </summary>
        [JsonProperty("sessionIdentifier")]
        public Guid SessionIdentifier { 
            get { return _sessionIdentifier; }
            set { _sessionIdentifier = value; OnPropertyChanged("SessionIdentifier"); }
        }
        [JsonProperty("user_id")]
        public long User_Id { 
            get { return _user_id; }
            set { _user_id = value; OnPropertyChanged("User_Id"); }
        }
        [JsonProperty("user_type_id")]
        public int User_Type_Id { 
            get { return _user_type_id; }
            set { _user_type_id = value; OnPropertyChanged("User_Type_Id"); }
        }
        /// <summary>
        /// The property is spelled Object_ID, and that same spelling is what change listeners
        /// receive, unlike Object_Type_Id below.
        /// </summary>
        [JsonProperty("object_id")]
        public long Object_ID { 
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_ID"); }
        }
        [JsonProperty("object_type_id")]
        public int Object_Type_Id { 
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }
        [JsonProperty("sessionLength")]
        public int? SessionLength { 
            get { return _session_length; }
            set { _session_length = value; OnPropertyChanged("SessionLength"); }
        }
        #endregion
    }
}
