/*
 * Holds one statistics row for a multi user on a product: order ids, question and page counts,
 * pass mark, attempts, percentages, several dates and times, and description, record-type and
 * status strings. Every value is stored exactly as supplied, and no member is computed from
 * another. Newtonsoft.Json maps each property to the JsonProperty key of the same name. Each
 * setter assigns its field and then calls OnPropertyChanged with the property name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class MIRIVOMultiUserStats : NotifyChangedProperty
    {
        /// <summary>
        /// MultiUserId is a ulong here, whereas the other classes in this namespace use int or long
        /// for multi user ids, so a negative value in the JSON cannot be read into it; converting
        /// it to int elsewhere needs a range check.
        /// </summary>
        private ulong _multiUserId;
        private int _productId;
        /// <summary>
        /// ProcessedDate, LastQuestionDate and FirstTransactionDate are non-nullable DateTimes:
        /// absent keys leave DateTime.MinValue and a JSON null cannot be read, so callers should
        /// treat MinValue as "not set".
        /// </summary>
        private DateTime _processedDate;
        private int _ordersId;
        private int _ordersDetailId;
        /// <summary>
        /// TotalQuestions, Correct, TotalPages, Attempts and PageCount are independent ints;
        /// nothing here checks that Correct is at most TotalQuestions or that PageCount is at most
        /// TotalPages.
        /// </summary>
        private int _totalQuestions;
        private int _correct;
        private int _totalPages;
        /// <summary>
        /// PassPercent is an int while the two percentage fields below are doubles, so comparing
        /// them mixes int and double arithmetic; for example PassPercent 70 against
        /// PercentQuestionsCorrect 69.5 compares as 70.0 &gt; 69.5.
        /// </summary>
        private int _passPercent;
        private int _attempts;
        private int _pageCount;
        /// <summary>
        /// These percentages are stored, not computed: with Correct 8 and TotalQuestions 10,
        /// PercentQuestionsCorrect holds whatever the source sent, and nothing here fixes whether
        /// its scale is 0 to 100 or 0 to 1.
        /// </summary>
        private double _percentQuestionsCorrect;
        private double _percentPagesComplete;
        /// <summary>
        /// ActionDate is the only nullable date in this class, so it alone can be null.
        /// </summary>
        private DateTime? _actionDate;
        /// <summary>
        /// DaysSinceOnline is a double, so fractional days are kept; it is not recalculated from
        /// any of the dates here and does not change as time passes.
        /// </summary>
        private double _daysSinceOnline;
        private DateTime _lastQuestionDate;
        private DateTime _firstTransactionDate;
        /// <summary>
        /// CourseTime and ExamTime are doubles whose unit is not fixed by this class; any
        /// conversion depends on what the source supplies.
        /// </summary>
        private double _courseTime;
        private double _examTime;
        private string _description;
        /// <summary>
        /// RecordType and CurrentStatus are free strings with no enforced values; like Description,
        /// they are null until assigned.
        /// </summary>
        private string _recordType;
        private string _currentStatus;

        [JsonProperty("MultiUserId")]
        public ulong MultiUserId
        {
            get => _multiUserId;
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("ProductId")]
        public int ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        [JsonProperty("ProcessedDate")]
        public DateTime ProcessedDate
        {
            get => _processedDate;
            set
            {
                _processedDate = value;
                OnPropertyChanged("ProcessedDate");
            }
        }

        [JsonProperty("OrdersId")]
        public int OrdersId
        {
            get => _ordersId;
            set
            {
                _ordersId = value;
                OnPropertyChanged("OrdersId");
            }
        }

        [JsonProperty("OrdersDetailId")]
        public int OrdersDetailId
        {
            get => _ordersDetailId;
            set
            {
                _ordersDetailId = value;
                OnPropertyChanged("OrdersDetailId");
            }
        }

        [JsonProperty("TotalQuestions")]
        public int TotalQuestions
        {
            get => _totalQuestions;
            set
            {
                _totalQuestions = value;
                OnPropertyChanged("TotalQuestions");
            }
        }

        [JsonProperty("Correct")]
        public int Correct
        {
            get => _correct;
            set
            {
                _correct = value;
                OnPropertyChanged("Correct");
            }
        }

        [JsonProperty("TotalPages")]
        public int TotalPages
        {
            get => _totalPages;
            set
            {
                _totalPages = value;
                OnPropertyChanged("TotalPages");
            }
        }

        [JsonProperty("PassPercent")]
        public int PassPercent
        {
            get => _passPercent;
            set
            {
                _passPercent = value;
                OnPropertyChanged("PassPercent");
            }
        }

        [JsonProperty("Attempts")]
        public int Attempts
        {
            get => _attempts;
            set
            {
                _attempts = value;
                OnPropertyChanged("Attempts");
            }
        }

        [JsonProperty("PageCount")]
        public int PageCount
        {
            get => _pageCount;
            set
            {
                _pageCount = value;
                OnPropertyChanged("PageCount");
            }
        }

        [JsonProperty("PercentQuestionsCorrect")]
        public double PercentQuestionsCorrect
        {
            get => _percentQuestionsCorrect;
            set
            {
                _percentQuestionsCorrect = value;
                OnPropertyChanged("PercentQuestionsCorrect");
            }
        }

        [JsonProperty("PercentPagesComplete")]
        public double PercentPagesComplete
        {
            get => _percentPagesComplete;
            set
            {
                _percentPagesComplete = value;
                OnPropertyChanged("PercentPagesComplete");
            }
        }

        [JsonProperty("ActionDate")]
        public DateTime? ActionDate
        {
            get => _actionDate;
            set
            {
                _actionDate = value;
                OnPropertyChanged("ActionDate");
            }
        }

        [JsonProperty("DaysSinceOnline")]
        public double DaysSinceOnline
        {
            get => _daysSinceOnline;
            set
            {
                _daysSinceOnline = value;
                OnPropertyChanged("DaysSinceOnline");
            }
        }

        [JsonProperty("LastQuestionDate")]
        public DateTime LastQuestionDate
        {
            get => _lastQuestionDate;
            set
            {
                _lastQuestionDate = value;
                OnPropertyChanged("LastQuestionDate");
            }
        }

        [JsonProperty("FirstTransactionDate")]
        public DateTime FirstTransactionDate
        {
            get => _firstTransactionDate;
            set
            {
                _firstTransactionDate = value;
                OnPropertyChanged("FirstTransactionDate");
            }
        }

        [JsonProperty("CourseTime")]
        public double CourseTime
        {
            get => _courseTime;
            set
            {
                _courseTime = value;
                OnPropertyChanged("CourseTime");
            }
        }

        [JsonProperty("ExamTime")]
        public double ExamTime
        {
            get => _examTime;
            set
            {
                _examTime = value;
                OnPropertyChanged("ExamTime");
            }
        }

        [JsonProperty("Description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("RecordType")]
        public string RecordType
        {
            get => _recordType;
            set
            {
                _recordType = value;
                OnPropertyChanged("RecordType");
            }
        }

        [JsonProperty("CurrentStatus")]
        public string CurrentStatus
        {
            get => _currentStatus;
            set
            {
                _currentStatus = value;
                OnPropertyChanged("CurrentStatus");
            }
        }
    }
}
