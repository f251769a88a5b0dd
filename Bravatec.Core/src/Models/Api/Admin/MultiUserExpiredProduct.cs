/*
 * JSON model of one expired product entry. It holds link ids, a product name, an IdText string, a
 * required expiry date and an optional certificate date. Keys are all lowercase except
 * multiUserproductsid. Setters assign and then call the inherited OnPropertyChanged.
 */
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class MultiUserExpiredProduct : NotifyChangedProperty
    {
        /// <summary>
        /// Ids are int here, whereas ProductId on Import_TrainingRecord is long?, so values above
        /// int.MaxValue won't fit this model.
        /// </summary>
        private int _multiUserProductsId;
        private int _productId;
        private string _product;
        private int _ordersId;
        private string _idText;
        /// <summary>
        /// ExpiryDate is non-nullable, so a missing key gives DateTime.MinValue. CertificateDate is
        /// nullable and stays null when absent.
        /// </summary>
        private DateTime _expiryDate;
        private DateTime? _certificateDate;

        /// <summary>
        /// The key is multiUserproductsid, in mixed case. Newtonsoft matches it ignoring case on
        /// read but writes this exact spelling.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("multiUserproductsid")]
        public int MultiUserProductsId
        {
            get => _multiUserProductsId;
            set
            {
                _multiUserProductsId = value;
                OnPropertyChanged(nameof(MultiUserProductsId));
            }
        }
        [Newtonsoft.Json.JsonProperty("productid")]
        public int ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                OnPropertyChanged(nameof(ProductId));
            }
        }
        [Newtonsoft.Json.JsonProperty("product")]
        public string Product
        {
            get => _product;
            set
            {
                _product = value;
                OnPropertyChanged(nameof(Product));
            }
        }
        [Newtonsoft.Json.JsonProperty("ordersid")]
        public int OrdersId
        {
            get => _ordersId;
            set
            {
                _ordersId = value;
                OnPropertyChanged(nameof(OrdersId));
            }
        }
        /// <summary>
        /// IdText is a string kept apart from the numeric ids, and no conversion between them
        /// happens here.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("idtext")]
        public string IdText
        {
            get => _idText;
            set
            {
                _idText = value;
                OnPropertyChanged(nameof(IdText));
            }
        }
        [Newtonsoft.Json.JsonProperty("expirydate")]
        public DateTime ExpiryDate
        {
            get => _expiryDate;
            set
            {
                _expiryDate = value;
                OnPropertyChanged(nameof(ExpiryDate));
            }
        }
        [Newtonsoft.Json.JsonProperty("certificatedate")]
        public DateTime? CertificateDate
        {
            get => _certificateDate;
            set
            {
                _certificateDate = value;
                OnPropertyChanged(nameof(CertificateDate));
            }
        }
    }
}
