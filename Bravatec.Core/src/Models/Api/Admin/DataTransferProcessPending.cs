/*
 * Holds one pending pairing of an old record with a new one: an id, first name, surname, multi id
 * and company name on each side, plus an object name, a creation date and an optional processed
 * date. Newtonsoft.Json reads and writes each property under the name in its JsonProperty
 * attribute, which here matches the C# name. Every setter stores the value and then calls the
 * inherited OnPropertyChanged, passing the property name as a string literal, so renaming a
 * property means changing that literal too. No setter compares or validates, so assigning the same
 * value again still makes the call.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class DataTransferProcessPending : NotifyChangedProperty
    {
        /// <summary>
        /// The fields are private and only the setters below write them; any new code that writes a
        /// field directly would skip the OnPropertyChanged call.
        /// </summary>
        private long _id;
        /// <summary>
        /// The Old and New groups have the same types, member for member; both object ids and both
        /// multi ids are long, so ids beyond the int range still fit.
        /// </summary>
        private long _old_Object_Id;
        private string _oldFirstName;
        private string _oldSurname;
        private long _oldMultiId;
        private string _oldCompanyName;
        private long _new_Object_Id;
        private string _newFirstName;
        private string _newSurname;
        private long _newMultiId;
        private string _newCompanyName;
        /// <summary>
        /// Object_Name is a plain string with no set of allowed values, and it is null until
        /// assigned.
        /// </summary>
        private string _object_Name;
        /// <summary>
        /// Create_Date is a non-nullable DateTime: if the JSON omits it, it stays at
        /// DateTime.MinValue, and a JSON null for it cannot be read, unlike Processed_Date.
        /// </summary>
        private DateTime _create_Date;
        private DateTime? _processed_Date;

        [JsonProperty("Id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("Old_Object_Id")]
        public long Old_Object_Id
        {
            get => _old_Object_Id;
            set
            {
                _old_Object_Id = value;
                OnPropertyChanged("Old_Object_Id");
            }
        }

        [JsonProperty("OldFirstName")]
        public string OldFirstName
        {
            get => _oldFirstName;
            set
            {
                _oldFirstName = value;
                OnPropertyChanged("OldFirstName");
            }
        }

        [JsonProperty("OldSurname")]
        public string OldSurname
        {
            get => _oldSurname;
            set
            {
                _oldSurname = value;
                OnPropertyChanged("OldSurname");
            }
        }

        [JsonProperty("OldMultiId")]
        public long OldMultiId
        {
            get => _oldMultiId;
            set
            {
                _oldMultiId = value;
                OnPropertyChanged("OldMultiId");
            }
        }

        [JsonProperty("OldCompanyName")]
        public string OldCompanyName
        {
            get => _oldCompanyName;
            set
            {
                _oldCompanyName = value;
                OnPropertyChanged("OldCompanyName");
            }
        }

        [JsonProperty("New_Object_Id")]
        public long New_Object_Id
        {
            get => _new_Object_Id;
            set
            {
                _new_Object_Id = value;
                OnPropertyChanged("New_Object_Id");
            }
        }

        [JsonProperty("NewFirstName")]
        public string NewFirstName
        {
            get => _newFirstName;
            set
            {
                _newFirstName = value;
                OnPropertyChanged("NewFirstName");
            }
        }

        [JsonProperty("NewSurname")]
        public string NewSurname
        {
            get => _newSurname;
            set
            {
                _newSurname = value;
                OnPropertyChanged("NewSurname");
            }
        }

        [JsonProperty("NewMultiId")]
        public long NewMultiId
        {
            get => _newMultiId;
            set
            {
                _newMultiId = value;
                OnPropertyChanged("NewMultiId");
            }
        }

        [JsonProperty("NewCompanyName")]
        public string NewCompanyName
        {
            get => _newCompanyName;
            set
            {
                _newCompanyName = value;
                OnPropertyChanged("NewCompanyName");
            }
        }

        [JsonProperty("Object_Name")]
        public string Object_Name
        {
            get => _object_Name;
            set
            {
                _object_Name = value;
                OnPropertyChanged("Object_Name");
            }
        }

        [JsonProperty("Create_Date")]
        public DateTime Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged("Create_Date");
            }
        }

        /// <summary>
        /// Nullable, so null is a legal value here; with default settings Newtonsoft.Json writes it
        /// back out as null rather than leaving the key out.
        /// </summary>
        [JsonProperty("Processed_Date")]
        public DateTime? Processed_Date
        {
            get => _processed_Date;
            set
            {
                _processed_Date = value;
                OnPropertyChanged("Processed_Date");
            }
        }
    }
}
