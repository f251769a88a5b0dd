/*
 * Carries book details for JSON exchange, including a nullable publication date and a price list
 * keyed by price type. Each setter writes its backing field and then calls OnPropertyChanged with
 * the property name. DefaultValueHandling.Ignore on every property means serialization omits nulls
 * and, for the one non-nullable member, a VAT of 0.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Misc
{
    public class Book : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _bookTitle;
        [JsonProperty("bookTitle", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string BookTitle
        {
            get { return _bookTitle; }
            set
            {
                _bookTitle = value;
                OnPropertyChanged("BookTitle");
            }
        }
        private string _bookCategory;
        [JsonProperty("bookCategory", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string BookCategory
        {
            get { return _bookCategory; }
            set
            {
                _bookCategory = value;
                OnPropertyChanged("BookCategory");
            }
        }
        private string _bookAuthor;
        [JsonProperty("bookAuthor", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string BookAuthor
        {
            get { return _bookAuthor; }
            set
            {
                _bookAuthor = value;
                OnPropertyChanged("BookAuthor");
            }
        }
        private DateTime? _pubDate;
        [JsonProperty("pubDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? PubDate
        {
            get { return _pubDate; }
            set
            {
                _pubDate = value;
                OnPropertyChanged("PubDate");
            }
        }
        /// <summary>
        /// The wire key is "booKisbn" with exactly that casing, and that is the key written on
        /// serialization even though the property is named BookISBN.
        /// </summary>
        private string _booKisbn;
        [JsonProperty("booKisbn", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string BookISBN
        {
            get { return _booKisbn; }
            set
            {
                _booKisbn = value;
                OnPropertyChanged("BookISBN");
            }
        }
        /// <summary>
        /// A list of pairs rather than a dictionary, so the same PriceType may appear more than
        /// once and the order of entries is kept; a null list is omitted, but an empty one is
        /// written as [].
        /// </summary>
        private List<KeyValuePair<Enums.Api.PriceType, decimal>> _priceList;
        [JsonProperty("pricelist", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<KeyValuePair<Enums.Api.PriceType, decimal>> PriceList
        {
            get { return _priceList; }
            set
            {
                _priceList = value;
                OnPropertyChanged("PriceList");
            }
        }
        /// <summary>
        /// A plain decimal, so a VAT of 0 cannot be told apart from an unset one and is left out of
        /// serialized JSON, while a VAT of 20 is written as a number under "vat".
        /// </summary>
        private decimal _vat;
        [JsonProperty("vat", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal VAT
        {
            get { return _vat; }
            set
            {
                _vat = value;
                OnPropertyChanged("VAT");
            }
        }
    }
}
