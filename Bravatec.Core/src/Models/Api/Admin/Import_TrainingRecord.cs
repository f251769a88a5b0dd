/*
 * JSON model for one imported training record that also implements IItem. It carries user
 * references (MultiId, MultiUserId, MultiUserExternalReference), record details (title, dates,
 * outcome, supplier, product id or reference) and processing values (ReadyToProcess,
 * ProcessedDate, OutcomeId, OutcomeDetails). Unlike Import_MultiUsers, most value-type members are
 * nullable, including the batch ids and processing flags; MultiId, StartDate and EndDate are the
 * non-nullable ones. Keys mix styles, some run together in lowercase and some with underscores, so
 * each must be sent exactly as the attribute spells it. Setters assign and then call the inherited
 * OnPropertyChanged.
 */
using System;
using Bravatec.Core.Interfaces.Api;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Import_TrainingRecord : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// Id is long?, matching Import_Batch.Id, while the two batch ids below are int?.
        /// </summary>
        private long? _id;
        private int? _batch_Id;
        private int? _batch_Reference_Id;
        private long _multiId;
        /// <summary>
        /// MultiUserId is nullable and MultiUserExternalReference is a string beside it. Both may
        /// be null at once, and this class does not require either.
        /// </summary>
        private long? _multiUserId;
        private string _multiUserExternalReference;
        private string _title;
        /// <summary>
        /// StartDate and EndDate are non-nullable, so a missing key leaves DateTime.MinValue, and
        /// with default serializer settings a JSON null fails deserialization. No check keeps
        /// EndDate on or after StartDate.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;
        private string _outcome;
        private string _supplier;
        private string _department;
        private string _location;
        private bool? _active;
        private string _comments;
        private long? _productId;
        private string _productReference;
        private string _externalReference;
        private DateTime? _createDate;
        private bool? _readyToProcess;
        private DateTime? _processedDate;
        private long? _outcomeId;
        private string _outcomeDetails;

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

        [Newtonsoft.Json.JsonProperty("batch_Id")]
        public int? Batch_Id
        {
            get => _batch_Id;
            set
            {
                _batch_Id = value;
                OnPropertyChanged(nameof(Batch_Id));
            }
        }

        [Newtonsoft.Json.JsonProperty("batch_Reference_Id")]
        public int? Batch_Reference_Id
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
        public long? MultiUserId
        {
            get => _multiUserId;
            set
            {
                _multiUserId = value;
                OnPropertyChanged(nameof(MultiUserId));
            }
        }

        [Newtonsoft.Json.JsonProperty("multiuserexternalreference")]
        public string MultiUserExternalReference
        {
            get => _multiUserExternalReference;
            set
            {
                _multiUserExternalReference = value;
                OnPropertyChanged(nameof(MultiUserExternalReference));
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

        /// <summary>
        /// The key is startdate with no underscore, but EndDate and CreateDate use end_date and
        /// create_date. Newtonsoft ignores case on read but not underscores, so senders must use
        /// these exact spellings.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("startdate")]
        public DateTime StartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }

        [Newtonsoft.Json.JsonProperty("end_date")]
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        [Newtonsoft.Json.JsonProperty("outcome")]
        public string Outcome
        {
            get => _outcome;
            set
            {
                _outcome = value;
                OnPropertyChanged(nameof(Outcome));
            }
        }

        [Newtonsoft.Json.JsonProperty("supplier")]
        public string Supplier
        {
            get => _supplier;
            set
            {
                _supplier = value;
                OnPropertyChanged(nameof(Supplier));
            }
        }

        [Newtonsoft.Json.JsonProperty("department")]
        public string Department
        {
            get => _department;
            set
            {
                _department = value;
                OnPropertyChanged(nameof(Department));
            }
        }

        [Newtonsoft.Json.JsonProperty("location")]
        public string Location
        {
            get => _location;
            set
            {
                _location = value;
                OnPropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// bool?, so null means the payload gave no value, which is distinct from false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("active")]
        public bool? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        [Newtonsoft.Json.JsonProperty("comments")]
        public string Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        /// <summary>
        /// ProductId and ProductReference are set independently; either, both or neither may be
        /// present.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("productid")]
        public long? ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                OnPropertyChanged(nameof(ProductId));
            }
        }

        [Newtonsoft.Json.JsonProperty("productreference")]
        public string ProductReference
        {
            get => _productReference;
            set
            {
                _productReference = value;
                OnPropertyChanged(nameof(ProductReference));
            }
        }

        /// <summary>
        /// The record's own externalreference key, separate from multiuserexternalreference above.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("externalreference")]
        public string ExternalReference
        {
            get => _externalReference;
            set
            {
                _externalReference = value;
                OnPropertyChanged(nameof(ExternalReference));
            }
        }

        [Newtonsoft.Json.JsonProperty("create_date")]
        public DateTime? CreateDate
        {
            get => _createDate;
            set
            {
                _createDate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }

        /// <summary>
        /// Nullable here, unlike the plain bool Ready_To_Process on Import_MultiUsers, so null is a
        /// third state beside true and false.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("readytoprocess")]
        public bool? ReadyToProcess
        {
            get => _readyToProcess;
            set
            {
                _readyToProcess = value;
                OnPropertyChanged(nameof(ReadyToProcess));
            }
        }

        [Newtonsoft.Json.JsonProperty("processeddate")]
        public DateTime? ProcessedDate
        {
            get => _processedDate;
            set
            {
                _processedDate = value;
                OnPropertyChanged(nameof(ProcessedDate));
            }
        }

        /// <summary>
        /// long? here, whereas Import_MultiUsers uses a non-nullable int Outcome_Id.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("outcomeid")]
        public long? OutcomeId
        {
            get => _outcomeId;
            set
            {
                _outcomeId = value;
                OnPropertyChanged(nameof(OutcomeId));
            }
        }

        [Newtonsoft.Json.JsonProperty("outcomedetails")]
        public string OutcomeDetails
        {
            get => _outcomeDetails;
            set
            {
                _outcomeDetails = value;
                OnPropertyChanged(nameof(OutcomeDetails));
            }
        }
    }
}
