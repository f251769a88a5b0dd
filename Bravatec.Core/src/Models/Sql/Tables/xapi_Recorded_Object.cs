/*
 * Holds one recorded row keyed by a string id, linking a user and a course (each with a type id)
 * to an optional transaction id, a string value and an optional action date. Each property setter
 * stores its field and then calls the inherited OnPropertyChanged with the property's own name.
 * The JsonProperty attributes map the properties to snake_case JSON names when Newtonsoft.Json
 * serializes the object.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class xapi_Recorded_Object: NotifyChangedProperty
    {
        private string _id;
        private long _user_id;
        private int _user_type_id;
        private long _course_id;
        private int _course_type_id;
        /// <summary>
        /// Only the transaction id and action date are nullable, so only these two can hold no
        /// value; the others default to zero or null.
        /// </summary>
        private int? _transaction_id;
        private string _value;
        private DateTime? _action_date;

        /// <summary>
        /// The JSON key is set here and not taken from the property name, so renaming a property
        /// leaves its JSON name unchanged.
        /// </summary>
        [JsonProperty("id")]
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                // The name is a string literal, so renaming a property also means changing this
                // string by hand.
                this.OnPropertyChanged("Id");
            }
        }

        [JsonProperty("user_id")]
        public long User_Id
        {
            get
            {
                return _user_id;
            }
            set
            {
                _user_id = value;
                this.OnPropertyChanged("User_Id");
            }
        }

        [JsonProperty("user_type_id")]
        public int User_Type_Id
        {
            get
            {
                return _user_type_id;
            }
            set
            {
                _user_type_id = value;
                this.OnPropertyChanged("User_Type_Id");
            }
        }

        [JsonProperty("course_id")]
        public long Course_Id
        {
            get
            {
                return _course_id;
            }
            set
            {
                _course_id = value;
                this.OnPropertyChanged("Course_Id");
            }
        }

        [JsonProperty("course_type_id")]
        public int Course_Type_Id
        {
            get
            {
                return _course_type_id;
            }
            set
            {
                _course_type_id = value;
                this.OnPropertyChanged("Course_Type_Id");
            }
        }

        [JsonProperty("transaction_id")]
        public int? Transaction_Id
        {
            get
            {
                return _transaction_id;
            }
            set
            {
                _transaction_id = value;
                this.OnPropertyChanged("Transaction_Id");
            }
        }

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
                this.OnPropertyChanged("Value");
            }
        }

        [JsonProperty("action_date")]
        public DateTime? Action_Date
        {
            get
            {
                return _action_date;
            }
            set
            {
                _action_date = value;
                // The setter has no equality check, so the notification fires on every assignment,
                // even when the value stays the same.
                this.OnPropertyChanged("Action_Date");
            }
        }
    }
}
