/*
 * Maps one row of a user import to JSON keys written in lower camel case with underscores. A row
 * holds identity, personal details, employment dates, credentials, processing flags and outcome
 * values, and it refers to a batch through Batch_Id and Batch_Reference_Id. The ids, Create_Date
 * and Ready_To_Process are non-nullable value types. The optional dates and the two force flags
 * are nullable, and only those can tell a missing key apart from a default. Each setter assigns
 * and then calls the inherited OnPropertyChanged without comparing against the old value.
 */
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Import_MultiUsers : NotifyChangedProperty
    {
        /// <summary>
        /// Non-nullable ids default to 0 when their key is absent. With default serializer
        /// settings, a JSON null for any of them fails deserialization.
        /// </summary>
        private int _id;
        private int _batch_Id;
        private int _batch_Reference_Id;
        /// <summary>
        /// MultiId and MultiUserId are long while Id and the two batch ids are int, so the batch
        /// ids can't hold values above int.MaxValue even though these two can.
        /// </summary>
        private long _multiId;
        private long _multiUserId;
        private string _site_External_Reference;
        private string _external_Reference;
        private string _title;
        private string _firstname;
        private string _surname;
        private string _username;
        /// <summary>
        /// Password, Password_Hash and Salt are separate strings. This class neither hashes nor
        /// cross-checks them; it only stores what it is given and serializes them under their keys
        /// like any other property.
        /// </summary>
        private string _password;
        private string _password_Hash;
        private string _salt;
        private string _email;
        private DateTime? _date_Of_Birth;
        private string _position;
        private string _division;
        private string _segment;
        private DateTime? _start_Date;
        private DateTime? _leave_Date;
        private string _gender;
        private string _personal_Email;
        private string _ni_Number;
        /// <summary>
        /// Create_Date is the only non-nullable date here, so a missing key yields
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _create_Date;
        /// <summary>
        /// A plain bool, so an absent ready_To_Process key reads as false, not as unknown.
        /// </summary>
        private bool _ready_To_Process;
        private DateTime? _processed_Date;
        private int _outcome_Id;
        private string _outcome_Details;
        private string _mobile;
        /// <summary>
        /// The two force flags are bool?, giving three states: true, false, and null when the
        /// payload gave no value.
        /// </summary>
        private bool? _force_Password_Reset;
        private bool? _force_New_User_Validation;
        private long _object_Id;

        [Newtonsoft.Json.JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [Newtonsoft.Json.JsonProperty("batch_Id")]
        public int Batch_Id
        {
            get => _batch_Id;
            set
            {
                _batch_Id = value;
                OnPropertyChanged(nameof(Batch_Id));
            }
        }

        /// <summary>
        /// Batch_Reference_Id is kept separately from Batch_Id, and nothing in this class ties the
        /// two values together.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("batch_Reference_Id")]
        public int Batch_Reference_Id
        {
            get => _batch_Reference_Id;
            set
            {
                _batch_Reference_Id = value;
                OnPropertyChanged(nameof(Batch_Reference_Id));
            }
        }

        [Newtonsoft.Json.JsonProperty("multiId")]
        public long MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged(nameof(MultiId));
            }
        }

        [Newtonsoft.Json.JsonProperty("multiUserId")]
        public long MultiUserId
        {
            get => _multiUserId;
            set
            {
                _multiUserId = value;
                OnPropertyChanged(nameof(MultiUserId));
            }
        }

        [Newtonsoft.Json.JsonProperty("site_External_Reference")]
        public string Site_External_Reference
        {
            get => _site_External_Reference;
            set
            {
                _site_External_Reference = value;
                OnPropertyChanged(nameof(Site_External_Reference));
            }
        }

        [Newtonsoft.Json.JsonProperty("external_Reference")]
        public string External_Reference
        {
            get => _external_Reference;
            set
            {
                _external_Reference = value;
                OnPropertyChanged(nameof(External_Reference));
            }
        }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [Newtonsoft.Json.JsonProperty("firstname")]
        public string Firstname
        {
            get => _firstname;
            set
            {
                _firstname = value;
                OnPropertyChanged(nameof(Firstname));
            }
        }

        [Newtonsoft.Json.JsonProperty("surname")]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged(nameof(Surname));
            }
        }

        [Newtonsoft.Json.JsonProperty("username")]
        public string Username
        {
            get => _username;
            set
            {
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }

        [Newtonsoft.Json.JsonProperty("password")]
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        [Newtonsoft.Json.JsonProperty("password_Hash")]
        public string Password_Hash
        {
            get => _password_Hash;
            set
            {
                _password_Hash = value;
                OnPropertyChanged(nameof(Password_Hash));
            }
        }

        [Newtonsoft.Json.JsonProperty("salt")]
        public string Salt
        {
            get => _salt;
            set
            {
                _salt = value;
                OnPropertyChanged(nameof(Salt));
            }
        }

        [Newtonsoft.Json.JsonProperty("email")]
        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Nullable, so a missing birth date stays null. No range check is applied to a value that
        /// is present.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("date_Of_Birth")]
        public DateTime? Date_Of_Birth
        {
            get => _date_Of_Birth;
            set
            {
                _date_Of_Birth = value;
                OnPropertyChanged(nameof(Date_Of_Birth));
            }
        }

        [Newtonsoft.Json.JsonProperty("position")]
        public string Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }

        [Newtonsoft.Json.JsonProperty("division")]
        public string Division
        {
            get => _division;
            set
            {
                _division = value;
                OnPropertyChanged(nameof(Division));
            }
        }

        [Newtonsoft.Json.JsonProperty("segment")]
        public string Segment
        {
            get => _segment;
            set
            {
                _segment = value;
                OnPropertyChanged(nameof(Segment));
            }
        }

        /// <summary>
        /// Start_Date and Leave_Date are not ordered against each other here, so a leave date
        /// earlier than the start date is stored as given.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("start_Date")]
        public DateTime? Start_Date
        {
            get => _start_Date;
            set
            {
                _start_Date = value;
                OnPropertyChanged(nameof(Start_Date));
            }
        }

        [Newtonsoft.Json.JsonProperty("leave_Date")]
        public DateTime? Leave_Date
        {
            get => _leave_Date;
            set
            {
                _leave_Date = value;
                OnPropertyChanged(nameof(Leave_Date));
            }
        }

        [Newtonsoft.Json.JsonProperty("gender")]
        public string Gender
        {
            get => _gender;
            set
            {
                _gender = value;
                OnPropertyChanged(nameof(Gender));
            }
        }

        [Newtonsoft.Json.JsonProperty("personal_Email")]
        public string Personal_Email
        {
            get => _personal_Email;
            set
            {
                _personal_Email = value;
                OnPropertyChanged(nameof(Personal_Email));
            }
        }

        /// <summary>
        /// The C# name is NI_Number but the key is ni_Number. The attribute, not the property name,
        /// sets the serialized key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ni_Number")]
        public string NI_Number
        {
            get => _ni_Number;
            set
            {
                _ni_Number = value;
                OnPropertyChanged(nameof(NI_Number));
            }
        }

        [Newtonsoft.Json.JsonProperty("create_Date")]
        public DateTime Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }

        [Newtonsoft.Json.JsonProperty("ready_To_Process")]
        public bool Ready_To_Process
        {
            get => _ready_To_Process;
            set
            {
                _ready_To_Process = value;
                OnPropertyChanged(nameof(Ready_To_Process));
            }
        }

        [Newtonsoft.Json.JsonProperty("processed_Date")]
        public DateTime? Processed_Date
        {
            get => _processed_Date;
            set
            {
                _processed_Date = value;
                OnPropertyChanged(nameof(Processed_Date));
            }
        }

        /// <summary>
        /// Outcome_Id is a non-nullable int, while the matching member on Import_TrainingRecord is
        /// long?, so an absent key here gives 0 instead of null.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("outcome_Id")]
        public int Outcome_Id
        {
            get => _outcome_Id;
            set
            {
                _outcome_Id = value;
                OnPropertyChanged(nameof(Outcome_Id));
            }
        }

        /// <summary>
        /// Free text stored beside Outcome_Id. Nothing here requires it to be set when the id is.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("outcome_Details")]
        public string Outcome_Details
        {
            get => _outcome_Details;
            set
            {
                _outcome_Details = value;
                OnPropertyChanged(nameof(Outcome_Details));
            }
        }

        [Newtonsoft.Json.JsonProperty("mobile")]
        public string Mobile
        {
            get => _mobile;
            set
            {
                _mobile = value;
                OnPropertyChanged(nameof(Mobile));
            }
        }

        [Newtonsoft.Json.JsonProperty("force_Password_Reset")]
        public bool? Force_Password_Reset
        {
            get => _force_Password_Reset;
            set
            {
                _force_Password_Reset = value;
                OnPropertyChanged(nameof(Force_Password_Reset));
            }
        }

        [Newtonsoft.Json.JsonProperty("force_New_User_Validation")]
        public bool? Force_New_User_Validation
        {
            get => _force_New_User_Validation;
            set
            {
                _force_New_User_Validation = value;
                OnPropertyChanged(nameof(Force_New_User_Validation));
            }
        }

        /// <summary>
        /// Object_Id is long and defaults to 0 when absent, like MultiId and MultiUserId.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("object_Id")]
        public long Object_Id
        {
            get => _object_Id;
            set
            {
                _object_Id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }
    }

}
