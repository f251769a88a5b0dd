/*
 * Maps an automated allocation record to JSON keys through Newtonsoft.Json, and every setter
 * reports its own property name to OnPropertyChanged. The record is linked to a journey by
 * Journey_Id and carries an object by Object_Id and Object_Type_Id. The user group appears only as
 * User_Group_Count and User_Group_Name; the class has no group id field.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Journey
{
    public class Get_AutomatedAllocation : NotifyChangedProperty
    {
        #region Properties

        private long _id;

        [JsonProperty(PropertyName = "id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private long _journey_id;

        /// <summary>
        /// This property reads and writes the JSON key "journey_id", as Get_Automated_Allocation_Journeys
        /// does; changing the key changes which field fills it.
        /// </summary>
        [JsonProperty(PropertyName = "journey_id")]
        public long Journey_Id
        {
            get { return _journey_id; }
            set { _journey_id = value; OnPropertyChanged("Journey_Id"); }
        }

        /// <summary>
        /// Object_Id and Object_Type_Id use the capitalised keys "object_Id" and "object_Type_Id".
        /// Newtonsoft.Json writes them exactly so. On reading it falls back to a case-insensitive
        /// match when no exact key is found, so "object_id" would also fill them.
        /// </summary>
        private long _object_Id;

        [JsonProperty(PropertyName = "object_Id")]
        public long Object_Id
        {
            get { return _object_Id; }
            set { _object_Id = value; OnPropertyChanged("Object_Id"); }
        }

        private int _object_Type_Id;

        [JsonProperty(PropertyName = "object_Type_Id")]
        public int Object_Type_Id
        {
            get { return _object_Type_Id; }
            set { _object_Type_Id = value; OnPropertyChanged("Object_Type_Id"); }
        }

        /// <summary>
        /// Type_Id is a long here but an int in Get_Automated_Allocation_Journeys. A "type_id"
        /// value above int.MaxValue therefore fits this class and fails in that one.
        /// </summary>
        private long _type_id;

        [JsonProperty(PropertyName = "type_id")]
        public long Type_Id
        {
            get { return _type_id; }
            set { _type_id = value; OnPropertyChanged("Type_Id"); }
        }

        private bool _active;

        [JsonProperty(PropertyName = "active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private long _user_group_count;

        [JsonProperty(PropertyName = "user_group_count")]
        public long User_Group_Count
        {
            get { return _user_group_count; }
            set { _user_group_count = value; OnPropertyChanged("User_Group_Count"); }
        }

        private string _user_group_name;

        [JsonProperty(PropertyName = "user_group_name")]
        public string User_Group_Name
        {
            get { return _user_group_name; }
            set { _user_group_name = value; OnPropertyChanged("User_Group_Name"); }
        }

        /// <summary>
        /// Public is a bool keyed "public". A missing key leaves it false, while a JSON null makes
        /// deserialization throw.
        /// </summary>
        private bool _public;

        [JsonProperty(PropertyName = "public")]
        public bool Public
        {
            get { return _public; }
            set { _public = value; OnPropertyChanged("Public"); }
        }
        #endregion
    }
}
