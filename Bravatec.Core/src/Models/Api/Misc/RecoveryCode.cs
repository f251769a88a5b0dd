/*
 * Groups Multiuserid, a phone number, Code and an email into one JSON object; unlike Book,
 * Membership and UrlPolicy it implements no IItem interface and has no nullable id. Each setter
 * stores the value and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Misc
{
    public class RecoveryCode : NotifyChangedProperty
    {
        /// <summary>
        /// A plain int, so 0 is the default and is dropped from serialized JSON; an object whose
        /// Multiuserid is 0 carries no multiuserid key at all.
        /// </summary>
        private int _multiuserid;
        [JsonProperty("multiuserid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Multiuserid
        {
            get { return _multiuserid; }
            set
            {
                _multiuserid = value;
                OnPropertyChanged("Multiuserid");
            }
        }
        private string _phoneNumber;
        [JsonProperty("phoneNumber", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }
        private string _code;
        [JsonProperty("code", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Code
        {
            get { return _code; }
            set
            {
                _code = value;
                OnPropertyChanged("Code");
            }
        }
        private string _email;
        [JsonProperty("email", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

    }
}
