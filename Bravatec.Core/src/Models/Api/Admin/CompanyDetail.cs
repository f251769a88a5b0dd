/*
 * Extends CompanySummary with three address lines, a fax number, a domain and an external
 * reference, all strings mapped to camelCase JSON keys. Each setter stores its value and then
 * calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class CompanyDetail : CompanySummary
    {
        /// <summary>
        /// All six strings start null, and a key missing from the JSON leaves its property null
        /// rather than empty. Formatting an address from Address1 to Address3 must therefore cope
        /// with nulls.
        /// </summary>
        private string _address1 = default(string);
        private string _address2 = default(string);
        private string _address3 = default(string);
        private string _fax = default(string);
        private string _domain = default(string);
        private string _externalReference = default(string);

        [JsonProperty("address1")]
        public string Address1
        {
            get { return _address1; }
            set
            {
                _address1 = value;
                OnPropertyChanged("Address1");
            }
        }

        [JsonProperty("address2")]
        public string Address2
        {
            get { return _address2; }
            set
            {
                _address2 = value;
                OnPropertyChanged("Address2");
            }
        }

        [JsonProperty("address3")]
        public string Address3
        {
            get { return _address3; }
            set
            {
                _address3 = value;
                OnPropertyChanged("Address3");
            }
        }

        [JsonProperty("fax")]
        public string Fax
        {
            get { return _fax; }
            set
            {
                _fax = value;
                OnPropertyChanged("Fax");
            }
        }

        [JsonProperty("domain")]
        public string Domain
        {
            get { return _domain; }
            set
            {
                _domain = value;
                OnPropertyChanged("Domain");
            }
        }

        /// <summary>
        /// ExternalReference is stored as an opaque string; nothing here parses or checks it.
        /// </summary>
        [JsonProperty("externalReference")]
        public string ExternalReference
        {
            get { return _externalReference; }
            set
            {
                _externalReference = value;
                OnPropertyChanged("ExternalReference");
            }
        }
    }
}
