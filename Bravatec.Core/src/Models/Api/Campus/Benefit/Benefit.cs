/*
 * Models benefit data for the campus API. A Provider groups IBenefitObject items, of which Voucher
 * is the implementation shown. A Voucher can carry one Code and a list of Discounts, and a Code
 * can point to one Discount. Every setter stores its value and raises OnPropertyChanged, and
 * Json.NET attributes fix the lowercase JSON keys. Most properties use
 * DefaultValueHandling.Ignore, so null strings, lists, objects and dates are left out of
 * serialized output. Provider.Order and Provider.Items are written even when zero or null.
 */
using Bravatec.Core.Interfaces.Api.Campus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Benefit
{
    public class Provider : NotifyChangedProperty
    {
        #region Private Properties

        private long? _id;
        private string _name;
        private string _category;
        private int _order;
        private List<IBenefitObject> _items;

        #endregion
        #region Public Properties

        /// <summary>
        /// Nullable, so a provider with no id is omitted from the JSON instead of being written as
        /// 0.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [JsonProperty("category", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Category
        {
            get => _category;
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        /// <summary>
        /// No DefaultValueHandling is set here, so an Order of 0 is still written as "order":0. Id
        /// and Name, by contrast, disappear when unset.
        /// </summary>
        [JsonProperty("order")]
        public int Order
        {
            get => _order;
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }
        /// <summary>
        /// Typed as the interface so that different benefit kinds can share one list; Voucher is
        /// one implementer.
        /// </summary>
        [JsonProperty("items")]
        public List<IBenefitObject> Items
        {
            get => _items;
            set { _items = value; OnPropertyChanged(nameof(Items)); }
        }
        #endregion
    }
    public class Voucher : NotifyChangedProperty, IBenefitObject
    {
        #region Private Properties
        
        /// <summary>
        /// Declared dynamic, so any identifier shape can be stored. Its runtime type depends on
        /// what is assigned or deserialized, and member access on it is bound only at run time.
        /// </summary>
        private dynamic _uniqueIdentifier;
        private string _name;
        private string _description;
        private string _termsAndConditions;
        private string _category;
        private Code _code;
        private List<Discount> _discounts;
        private DateTime? _live;
        private DateTime? _expires;

        #endregion

        #region Public Properties
        [JsonProperty("uniqueidentifier", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public dynamic UniqueIdentifier
        {
            get => _uniqueIdentifier;
            set
            {
                _uniqueIdentifier = value;
                // The name is passed as a string literal, so renaming this property means updating
                // the string by hand, unlike the nameof calls elsewhere.
                OnPropertyChanged("UniqueIdentifier");
            }
        }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        [JsonProperty("termsandconditions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TermsAndConditions
        {
            get => _termsAndConditions;
            set
            {
                _termsAndConditions = value;
                OnPropertyChanged(nameof(TermsAndConditions));
            }
        }
        [JsonProperty("category", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Category
        {
            get => _category;
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }
        /// <summary>
        /// Serialized under the key "codes" even though it holds a single Code object, so JSON on
        /// both sides must use that key.
        /// </summary>
        [JsonProperty("codes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Code Code
        {
            get => _code;
            set
            {
                _code = value;
                OnPropertyChanged(nameof(Code));
            }
        }
        [JsonProperty("discounts", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Discount> Discounts
        {
            get => _discounts;
            set
            {
                _discounts = value;
                OnPropertyChanged(nameof(Discounts));
            }
        }
        /// <summary>
        /// Live and Expires are nullable. With DefaultValueHandling.Ignore, a null date is dropped
        /// from the JSON rather than written as null.
        /// </summary>
        [JsonProperty("live", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Live
        {
            get => _live;
            set
            {
                _live = value;
                OnPropertyChanged(nameof(Live));
            }
        }
        [JsonProperty("expires", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? Expires
        {
            get => _expires;
            set
            {
                _expires = value;
                OnPropertyChanged(nameof(Expires));
            }
        }
        #endregion
    }
    /// <summary>
    /// Holds one code value, its Qr string and an optional Discount. The change events use string
    /// literals that must match each property name.
    /// </summary>
    public class Code : NotifyChangedProperty
    {
        #region Private Properties
        
        private string _value;
        private string _qr;
        private Discount _discount;

        #endregion
        #region Public Properties
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        [JsonProperty("qr", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Qr
        {
            get => _qr;
            set
            {
                _qr = value;
                OnPropertyChanged("Qr");
            }
        }
        [JsonProperty("discount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Discount Discount
        {
            get => _discount;
            set
            {
                _discount = value;
                OnPropertyChanged("Discount");
            }
        }
        #endregion
    }
    public class Discount : NotifyChangedProperty
    {
        #region Private Properties

        /// <summary>
        /// Stored as object but exposed through a dynamic property, so any numeric or text amount
        /// fits. Callers get late-bound access to it.
        /// </summary>
        private object _value;
        private DiscountType _type;
        private string _termsAndConditions;

        #endregion
        #region Public Properties
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public dynamic Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DiscountType Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        [JsonProperty("termsandconditions", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TermsAndConditions
        {
            get => _termsAndConditions;
            set
            {
                _termsAndConditions = value;
                OnPropertyChanged("TermsAndConditions");
            }
        }
        #endregion
    }
}
