/*
 * JSON model of one import batch that also implements IItem. It holds an id, import and process
 * dates, successful and exception counts, a status, a creator and a free-form string dictionary.
 * Every value-type member is nullable, so a payload that omits a key leaves null rather than 0 or
 * DateTime.MinValue. Setters store the value and then call the inherited OnPropertyChanged with a
 * nameof-derived name, so renaming a property keeps the notified name in step.
 */
using System;
using System.Collections.Generic;
using Bravatec.Core.Interfaces.Api;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Import_Batch : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// long? rather than int, so ids above int.MaxValue (2,147,483,647) still fit.
        /// </summary>
        private long? _id;
        private DateTime? _import_Date;
        private DateTime? _process_Date;
        private int? _successful_count;
        private int? _exception_count;
        /// <summary>
        /// Status and CreatedBy are free text, and no set of allowed values is enforced here.
        /// </summary>
        private string _status;
        private string _createdBy;
        private Dictionary<string, string> _additionalInformation;

        [Newtonsoft.Json.JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [Newtonsoft.Json.JsonProperty("import_Date")]
        public DateTime? Import_Date
        {
            get => _import_Date;
            set
            {
                _import_Date = value;
                OnPropertyChanged(nameof(Import_Date));
            }
        }

        [Newtonsoft.Json.JsonProperty("process_Date")]
        public DateTime? Process_Date
        {
            get => _process_Date;
            set
            {
                _process_Date = value;
                OnPropertyChanged(nameof(Process_Date));
            }
        }

        [Newtonsoft.Json.JsonProperty("successful_count")]
        public int? Successful_Count
        {
            get => _successful_count;
            set
            {
                _successful_count = value;
                OnPropertyChanged(nameof(Successful_Count));
            }
        }

        [Newtonsoft.Json.JsonProperty("exception_count")]
        public int? Exception_Count
        {
            get => _exception_count;
            set
            {
                _exception_count = value;
                OnPropertyChanged(nameof(Exception_Count));
            }
        }

        [Newtonsoft.Json.JsonProperty("status")]
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        [Newtonsoft.Json.JsonProperty("createdBy")]
        public string CreatedBy
        {
            get => _createdBy;
            set
            {
                _createdBy = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        /// <summary>
        /// The key is all lowercase (additionalinformation), unlike camel-cased keys such as
        /// import_Date above. Newtonsoft matches keys case-insensitively when reading but writes
        /// exactly this spelling.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("additionalinformation")]
        public Dictionary<string, string> AdditionalInformation
        {
            // Returns the stored dictionary itself, so adding or changing entries through it
            // raises no notification. Only assigning a whole new dictionary goes through the
            // notifying setter.
            get => _additionalInformation;
            set
            {
                _additionalInformation = value;
                OnPropertyChanged(nameof(AdditionalInformation));
            }
        }
    }
}
