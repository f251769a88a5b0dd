/*
 * Adds a company name to CompanySummary. With no JsonProperty attribute, Json.NET uses the member
 * name CompanyName as the key.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SiteSummary : CompanySummary
    {
        private string _companyName;
        public string CompanyName
        {
            get => _companyName; set
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }
    }
}
