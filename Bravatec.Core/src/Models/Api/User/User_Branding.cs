using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// Company branding strings, each left out of the JSON when null.
    /// </summary>
    public class User_Branding : NotifyChangedProperty
    {
        private string _companyIcon;
        /// <summary>
        /// The icon url of the company this user belongs to
        /// </summary>
        [JsonProperty("companyIcon", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyIcon
        {
            get { return _companyIcon; }
            set 
            {
                _companyIcon = value;
                OnPropertyChanged("CompanyIcon");
            }
        }

        private string _companyUrl;
        /// <summary>
        /// The base url of the company this user belongs to
        /// </summary>
        [JsonProperty("companyUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyUrl
        {
            get { return _companyUrl; }
            set 
            {
                _companyUrl = value;
                OnPropertyChanged("CompanyUrl");
            }
        }
    }
}
