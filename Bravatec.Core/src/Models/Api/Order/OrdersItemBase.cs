/*
 * Line-item fields shared by OrdersItem and OrdersItemCreate: product, key, activation, licence
 * counts, prices and processing state. Every property wraps a private field, and its setter stores
 * the value, then calls OnPropertyChanged with the property's name as a literal, even when the
 * value is unchanged. Unlike the order header, every number and date here is non-nullable. An
 * unset value therefore reads as 0, 0m or DateTime.MinValue rather than null, and callers cannot
 * tell an unset value from a real zero.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class OrdersItemBase : NotifyChangedProperty
    {
        private Int32 _productsId;

        private string _itemKey;

        /// <summary>
        /// The DateTime fields here default to DateTime.MinValue. A JSON null for any of them fails
        /// Newtonsoft deserialization, because the target type cannot hold null.
        /// </summary>
        private DateTime _itemKeyDate;

        /// <summary>
        /// ItemActivated and ItemActivatedDate are separate fields; setting one leaves the other
        /// unchanged.
        /// </summary>
        private DateTime _itemActivated;

        private string _itemActivatedIP;

        private DateTime _itemActivatedDate;

        private Int32 _licenseTypeId;

        /// <summary>
        /// LicensesRemaining is not linked to NoOfLicenses in code. For example, setting
        /// NoOfLicenses to 5 leaves LicensesRemaining at whatever it held, which is 0 by default.
        /// </summary>
        private Int32 _licensesRemaining;

        private Int32 _licensePriceBandId;

        private string _productNotes;

        private DateTime _expiryDate;

        /// <summary>
        /// The three money fields are independent: setting PriceMinusVAT to 10.00 updates neither
        /// PriceIncludingVAT nor VATAmount. Any relation between them, such as net plus VAT
        /// equalling gross, is up to the caller.
        /// </summary>
        private decimal _priceMinusVAT;

        private decimal _priceIncludingVAT;

        private decimal _vATAmount;

        /// <summary>
        /// CertificateProcessed is an Int32, not a bool, so any integer can be stored, and 0 is
        /// also its unset value.
        /// </summary>
        private Int32 _certificateProcessed;

        private DateTime _processedDate;

        private Int32 _noOfLicenses;

        private Int32 _printedOnlineById;

        /// <summary>
        /// ProductsId is 0 until set; nothing here checks it against anything.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("productsId")]
        public Int32 ProductsId
        {
            get { return _productsId; }
            set
            {
                _productsId = value;
                OnPropertyChanged("ProductsId");
            }
        }

        [Newtonsoft.Json.JsonProperty("itemKey")]
        public string ItemKey
        {
            get { return _itemKey; }
            set
            {
                _itemKey = value;
                OnPropertyChanged("ItemKey");
            }
        }

        [Newtonsoft.Json.JsonProperty("itemKeyDate")]
        public DateTime ItemKeyDate
        {
            get { return _itemKeyDate; }
            set
            {
                _itemKeyDate = value;
                OnPropertyChanged("ItemKeyDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("itemActivated")]
        public DateTime ItemActivated
        {
            get { return _itemActivated; }
            set
            {
                _itemActivated = value;
                OnPropertyChanged("ItemActivated");
            }
        }

        [Newtonsoft.Json.JsonProperty("itemActivatedIP")]
        public string ItemActivatedIP
        {
            get { return _itemActivatedIP; }
            set
            {
                _itemActivatedIP = value;
                OnPropertyChanged("ItemActivatedIP");
            }
        }

        [Newtonsoft.Json.JsonProperty("itemActivatedDate")]
        public DateTime ItemActivatedDate
        {
            get { return _itemActivatedDate; }
            set
            {
                _itemActivatedDate = value;
                OnPropertyChanged("ItemActivatedDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("licenseTypeId")]
        public Int32 LicenseTypeId
        {
            get { return _licenseTypeId; }
            set
            {
                _licenseTypeId = value;
                OnPropertyChanged("LicenseTypeId");
            }
        }

        [Newtonsoft.Json.JsonProperty("licensesRemaining")]
        public Int32 LicensesRemaining
        {
            get { return _licensesRemaining; }
            set
            {
                _licensesRemaining = value;
                OnPropertyChanged("LicensesRemaining");
            }
        }

        [Newtonsoft.Json.JsonProperty("licensePriceBandId")]
        public Int32 LicensePriceBandId
        {
            get { return _licensePriceBandId; }
            set
            {
                _licensePriceBandId = value;
                OnPropertyChanged("LicensePriceBandId");
            }
        }

        [Newtonsoft.Json.JsonProperty("productNotes")]
        public string ProductNotes
        {
            get { return _productNotes; }
            set
            {
                _productNotes = value;
                OnPropertyChanged("ProductNotes");
            }
        }

        /// <summary>
        /// An unset ExpiryDate reads as DateTime.MinValue, so a comparison with the current time
        /// treats that item as expired.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("expiryDate")]
        public DateTime ExpiryDate
        {
            get { return _expiryDate; }
            set
            {
                _expiryDate = value;
                OnPropertyChanged("ExpiryDate");
            }
        }

        [Newtonsoft.Json.JsonProperty("priceMinusVAT")]
        public decimal PriceMinusVAT
        {
            get { return _priceMinusVAT; }
            set
            {
                _priceMinusVAT = value;
                OnPropertyChanged("PriceMinusVAT");
            }
        }

        [Newtonsoft.Json.JsonProperty("priceIncludingVAT")]
        public decimal PriceIncludingVAT
        {
            get { return _priceIncludingVAT; }
            set
            {
                _priceIncludingVAT = value;
                OnPropertyChanged("PriceIncludingVAT");
            }
        }

        /// <summary>
        /// The JSON key is "vATAmount", starting with a lower-case v, which follows the field name
        /// rather than the property's casing.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("vATAmount")]
        public decimal VATAmount
        {
            get { return _vATAmount; }
            set
            {
                _vATAmount = value;
                OnPropertyChanged("VATAmount");
            }
        }

        [Newtonsoft.Json.JsonProperty("certificateProcessed")]
        public Int32 CertificateProcessed
        {
            get { return _certificateProcessed; }
            set
            {
                _certificateProcessed = value;
                OnPropertyChanged("CertificateProcessed");
            }
        }

        [Newtonsoft.Json.JsonProperty("processedDate")]
        public DateTime ProcessedDate
        {
            get { return _processedDate; }
            set
            {
                _processedDate = value;
                OnPropertyChanged("ProcessedDate");
            }
        }

        /// <summary>
        /// NoOfLicenses has no lower bound here, so 0 and negative counts are accepted.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("noOfLicenses")]
        public Int32 NoOfLicenses
        {
            get { return _noOfLicenses; }
            set
            {
                _noOfLicenses = value;
                OnPropertyChanged("NoOfLicenses");
            }
        }

        /// <summary>
        /// An unset PrintedOnlineById reads 0, which cannot be told apart from an id of 0.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("printedOnlineById")]
        public Int32 PrintedOnlineById
        {
            get { return _printedOnlineById; }
            set
            {
                _printedOnlineById = value;
                OnPropertyChanged("PrintedOnlineById");
            }
        }
    }
}
