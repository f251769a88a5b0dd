/*
 * Holds the full detail of one order line as exchanged in JSON. It covers order and line ids,
 * creator and contact, license counts and price band, and order, processing, payment and expiry
 * dates. It also carries VAT-related prices, activation data and key, source and payment details,
 * and reseller and company data. Newtonsoft.Json binds each property to the camel-case key named
 * in its JsonProperty attribute, so the JSON shape stays fixed when C# names change. Each setter
 * stores the value first and then reports the property name through the inherited
 * OnPropertyChanged, on every assignment, with no comparison against the old value.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using Newtonsoft.Json;
    using System;

    public class AdminOrdersDetail : NotifyChangedProperty
    {
        /// <summary>
        /// Id and OrdersDetailId are kept in separate fields bound to separate keys, and nothing
        /// here requires them to hold the same number.
        /// </summary>
        private int _id;
        private int _createId;
        private string _createName;
        /// <summary>
        /// The contact id and name are set separately, so changing one does not update the other.
        /// </summary>
        private int _contactId;
        private string _contactName;
        /// <summary>
        /// Nullable counts: a missing key leaves null, which differs from 0 licenses, and the two
        /// counts are not checked against each other.
        /// </summary>
        private int? _noOfLicenses;
        private int? _licensesRemaining;
        private int? _productsId;
        private int _ordersId;
        private int _ordersDetailId;
        /// <summary>
        /// Each of the order, processed, expiry and payment dates is nullable and stored as sent,
        /// with no order enforced between them.
        /// </summary>
        private DateTime? _orderDate;
        private DateTime? _processedDate;
        /// <summary>
        /// An int? rather than a bool, so it can carry null or any integer, not only 0 and 1.
        /// </summary>
        private int? _certificateProcessed;
        /// <summary>
        /// None of the three amounts is derived from the others. With PriceMinusVAT 50 and
        /// VATAmount 10, the stored PriceIncludingVAT is whatever the JSON held, not necessarily
        /// 60.
        /// </summary>
        private decimal? _vATAmount;
        private decimal? _priceIncludingVAT;
        private decimal? _priceMinusVAT;
        private DateTime? _expiryDate;
        private string _productNotes;
        /// <summary>
        /// The JSON key is pONumber with a lower-case p. A payload keyed PONumber still binds when
        /// read through Newtonsoft.Json's case-insensitive fallback, but writing emits pONumber.
        /// </summary>
        private string _pONumber;
        /// <summary>
        /// The price band and license type are held as ids only; their meaning is not resolved in
        /// this class.
        /// </summary>
        private int? _licensePriceBandId;
        private int? _licenseTypeId;
        /// <summary>
        /// Three activation values are kept. ItemActivatedDate and ItemActivated are both DateTime?
        /// bound to different keys, ItemActivatedIP is text, and none is filled in from another.
        /// </summary>
        private DateTime? _itemActivatedDate;
        /// <summary>
        /// Held as a plain string, so no address format is checked.
        /// </summary>
        private string _itemActivatedIP;
        private DateTime? _itemActivated;
        private DateTime? _itemKeyDate;
        /// <summary>
        /// The key text and its ItemKeyDate are independent fields; setting one leaves the other as
        /// it was.
        /// </summary>
        private string _itemKey;
        /// <summary>
        /// Source and payment each come as an id plus a type text, with the id nullable so a line
        /// with no source or payment keeps null.
        /// </summary>
        private int? _sourceId;
        private string _sourceType;
        private int? _paymentId;
        private string _paymentType;
        private DateTime? _paymentDate;
        /// <summary>
        /// Defaults to false when absent from the JSON, so a missing key and an explicit false look
        /// the same.
        /// </summary>
        private bool _warnings;
        private string _description;
        /// <summary>
        /// Kept as a string, whereas Reseller holds its ResellerGuid as Guid?, so moving a value
        /// between the two needs an explicit parse or ToString.
        /// </summary>
        private string _resellerGUID;
        /// <summary>
        /// Like Warnings, a plain bool that reads false when the key is missing.
        /// </summary>
        private bool _hasVirtualProduct;
        private string _companyName;
        /// <summary>
        /// A non-nullable int, so it reads 0 when the key is absent.
        /// </summary>
        private int _multiId;
        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get => this._id; 
            set 
            {
                this._id = value; 
                // The value is written to the field before OnPropertyChanged runs, so code
                // reacting to the call reads the new value from the getter.
                this.OnPropertyChanged(nameof(this.Id)); 
            } 
        }

        [JsonProperty(PropertyName = "createId")]
        public int CreateId
        {
            get => this._createId; 
            set 
            {
                this._createId = value; 
                this.OnPropertyChanged(nameof(this.CreateId)); 
            } 
        }

        [JsonProperty(PropertyName = "createName")]
        public string CreateName
        {
            get => this._createName; 
            set 
            {
                this._createName = value; 
                this.OnPropertyChanged(nameof(this.CreateName)); 
            } 
        }

        /// <summary>
        /// Non-nullable, so an order without a contact reads 0 rather than null.
        /// </summary>
        [JsonProperty(PropertyName = "contactId")]
        public int ContactId
        {
            get => this._contactId; 
            set 
            {
                this._contactId = value; 
                this.OnPropertyChanged(nameof(this.ContactId)); 
            } 
        }

        [JsonProperty(PropertyName = "contactName")]
        public string ContactName
        {
            get => this._contactName; 
            set 
            {
                this._contactName = value; 
                this.OnPropertyChanged(nameof(this.ContactName)); 
            } 
        }

        [JsonProperty(PropertyName = "noOfLicenses")]
        public int? NoOfLicenses
        {
            get => this._noOfLicenses; 
            set 
            {
                this._noOfLicenses = value; 
                this.OnPropertyChanged(nameof(this.NoOfLicenses)); 
            } 
        }

        [JsonProperty(PropertyName = "licensesRemaining")]
        public int? LicensesRemaining
        {
            get => this._licensesRemaining; 
            set 
            {
                this._licensesRemaining = value; 
                this.OnPropertyChanged(nameof(this.LicensesRemaining)); 
            } 
        }

        [JsonProperty(PropertyName = "productsId")]
        public int? ProductsId
        {
            get => this._productsId; 
            set 
            {
                this._productsId = value; 
                this.OnPropertyChanged(nameof(this.ProductsId)); 
            } 
        }

        /// <summary>
        /// OrdersId and OrdersDetailId are plain ints, unlike ProductsId, so both read 0 if the
        /// JSON omits them.
        /// </summary>
        [JsonProperty(PropertyName = "ordersId")]
        public int OrdersId
        {
            get => this._ordersId; 
            set 
            {
                this._ordersId = value; 
                this.OnPropertyChanged(nameof(this.OrdersId)); 
            } 
        }

        [JsonProperty(PropertyName = "ordersDetailId")]
        public int OrdersDetailId
        {
            get => this._ordersDetailId; 
            set 
            {
                this._ordersDetailId = value; 
                this.OnPropertyChanged(nameof(this.OrdersDetailId)); 
            } 
        }

        /// <summary>
        /// A DateTime? with no DateTimeKind handling here, so how a zone offset in the JSON is
        /// treated depends on the serializer settings in use.
        /// </summary>
        [JsonProperty(PropertyName = "orderDate")]
        public DateTime? OrderDate
        {
            get => this._orderDate; 
            set 
            {
                this._orderDate = value; 
                this.OnPropertyChanged(nameof(this.OrderDate)); 
            } 
        }

        [JsonProperty(PropertyName = "processedDate")]
        public DateTime? ProcessedDate
        {
            get => this._processedDate; 
            set 
            {
                this._processedDate = value; 
                this.OnPropertyChanged(nameof(this.ProcessedDate)); 
            } 
        }

        [JsonProperty(PropertyName = "certificateProcessed")]
        public int? CertificateProcessed
        {
            get => this._certificateProcessed; 
            set 
            {
                this._certificateProcessed = value; 
                this.OnPropertyChanged(nameof(this.CertificateProcessed)); 
            } 
        }

        [JsonProperty(PropertyName = "vATAmount")]
        public decimal? VATAmount
        {
            get => this._vATAmount; 
            set 
            {
                this._vATAmount = value; 
                this.OnPropertyChanged(nameof(this.VATAmount)); 
            } 
        }

        [JsonProperty(PropertyName = "priceIncludingVAT")]
        public decimal? PriceIncludingVAT
        {
            get => this._priceIncludingVAT; 
            set 
            {
                this._priceIncludingVAT = value; 
                this.OnPropertyChanged(nameof(this.PriceIncludingVAT)); 
            } 
        }

        [JsonProperty(PropertyName = "priceMinusVAT")]
        public decimal? PriceMinusVAT
        {
            get => this._priceMinusVAT; 
            set 
            {
                this._priceMinusVAT = value; 
                this.OnPropertyChanged(nameof(this.PriceMinusVAT)); 
            } 
        }

        [JsonProperty(PropertyName = "expiryDate")]
        public DateTime? ExpiryDate
        {
            get => this._expiryDate; 
            set 
            {
                this._expiryDate = value; 
                this.OnPropertyChanged(nameof(this.ExpiryDate)); 
            } 
        }

        /// <summary>
        /// Product notes and Description are bound to separate keys, productNotes and description,
        /// and neither is filled from the other.
        /// </summary>
        [JsonProperty(PropertyName = "productNotes")]
        public string ProductNotes
        {
            get => this._productNotes; 
            set 
            {
                this._productNotes = value; 
                this.OnPropertyChanged(nameof(this.ProductNotes)); 
            } 
        }

        [JsonProperty(PropertyName = "pONumber")]
        public string PONumber
        {
            get => this._pONumber; 
            set 
            {
                this._pONumber = value; 
                this.OnPropertyChanged(nameof(this.PONumber)); 
            } 
        }

        [JsonProperty(PropertyName = "licensePriceBandId")]
        public int? LicensePriceBandId
        {
            get => this._licensePriceBandId; 
            set 
            {
                this._licensePriceBandId = value; 
                this.OnPropertyChanged(nameof(this.LicensePriceBandId)); 
            } 
        }

        [JsonProperty(PropertyName = "licenseTypeId")]
        public int? LicenseTypeId
        {
            get => this._licenseTypeId; 
            set 
            {
                this._licenseTypeId = value; 
                this.OnPropertyChanged(nameof(this.LicenseTypeId)); 
            } 
        }

        [JsonProperty(PropertyName = "itemActivatedDate")]
        public DateTime? ItemActivatedDate
        {
            get => this._itemActivatedDate; 
            set 
            {
                this._itemActivatedDate = value; 
                this.OnPropertyChanged(nameof(this.ItemActivatedDate)); 
            } 
        }

        [JsonProperty(PropertyName = "itemActivatedIP")]
        public string ItemActivatedIP
        {
            get => this._itemActivatedIP; 
            set 
            {
                this._itemActivatedIP = value; 
                this.OnPropertyChanged(nameof(this.ItemActivatedIP)); 
            } 
        }

        [JsonProperty(PropertyName = "itemActivated")]
        public DateTime? ItemActivated
        {
            get => this._itemActivated; 
            set 
            {
                this._itemActivated = value; 
                this.OnPropertyChanged(nameof(this.ItemActivated)); 
            } 
        }

        [JsonProperty(PropertyName = "itemKeyDate")]
        public DateTime? ItemKeyDate
        {
            get => this._itemKeyDate; 
            set 
            {
                this._itemKeyDate = value; 
                this.OnPropertyChanged(nameof(this.ItemKeyDate)); 
            } 
        }

        [JsonProperty(PropertyName = "itemKey")]
        public string ItemKey
        {
            get => this._itemKey; 
            set 
            {
                this._itemKey = value; 
                this.OnPropertyChanged(nameof(this.ItemKey)); 
            } 
        }

        [JsonProperty(PropertyName = "sourceId")]
        public int? SourceId
        {
            get => this._sourceId; 
            set 
            {
                this._sourceId = value; 
                this.OnPropertyChanged(nameof(this.SourceId)); 
            } 
        }

        /// <summary>
        /// SourceType is free text, so the class accepts any string paired with any SourceId.
        /// </summary>
        [JsonProperty(PropertyName = "sourceType")]
        public string SourceType
        {
            get => this._sourceType; 
            set 
            {
                this._sourceType = value; 
                this.OnPropertyChanged(nameof(this.SourceType)); 
            } 
        }

        [JsonProperty(PropertyName = "paymentId")]
        public int? PaymentId
        {
            get => this._paymentId; 
            set 
            {
                this._paymentId = value; 
                this.OnPropertyChanged(nameof(this.PaymentId)); 
            } 
        }

        /// <summary>
        /// PaymentType is likewise free text, with no fixed set of values enforced.
        /// </summary>
        [JsonProperty(PropertyName = "paymentType")]
        public string PaymentType
        {
            get => this._paymentType; 
            set 
            {
                this._paymentType = value; 
                this.OnPropertyChanged(nameof(this.PaymentType)); 
            } 
        }

        [JsonProperty(PropertyName = "paymentDate")]
        public DateTime? PaymentDate
        {
            get => this._paymentDate; 
            set 
            {
                this._paymentDate = value; 
                this.OnPropertyChanged(nameof(this.PaymentDate)); 
            } 
        }

        [JsonProperty(PropertyName = "warnings")]
        public bool Warnings
        {
            get => this._warnings; 
            set 
            {
                this._warnings = value; 
                this.OnPropertyChanged(nameof(this.Warnings)); 
            } 
        }

        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get => this._description; 
            set 
            {
                this._description = value; 
                this.OnPropertyChanged(nameof(this.Description)); 
            } 
        }

        [JsonProperty(PropertyName = "resellerGUID")]
        public string ResellerGUID
        {
            get => this._resellerGUID; 
            set 
            {
                this._resellerGUID = value; 
                this.OnPropertyChanged(nameof(this.ResellerGUID)); 
            } 
        }

        [JsonProperty(PropertyName = "hasVirtualProduct")]
        public bool HasVirtualProduct
        {
            get => this._hasVirtualProduct; 
            set 
            {
                this._hasVirtualProduct = value; 
                this.OnPropertyChanged(nameof(this.HasVirtualProduct)); 
            } 
        }
        
        /// <summary>
        /// The company name is stored as sent and is independent of ResellerGUID and ContactName.
        /// </summary>
        [JsonProperty(PropertyName = "companyName")]
        public string CompanyName
        {
            get => this._companyName;
            set
            {
                this._companyName = value;
                this.OnPropertyChanged(nameof(this.CompanyName));
            }
        }

        [JsonProperty(PropertyName = "multiId")]
        public int MultiId
        {
            get => this._multiId;
            set
            {
                this._multiId = value;
                // This setter passes a literal name instead of nameof like the rest, so a rename
                // of MultiId would need this string changed by hand to keep the reported name
                // right.
                this.OnPropertyChanged("MultiId");
            }
        }
    }
}
