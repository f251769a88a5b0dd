/*
 * Carries a multi user id, a multi id and a company name. Newtonsoft.Json writes them under the
 * camel-case keys multiUserId, multiId and companyName, while each setter stores its value and
 * then calls OnPropertyChanged with the Pascal-case property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Favourite : NotifyChangedProperty
    {
        private int _multiUserId;
        private int _multiId;
        private string _companyName;

        [JsonProperty("multiUserId")]
        public int MultiUserId
        {
            get => _multiUserId; 
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("multiId")]
        public int MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("companyName")]
        public string CompanyName
        {
            get => _companyName;
            set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
    }
}
