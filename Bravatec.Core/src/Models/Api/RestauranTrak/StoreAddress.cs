/*
 * Describes a store's postal address and phone number as exchanged in JSON, keyed by a long Id. It
 * derives from Base like the neighbouring models. Each setter assigns its field and then calls
 * OnPropertyChanged with nameof the property, so renaming a property keeps the notified name in
 * step. Nothing here validates or normalizes a value: empty strings, nulls, and any ZipCode or
 * PhoneNumber format pass through as given.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.RestauranTrak
{
    public class StoreAddress : Base
    {
        /// <summary>
        /// Held as a long, so ids beyond the int range used by User.RestauranTrakUserId still fit.
        /// </summary>
        private long _id;
        private string _outletName;
        private string _addressLine1;
        private string _addressLine2;
        private string _city;
        private string _state;
        private string _zipCode;
        private string _phoneNumber;

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("outletName")]
        public string OutletName
        {
            get => _outletName;
            set
            {
                _outletName = value;
                OnPropertyChanged(nameof(OutletName));
            }
        }

        [JsonProperty("addressLine1")]
        public string AddressLine1
        {
            get => _addressLine1;
            set
            {
                _addressLine1 = value;
                OnPropertyChanged(nameof(AddressLine1));
            }
        }

        [JsonProperty("addressLine2")]
        public string AddressLine2
        {
            get => _addressLine2;
            set
            {
                _addressLine2 = value;
                OnPropertyChanged(nameof(AddressLine2));
            }
        }

        [JsonProperty("city")]
        public string City
        {
            get => _city;
            set
            {
                _city = value;
                OnPropertyChanged(nameof(City));
            }
        }

        /// <summary>
        /// State here is a plain string rather than the State model class in the same namespace, so
        /// the state code arrives as a bare value, not a nested object.
        /// </summary>
        [JsonProperty("state")]
        public string State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }


        [JsonProperty("zipCode")]
        public string ZipCode
        {
            get => _zipCode;
            set
            {
                _zipCode = value;
                OnPropertyChanged(nameof(ZipCode));
            }
        }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                _phoneNumber = value;
                OnPropertyChanged(nameof(PhoneNumber));
            }
        }
    }
}
