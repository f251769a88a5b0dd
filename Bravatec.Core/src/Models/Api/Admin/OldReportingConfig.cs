/*
 * JSON model of one reporting configuration row. It links MultiId, PositionId, SiteId and
 * ProductId with a training record description, RenewalDays, CompletionPeriod, RecordType and a
 * ColumnTag. It also holds create and amend ids with their dates. Four more strings (Position,
 * Division, Site and Course) carry text values beside the ids.
 */
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class OldReportingConfig : NotifyChangedProperty
    {
        /// <summary>
        /// All ids are int, so absent keys read as 0, and with default serializer settings a JSON
        /// null fails deserialization.
        /// </summary>
        private int _id;
        private int _multiId;
        private int _positionId;
        private int _siteId;
        private int _productId;
        private string _trainingRecordDescription;
        /// <summary>
        /// RenewalDays and CompletionPeriod are plain ints with no range check, so 0 or a negative
        /// number is stored as given.
        /// </summary>
        private int _renewalDays;
        private int _completionPeriod;
        private string _recordType;
        /// <summary>
        /// CreateId and AmendId are non-nullable while CreateDate and AmendDate are nullable. A row
        /// can therefore carry AmendId 0 beside a null AmendDate, and the nullable date, not the
        /// id, shows whether a value came in.
        /// </summary>
        private int _createId;
        private DateTime? _createDate;
        private int _amendId;
        private DateTime? _amendDate;
        private string _columnTag;

        /// <summary>
        /// Position, Division, Site and Course are text fields separate from PositionId, SiteId and
        /// ProductId. Setting one does not change the others.
        /// </summary>
        private string _position;
        private string _division;
        private string _site;
        private string _course;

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

        [Newtonsoft.Json.JsonProperty("multiId")]
        public int MultiId {
            get => _multiId; 
            set
            {
                _multiId = value;
            }
        }

        /// <summary>
        /// PositionId, SiteId and ProductId default to 0 when absent, which can't be told apart
        /// from an explicit 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("positionId")]
        public int PositionId
        {
            get => _positionId; 
            set
            {
                _positionId = value;
                OnPropertyChanged(nameof(PositionId));
            }
        }
        
        [Newtonsoft.Json.JsonProperty("siteId")]
        public int SiteId
        {
            get => _siteId;
            set
            {
                _siteId = value;
                OnPropertyChanged(nameof(SiteId));
            }
        }
        
        [Newtonsoft.Json.JsonProperty("productId")]
        public int ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                OnPropertyChanged(nameof(ProductId));
            }
        }

        [Newtonsoft.Json.JsonProperty("trainingRecordDescription")]
        public string TrainingRecordDescription
        {
            get => _trainingRecordDescription;
            set
            {
                _trainingRecordDescription = value;
                OnPropertyChanged(nameof(TrainingRecordDescription));
            }
        }

        [Newtonsoft.Json.JsonProperty("renewalDays")]
        public int RenewalDays
        {
            get => _renewalDays;
            set
            {
                _renewalDays = value;
                OnPropertyChanged(nameof(RenewalDays));
            }
        }

        [Newtonsoft.Json.JsonProperty("completionPeriod")]
        public int CompletionPeriod
        {
            get => _completionPeriod;
            set
            {
                _completionPeriod = value;
                OnPropertyChanged(nameof(CompletionPeriod));
            }
        }

        /// <summary>
        /// RecordType is a free string, and no allowed values are enforced here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("recordType")]
        public string RecordType
        {
            get => _recordType;
            set
            {
                _recordType = value;
                OnPropertyChanged(nameof(RecordType));
            }
        }

        [Newtonsoft.Json.JsonProperty("createId")]
        public int CreateId
        {
            get => _createId;
            set
            {
                _createId = value;
                OnPropertyChanged(nameof(CreateId));
            }
        }

        [Newtonsoft.Json.JsonProperty("createDate")]
        public DateTime? CreateDate
        {
            get => _createDate;
            set
            {
                _createDate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }

        [Newtonsoft.Json.JsonProperty("amendId")]
        public int AmendId
        {
            get => _amendId;
            set
            {
                _amendId = value;
                OnPropertyChanged(nameof(AmendId));
            }
        }

        [Newtonsoft.Json.JsonProperty("amendDate")]
        public DateTime? AmendDate
        {
            get => _amendDate;
            set
            {
                _amendDate = value;
                OnPropertyChanged(nameof(AmendDate));
            }
        }

        /// <summary>
        /// ColumnTag is free text, and no format is checked here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("columnTag")]
        public string ColumnTag
        {
            get => _columnTag;
            set
            {
                _columnTag = value;
                OnPropertyChanged(nameof(ColumnTag));
            }
        }
        
        /// <summary>
        /// The key is Position with a capital P, unlike every other key in this class. Newtonsoft
        /// reads it case-insensitively but writes it exactly as spelled, so clients that compare
        /// keys by case must expect Position.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Position")]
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

        [Newtonsoft.Json.JsonProperty("site")]
        public string Site
        {
            get => _site;
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        [Newtonsoft.Json.JsonProperty("course")]
        public string Course
        {
            get => _course;
            set
            {
                _course = value;
                OnPropertyChanged(nameof(Course));
            }
        }
    }

}
