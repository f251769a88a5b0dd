/*
 * Holds one row of a user import as mutable properties: batch ids and references, personal and
 * employment details, three credential strings, and processing status. Every setter stores into
 * its private field and then passes the property's name to OnPropertyChanged from
 * NotifyChangedProperty. The JsonProperty attributes fix the keys that Newtonsoft.Json uses. The
 * status values (Ready_To_Process, Processed_Date, Outcome_Id and the two outcome text properties)
 * are only held here. No code in the class moves a row between states or checks one field against
 * another.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Import_MultiUsers : NotifyChangedProperty
    {
        /// <summary>
        /// The ids are long, so JSON numbers beyond the int range fit here, unlike the int ids of
        /// GenericSurveySection or Pathway.
        /// </summary>
        private long _id;
        [JsonProperty("id")]
        public long Id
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

        private long _batch_Id;
        [JsonProperty("batch_id")]
        public long Batch_Id
        {
            get
            {
                return _batch_Id;
            }
            set
            {
                _batch_Id = value;
                OnPropertyChanged("Batch_Id");
            }
        }

        /// <summary>
        /// Nullable here, while Import_Training_Record declares the same key as a non-nullable
        /// long. A null batch_reference_id is kept here, but that record fails on it.
        /// </summary>
        private long? _batch_Reference_Id;
        [JsonProperty("batch_reference_id")]
        public long? Batch_Reference_Id
        {
            get
            {
                return _batch_Reference_Id;
            }
            set
            {
                _batch_Reference_Id = value;
                OnPropertyChanged("Batch_Reference_Id");
            }
        }

        /// <summary>
        /// MultiId and MultiUserId are separate values with separate keys, and setting one never
        /// changes the other.
        /// </summary>
        private long _multiId;
        [JsonProperty("multiid")]
        public long MultiId
        {
            get
            {
                return _multiId;
            }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        private long _multiUserId;
        /// <summary>
        /// The key is camel-cased unlike its neighbours, and Newtonsoft.Json writes it with exactly
        /// this casing. When reading, it falls back to a case-insensitive match, so multiuserid
        /// also binds.
        /// </summary>
        [JsonProperty("multiUserId")]
        public long MultiUserId
        {
            get
            {
                return _multiUserId;
            }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        /// <summary>
        /// Site_External_Reference and External_Reference are independent strings, and neither is
        /// derived from the other.
        /// </summary>
        private string _site_External_Reference;
        [JsonProperty("site_external_reference")]
        public string Site_External_Reference
        {
            get
            {
                return _site_External_Reference;
            }
            set
            {
                _site_External_Reference = value;
                OnPropertyChanged("Site_External_Reference");
            }
        }

        private string _external_Reference;
        [JsonProperty("external_reference")]
        public string External_Reference
        {
            get
            {
                return _external_Reference;
            }
            set
            {
                _external_Reference = value;
                OnPropertyChanged("External_Reference");
            }
        }

        private string _title;
        [JsonProperty("title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname
        {
            get
            {
                return _firstname;
            }
            set
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        private string _surname;
        [JsonProperty("surname")]
        public string Surname
        {
            get
            {
                return _surname;
            }
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        private string _username;
        [JsonProperty("username")]
        public string Username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                OnPropertyChanged("Username");
            }
        }

        /// <summary>
        /// The three credential strings are independent: no setter derives Password_Hash or Salt
        /// from Password or clears one when another changes. With no NullValueHandling set, each is
        /// serialized under its own key, as null when unset.
        /// </summary>
        private string _password;
        [JsonProperty("password")]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        private string _password_Hash;
        [JsonProperty("password_hash")]
        public string Password_Hash
        {
            get
            {
                return _password_Hash;
            }
            set
            {
                _password_Hash = value;
                OnPropertyChanged("Password_Hash");
            }
        }

        private string _salt;
        [JsonProperty("salt")]
        public string Salt
        {
            get
            {
                return _salt;
            }
            set
            {
                _salt = value;
                OnPropertyChanged("Salt");
            }
        }

        private string _email;
        [JsonProperty("email")]
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Date_Of_Birth, Start_Date and Leave_Date are nullable, so an absent key stays null
        /// rather than DateTime.MinValue.
        /// </summary>
        private DateTime ? _date_Of_Birth;
        [JsonProperty("date_of_birth")]
        public DateTime ? Date_Of_Birth
        {
            get
            {
                return _date_Of_Birth;
            }
            set
            {
                _date_Of_Birth = value;
                OnPropertyChanged("Date_Of_Birth");
            }
        }

        private string _position;
        [JsonProperty("position")]
        public string Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        private string _division;
        [JsonProperty("division")]
        public string Division
        {
            get
            {
                return _division;
            }
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

        private string _segment;
        [JsonProperty("segment")]
        public string Segment
        {
            get
            {
                return _segment;
            }
            set
            {
                _segment = value;
                OnPropertyChanged("Segment");
            }
        }

        /// <summary>
        /// Nothing orders Start_Date against Leave_Date, so a leave date earlier than the start
        /// date is stored as given.
        /// </summary>
        private DateTime ? _start_Date;
        [JsonProperty("start_date")]
        public DateTime ? Start_Date
        {
            get
            {
                return _start_Date;
            }
            set
            {
                _start_Date = value;
                OnPropertyChanged("Start_Date");
            }
        }

        private DateTime ? _leave_Date;
        [JsonProperty("leave_date")]
        public DateTime ? Leave_Date
        {
            get
            {
                return _leave_Date;
            }
            set
            {
                _leave_Date = value;
                OnPropertyChanged("Leave_Date");
            }
        }

        private string _gender;
        [JsonProperty("gender")]
        public string Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                _gender = value;
                OnPropertyChanged("Gender");
            }
        }

        private string _personal_Email;
        [JsonProperty("personal_email")]
        public string Personal_Email
        {
            get
            {
                return _personal_Email;
            }
            set
            {
                _personal_Email = value;
                OnPropertyChanged("Personal_Email");
            }
        }

        /// <summary>
        /// A plain string with no format check. The field keeps the odd casing _nI_Number.
        /// </summary>
        private string _nI_Number;
        [JsonProperty("ni_number")]
        public string NI_Number
        {
            get
            {
                return _nI_Number;
            }
            set
            {
                _nI_Number = value;
                OnPropertyChanged("NI_Number");
            }
        }

        /// <summary>
        /// Non-nullable, as is Ready_To_Process. A row without these keys holds DateTime.MinValue,
        /// and a JSON null makes deserialization fail.
        /// </summary>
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

        /// <summary>
        /// A DateTime rather than a flag, so readiness is expressed as a point in time.
        /// </summary>
        private DateTime  _ready_To_Process;
        [JsonProperty("ready_to_process")]
        public DateTime  Ready_To_Process
        {
            get
            {
                return _ready_To_Process;
            }
            set
            {
                _ready_To_Process = value;
                OnPropertyChanged("Ready_To_Process");
            }
        }

        /// <summary>
        /// Null means no value has been set, which stays distinct from any real time.
        /// </summary>
        private DateTime ? _processed_Date;
        [JsonProperty("processed_date")]
        public DateTime ? Processed_Date
        {
            get
            {
                return _processed_Date;
            }
            set
            {
                _processed_Date = value;
                OnPropertyChanged("Processed_Date");
            }
        }

        /// <summary>
        /// int? here, while Import_Training_Record declares the same key as long?.
        /// </summary>
        private int? _outcome_Id;
        [JsonProperty("outcome_id")]
        public int? Outcome_Id
        {
            get
            {
                return _outcome_Id;
            }
            set
            {
                _outcome_Id = value;
                OnPropertyChanged("Outcome_Id");
            }
        }

        /// <summary>
        /// Read and written under outcome_details. OutcomeDetails further down uses the key
        /// outcomeDetails, and the case-insensitive fallback does not bridge the underscore. A
        /// payload with only one of the keys fills only the matching property.
        /// </summary>
        private string _outcome_Details;
        [JsonProperty("outcome_details")]
        public string Outcome_Details
        {
            get
            {
                return _outcome_Details;
            }
            set
            {
                _outcome_Details = value;
                OnPropertyChanged("Outcome_Details");
            }
        }

        private string _mobile;
        [JsonProperty("mobile")]
        public string Mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
                OnPropertyChanged("Mobile");
            }
        }

        /// <summary>
        /// Force_Password_Reset and Force_New_User_Validation are nullable DateTimes, not booleans.
        /// Null is the unset state, and any time at all is a set value.
        /// </summary>
        private DateTime ? _force_Password_Reset;
        [JsonProperty("force_password_reset")]
        public DateTime ? Force_Password_Reset
        {
            get
            {
                return _force_Password_Reset;
            }
            set
            {
                _force_Password_Reset = value;
                OnPropertyChanged("Force_Password_Reset");
            }
        }

        private DateTime ? _force_New_User_Validation;
        [JsonProperty("force_new_user_validation")]
        public DateTime ? Force_New_User_Validation
        {
            get
            {
                return _force_New_User_Validation;
            }
            set
            {
                _force_New_User_Validation = value;
                OnPropertyChanged("Force_New_User_Validation");
            }
        }

        /// <summary>
        /// long? here, matching the nullable long Object_Id of Import_Training_Record.
        /// </summary>
        private long ? _object_Id;
        [JsonProperty("object_id")]
        public long ? Object_Id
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
        /// Kept in its own field, so setting OutcomeDetails leaves Outcome_Details unchanged and
        /// the reverse.
        /// </summary>
        private string _outcomeDetails;
        [JsonProperty("outcomeDetails")]
        public string OutcomeDetails
        {
            get
            {
                return _outcomeDetails;
            }
            set
            {
                _outcomeDetails = value;
                OnPropertyChanged("OutcomeDetails");
            }
        }

        public Import_MultiUsers()
        { }
    }
}
