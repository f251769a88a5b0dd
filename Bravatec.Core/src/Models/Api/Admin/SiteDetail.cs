/*
 * Extends CompanyDetail with the owning company's id, mapped to the companyId JSON key and passed
 * to OnPropertyChanged on set.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SiteDetail : CompanyDetail
    {
        private int _companyId;

        [JsonProperty("companyId")]
        public int CompanyId { get => _companyId; 
            set
            {
                _companyId = value;
                OnPropertyChanged("CompanyId");
            }
        }
    }
}
