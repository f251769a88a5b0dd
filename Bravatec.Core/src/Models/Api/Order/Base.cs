/*
 * Order header fields shared by Order and OrderCreate, mapped to camelCase JSON keys through
 * Newtonsoft attributes. Each property wraps a private field, and its setter stores the value,
 * then calls OnPropertyChanged with the property's name as a string literal. The setter never
 * checks whether the value changed, so every assignment makes that call, even one that repeats the
 * current value. Numbers, dates and flags are all Nullable, so a header can be built or read with
 * any of them absent. Renaming a property also needs its literal changed, or OnPropertyChanged is
 * still called with the old name.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class Base : NotifyChangedProperty
    {
        /// <summary>
        /// These fields are written only through their setters in this class; assigning a field
        /// directly would skip the OnPropertyChanged call.
        /// </summary>
        private Nullable<Int32> _singleUserId;
        private Nullable<Int32> _multiUserId;
        private Nullable<System.DateTime> _orderDate;
        private Nullable<Int32> _sourceId;
        /// <summary>
        /// The two totals are independent: nothing here derives the VAT total from TotalOrderValue,
        /// so a caller that sets one must set the other itself.
        /// </summary>
        private Nullable<decimal> _totalOrderValue;
        private Nullable<decimal> _totalOrderValueVAT;
        private Nullable<Int32> _paymentId;
        private Nullable<DateTime> _paymentDate;
        private string _promotionalCode;
        /// <summary>
        /// Each generated flag has its own date field. Setting OrderKeysGenerated to true does not
        /// fill OrderKeysGeneratedDate, and the same holds for EmailGenerated and its date.
        /// </summary>
        private Nullable<Boolean> _orderKeysGenerated;
        private Nullable<DateTime> _orderKeysGeneratedDate;
        private Nullable<Boolean> _emailGenerated;
        private Nullable<DateTime> _emailGeneratedDate;
        private string _orderIpAddress;
        private string _orderEmailAddress;
        private string _resellerGuid;
        private string _comments;
        private Nullable<Int32> _createId;
        private Nullable<DateTime> _createDate;
        private string _poNumber;
        private Nullable<Int32> _renewal;

        /// <summary>
        /// SingleUserId and MultiUserId are unrelated in code, so either, both or neither may be
        /// set.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("singleUserId")]
        public Nullable<Int32> SingleUserId
        {
            get { return _singleUserId; }
            set
            {
                _singleUserId = value;
                OnPropertyChanged("SingleUserId");
            }
        }

        [Newtonsoft.Json.JsonProperty("multiUserId")]
        public Nullable<Int32> MultiUserId
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        /// <summary>
        /// Null here means no order date was given, which is distinct from DateTime.MinValue.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("orderDate")]
        public Nullable<System.DateTime> OrderDate
        {
            get { return _orderDate; }
            set
            {
                _orderDate = value;
                OnPropertyChanged("OrderDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("sourceId")]
        public Nullable<Int32> SourceId
        {
            get { return _sourceId; }
            set
            {
                _sourceId = value;
                OnPropertyChanged("SourceId");
            }
        }

        /// <summary>
        /// Decimal keeps money amounts exact, so 19.99 stays 19.99 rather than a binary
        /// approximation.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("totalOrderValue")]
        public Nullable<decimal> TotalOrderValue
        {
            get { return _totalOrderValue; }
            set
            {
                _totalOrderValue = value;
                OnPropertyChanged("TotalOrderValue");
            }
        }

        [Newtonsoft.Json.JsonProperty("totalOrderValueVAT")]
        public Nullable<decimal> TotalOrderValueVAT
        {
            get { return _totalOrderValueVAT; }
            set
            {
                _totalOrderValueVAT = value;
                OnPropertyChanged("TotalOrderValueVAT");
            }
        }

        [Newtonsoft.Json.JsonProperty("paymentId")]
        public Nullable<Int32> PaymentId
        {
            get { return _paymentId; }
            set
            {
                _paymentId = value;
                OnPropertyChanged("PaymentId");
            }
        }

        [Newtonsoft.Json.JsonProperty("paymentDate")]
        public Nullable<DateTime> PaymentDate
        {
            get { return _paymentDate; }
            set
            {
                _paymentDate = value;
                OnPropertyChanged("PaymentDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("promotionalCode")]
        public string PromotionalCode
        {
            get { return _promotionalCode; }
            set
            {
                _promotionalCode = value;
                OnPropertyChanged("PromotionalCode");
            }
        }

        /// <summary>
        /// A nullable bool has three states: null, false and true. Code testing it must handle null
        /// explicitly.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("orderKeysGenerated")]
        public Nullable<Boolean> OrderKeysGenerated
        {
            get { return _orderKeysGenerated; }
            set
            {
                _orderKeysGenerated = value;
                OnPropertyChanged("OrderKeysGenerated");
            }
        }

        [Newtonsoft.Json.JsonProperty("orderKeysGeneratedDate")]
        public Nullable<DateTime> OrderKeysGeneratedDate
        {
            get { return _orderKeysGeneratedDate; }
            set
            {
                _orderKeysGeneratedDate = value;
                OnPropertyChanged("OrderKeysGeneratedDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("emailGenerated")]
        public Nullable<Boolean> EmailGenerated
        {
            get { return _emailGenerated; }
            set
            {
                _emailGenerated = value;
                OnPropertyChanged("EmailGenerated");
            }
        }

        [Newtonsoft.Json.JsonProperty("emailGeneratedDate")]
        public Nullable<DateTime> EmailGeneratedDate
        {
            get { return _emailGeneratedDate; }
            set
            {
                _emailGeneratedDate = value;
                OnPropertyChanged("EmailGeneratedDate");
            }
        }

        /// <summary>
        /// The IP address and email address are stored as free text, with no format check here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("orderIpAddress")]
        public string OrderIpAddress
        {
            get { return _orderIpAddress; }
            set
            {
                _orderIpAddress = value;
                OnPropertyChanged("OrderIpAddress");
            }
        }

        [Newtonsoft.Json.JsonProperty("orderEmailAddress")]
        public string OrderEmailAddress
        {
            get { return _orderEmailAddress; }
            set
            {
                _orderEmailAddress = value;
                OnPropertyChanged("OrderEmailAddress");
            }
        }

        /// <summary>
        /// ResellerGuid is a string, not a Guid, so any text is accepted and its casing is kept as
        /// given.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("resellerGuid")]
        public string ResellerGuid
        {
            get { return _resellerGuid; }
            set
            {
                _resellerGuid = value;
                OnPropertyChanged("ResellerGuid");
            }
        }

        [Newtonsoft.Json.JsonProperty("comments")]
        public string Comments
        {
            get { return _comments; }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// CreateId and CreateDate are plain settable values; nothing here fills them when an order
        /// is created.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("createId")]
        public Nullable<Int32> CreateId
        {
            get { return _createId; }
            set
            {
                _createId = value;
                OnPropertyChanged("CreateId");
            }
        }

        [Newtonsoft.Json.JsonProperty("createDate")]
        public Nullable<DateTime> CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// The JSON key is spelled "pONumber", with a lower-case p and upper-case O, and
        /// serialization writes that exact key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("pONumber")]
        public string PONumber
        {
            get { return _poNumber; }
            set
            {
                _poNumber = value;
                OnPropertyChanged("PONumber");
            }
        }

        /// <summary>
        /// Renewal is a nullable Int32 rather than a bool, so it can carry any integer, or null
        /// when unset.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("renewal")]
        public Nullable<Int32> Renewal
        {
            get { return _renewal; }
            set
            {
                _renewal = value;
                OnPropertyChanged("Renewal");
            }
        }
    }
}
