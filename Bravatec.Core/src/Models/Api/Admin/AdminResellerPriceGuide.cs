/*
 * Holds one reseller price-guide row: a product id and name, a price, and an integer range from
 * MinimumRange to MaximumRange. The row is tied to a reseller by a string GUID and identified by
 * ResellerPriceGuideId. Every setter writes its field and then calls OnPropertyChanged with the
 * matching property name. The JSON keys here are PascalCase and identical to the property names,
 * so serialized output uses exactly those keys.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminResellerPriceGuide : NotifyChangedProperty
    {
        private int _resellerPriceGuideId = default(int);
        private string _resellerGuid = default(string);
        private int _minimumRange = default(int);
        private int _maximumRange = default(int);
        private int _productId = default(int);
        /// <summary>
        /// Price is a decimal, so Newtonsoft reads a JSON number such as 12.50 into it without
        /// binary floating-point rounding.
        /// </summary>
        private decimal _price = default(decimal);
        private string _productName = default(string);


        [JsonProperty("ResellerPriceGuideId")]
        public int ResellerPriceGuideId
        {
            get { return _resellerPriceGuideId; }
            set
            {
                _resellerPriceGuideId = value;
                OnPropertyChanged("ResellerPriceGuideId");
            }
        }

        [JsonProperty("ResellerGuid")]
        public string ResellerGuid
        {
            get { return _resellerGuid; }
            set
            {
                _resellerGuid = value;
                OnPropertyChanged("ResellerGuid");
            }
        }

        /// <summary>
        /// Both range bounds start at 0 and are stored exactly as given. Nothing here checks that
        /// MinimumRange is not above MaximumRange.
        /// </summary>
        [JsonProperty("MinimumRange")]
        public int MinimumRange
        {
            get { return _minimumRange; }
            set
            {
                _minimumRange = value;
                OnPropertyChanged("MinimumRange");
            }
        }

        [JsonProperty("MaximumRange")]
        public int MaximumRange
        {
            get { return _maximumRange; }
            set
            {
                _maximumRange = value;
                OnPropertyChanged("MaximumRange");
            }
        }

        [JsonProperty("ProductId")]
        public int ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        [JsonProperty("Price")]
        public decimal Price
        {
            get { return _price; }
            set
            {
                _price = value;
                OnPropertyChanged("Price");
            }
        }

        [JsonProperty("ProductName")]
        public string ProductName
        {
            get { return _productName; }
            set
            {
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }
    }
}
