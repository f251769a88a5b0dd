/*
 * Describes one course product line of an order. It holds the order and order-detail ids, the
 * creator, the product and its category, license counts and type, an expiry date and three
 * VAT-related prices. Newtonsoft.Json binds each property to the camel-case key in its
 * JsonProperty attribute, so C# names can change without altering the wire format. Each setter
 * stores its value and passes the name from nameof to the inherited OnPropertyChanged. It does so
 * on every assignment, including one that repeats the current value.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using Newtonsoft.Json;
    using System;

    public class AdminOrdersCourseDetail : NotifyChangedProperty
    {
        /// <summary>
        /// Non-nullable ids such as this one read 0 when the JSON omits them, which cannot be told
        /// apart from an explicit 0.
        /// </summary>
        private int _id;
        private int _createId;
        private string _createName;
        /// <summary>
        /// The license counts are nullable, so a missing count stays null rather than 0. The two
        /// counts are set independently, and nothing here keeps LicensesRemaining at or below
        /// NoOfLicenses.
        /// </summary>
        private int? _noOfLicenses;
        private int? _licensesRemaining;
        /// <summary>
        /// Nullable, unlike OrdersId and OrdersDetailId, so a line without a product id keeps null.
        /// </summary>
        private int? _productsId;
        private int _ordersId;
        private int _ordersDetailId;
        private string _productDescription;
        private string _category;
        /// <summary>
        /// The type id and its description text are stored side by side; neither is looked up from
        /// the other.
        /// </summary>
        private int? _licenseTypeId;
        private string _licenseTypeDesc;
        private DateTime? _expiryDate;
        /// <summary>
        /// The three amounts are kept as given and none is computed from the others. With
        /// PriceMinusVAT 100 and VATAmount 20, the class still holds whatever PriceIncludingVAT the
        /// JSON carried.
        /// </summary>
        private decimal? _vATAmount;
        private decimal? _priceIncludingVAT;
        private decimal? _priceMinusVAT;

        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get => this._id; 
            set 
            {
                this._id = value; 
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

        [JsonProperty(PropertyName = "productDescription")]
        public string ProductDescription
        {
            get => this._productDescription; 
            set 
            {
                this._productDescription = value; 
                this.OnPropertyChanged(nameof(this.ProductDescription)); 
            } 
        }

        [JsonProperty(PropertyName = "category")]
        public string Category
        {
            get => this._category; 
            set 
            {
                this._category = value; 
                this.OnPropertyChanged(nameof(this.Category)); 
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

        [JsonProperty(PropertyName = "licenseTypeDesc")]
        public string LicenseTypeDesc
        {
            get => this._licenseTypeDesc; 
            set 
            {
                this._licenseTypeDesc = value; 
                this.OnPropertyChanged(nameof(this.LicenseTypeDesc)); 
            } 
        }

        /// <summary>
        /// A null expiry date stays null; the class does not compare it with the current time.
        /// </summary>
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
        /// The JSON key keeps the lower-case v of vATAmount. A payload keyed VATAmount still binds
        /// when read, because Newtonsoft.Json compares names case-insensitively as a fallback.
        /// </summary>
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
    }
}
