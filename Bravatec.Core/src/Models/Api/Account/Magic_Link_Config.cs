/*
 * Holds a user id, a return URL and a verification code as a JSON model whose setters store the
 * value and then call OnPropertyChanged with the property's name.
 */
using Bravatec.Core.Models;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Account
{
    public class Magic_Link_Config : NotifyChangedProperty
    {

        private long _userId;
        /// <summary>
        /// userId is a non-nullable long, so NullValueHandling.Ignore never drops it, and an unset
        /// id is written as 0.
        /// </summary>
        [JsonProperty("userId", NullValueHandling = NullValueHandling.Ignore)]
        public long userId { get => _userId; set { _userId = value; OnPropertyChanged("userId"); } }

        private string _targetUrl;
        [JsonProperty("returnUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string returnUrl { get => _targetUrl; set { _targetUrl = value; OnPropertyChanged("returnUrl"); } }

        private string _verificationCode;
        [JsonProperty("verificationCode", NullValueHandling = NullValueHandling.Ignore)]
        public string verificationCode { get => _verificationCode; set { _verificationCode = value; OnPropertyChanged("verificationCode"); } }
    }
}
