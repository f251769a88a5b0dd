/*
 * Holds a store's outlet name, address, owning Bravatec user id, ePOS brand id and default-store
 * flag for JSON exchange through Newtonsoft.Json. Unlike the address model, it derives from
 * NotifyChangedProperty rather than Base and has no Id or phone number. Each setter assigns its
 * field and then calls OnPropertyChanged with a string literal, so the compiler does not tie the
 * notified name to the property.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.RestauranTrak
{
    public class StoreRegistration : NotifyChangedProperty
    {
        private long _bravatecUserId;
        private string _outletName;
        private string _addressLine1;
        private string _addressLine2;
        private string _city;
        private string _state;
        private string _zipCode;
        private int _ePOSBrandId;
        private int _isDefaultStore;

        /// <summary>
        /// Serialization writes this key as "BravatecUserId" exactly, in PascalCase, unlike the
        /// lower-camel keys of the other properties in this type.
        /// </summary>
        [JsonProperty("BravatecUserId")]
        public long BravatecUserId
        {
            get => _bravatecUserId;
            set
            {
                _bravatecUserId = value;
                // Renaming the property does not update this literal, so the notified name would
                // then stop matching the property.
                OnPropertyChanged("BravatecUserId");
            }
        }

        [JsonProperty("outletName")]
        public string OutletName
        {
            get => _outletName;
            set
            {
                _outletName = value;
                OnPropertyChanged("OutletName");
            }
        }

        [JsonProperty("addressLine1")]
        public string AddressLine1
        {
            get => _addressLine1;
            set
            {
                _addressLine1 = value;
                OnPropertyChanged("AddressLine1");
            }
        }

        [JsonProperty("addressLine2")]
        public string AddressLine2
        {
            get => _addressLine2;
            set
            {
                _addressLine2 = value;
                OnPropertyChanged("AddressLine2");
            }
        }

        [JsonProperty("city")]
        public string City
        {
            get => _city;
            set
            {
                _city = value;
                OnPropertyChanged("City");
            }
        }

        [JsonProperty("state")]
        public string State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged("State");
            }
        }

        [JsonProperty("zipCode")]
        public string ZipCode
        {
            get => _zipCode;
            set
            {
                _zipCode = value;
                OnPropertyChanged("ZipCode");
            }
        }

        [JsonProperty("ePOSBrandId")]
        public int EPOSBrandId
        {
            get => _ePOSBrandId;
            set
            {
                _ePOSBrandId = value;
                OnPropertyChanged("EPOSBrandId");
            }
        }

        /// <summary>
        /// This is an int, not a bool, so the JSON carries a number, and the code does not restrict
        /// it to 0 or 1.
        /// </summary>
        [JsonProperty("isDefaultStore")]
        public int IsDefaultStore
        {
            get => _isDefaultStore;
            set
            {
                _isDefaultStore = value;
                OnPropertyChanged("IsDefaultStore");
            }
        }
    }
}
