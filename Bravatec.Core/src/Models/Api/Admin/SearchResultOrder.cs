/*
 * Represents one row of an order search as twelve properties that Newtonsoft.Json fills from the
 * camelCase keys in their JsonProperty attributes. Each setter stores the value in its private
 * field and then calls OnPropertyChanged with the property's name as a literal string. No member
 * derives a value from another, so each property holds only what the JSON or a caller supplied.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// One row of an order search.
    /// </summary>
    public class SearchResultOrder : Base
    {
        /// <summary>
        /// The three ids are plain int, so a missing key leaves 0. A JSON null cannot be converted
        /// to int, and Newtonsoft.Json raises an error for it.
        /// </summary>
        private int _multiId;
        private int _multiuserId;
        private int _singleId;
        private string _companyName;
        private string _contactName;
        private DateTime _orderDate;
        private string _sourceType;
        private decimal _orderValue;
        private decimal _orderVAT;
        private string _paymentType;
        private DateTime _paymentDate;
        private bool _active;

        [JsonProperty("multiId")]
        public int MultiId { get => _multiId;
            set
            {
                // The setter calls OnPropertyChanged on every assignment, even when the new value
                // equals the old one.
                _multiId = value;    
                OnPropertyChanged("MultiId");
            }
        }
        /// <summary>
        /// The key is "multiuserId" with a lower-case u, so it matches the property name except for
        /// the first letter.
        /// </summary>
        [JsonProperty("multiuserId")]
        public int MultiuserId { get => _multiuserId;
            set
            {
                _multiuserId = value; 
                OnPropertyChanged("MultiuserId");
            }
        }

        [JsonProperty("singleId")]
        public int SingleId { get => _singleId;
            set
            {
                _singleId = value;
                OnPropertyChanged("SingleId");
            }
        }

        [JsonProperty("companyName")]
        public string CompanyName { get => _companyName;
            set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// CompanyName and ContactName stay null when the JSON omits them.
        /// </summary>
        [JsonProperty("contactName")]
        public string ContactName { get => _contactName; 
            set
            {
                _contactName = value;
                OnPropertyChanged("ContactName");
            }
        }

        /// <summary>
        /// DateTime is not nullable, so an absent or null-free missing field leaves
        /// DateTime.MinValue rather than an empty value.
        /// </summary>
        [JsonProperty("orderDate")]
        public DateTime OrderDate { get => _orderDate;
            set
            {
                _orderDate = value;
                OnPropertyChanged("OrderDate");
            }
        }

        /// <summary>
        /// SourceType and PaymentType are free strings, so any text the service sends is stored
        /// without being checked against a fixed set.
        /// </summary>
        [JsonProperty("sourceType")]
        public string SourceType { get => _sourceType; 
            set
            {
                _sourceType = value;
                OnPropertyChanged("SourceType");
            }
        }

        /// <summary>
        /// Decimal keeps amounts exact, so 0.1 + 0.2 totals 0.3 with no binary rounding.
        /// </summary>
        [JsonProperty("orderValue")]
        public decimal OrderValue { get => _orderValue; 
            set
            {
                _orderValue = value;
                OnPropertyChanged("OrderValue");
            }
        }

        /// <summary>
        /// Held apart from OrderValue. Nothing here adds the two together.
        /// </summary>
        [JsonProperty("orderVAT")]
        public decimal OrderVAT { get => _orderVAT; 
            set
            {
                _orderVAT = value;
                OnPropertyChanged("OrderVAT");
            }
        }

        [JsonProperty("paymentType")]
        public string PaymentType { get => _paymentType; 
            set
            {
                _paymentType = value;
                OnPropertyChanged("PaymentType");
            }
        }

        /// <summary>
        /// Non-nullable. An unpaid order with no date in the JSON reads as DateTime.MinValue.
        /// </summary>
        [JsonProperty("paymentDate")]
        public DateTime PaymentDate { get => _paymentDate; 
            set
            {
                _paymentDate = value;
                OnPropertyChanged("PaymentDate");
            }
        }

        /// <summary>
        /// A missing "active" key leaves false, so an absent flag reads the same as an inactive
        /// order.
        /// </summary>
        [JsonProperty("active")]
        public bool Active { get => _active; 
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
           
        }
    }
}
