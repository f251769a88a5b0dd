/*
 * Holds a company's name, town, county, post code, telephone, email and active flag as read from
 * or written to JSON. A JsonProperty attribute fixes the JSON key for each property. Every setter
 * stores the value and then calls OnPropertyChanged with the property's name, which is inherited
 * through Base.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    /// <summary>
    /// SiteSummary derives from this class, so every key and setter here also applies to site rows.
    /// </summary>
    public class CompanySummary : Base
    {
        private string _name;
        private string _town;
        private string _county;
        private string _postCode;
        private string _telephone;
        private string _email;
        private bool _active;

        [JsonProperty("name")]
        public string Name
        {
            // There is no equality check, so assigning the same value again still calls
            // OnPropertyChanged.
            get => _name; set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        [JsonProperty("town")]
        public string Town
        {
            get => _town; set
            {
                _town = value;
                OnPropertyChanged("Town");
            }
        }
        [JsonProperty("county")]
        public string County
        {
            get => _county; set
            {
                _county = value;
                OnPropertyChanged("County");
            }
        }
        [JsonProperty("postCode")]
        public string PostCode
        {
            get => _postCode; set
            {
                _postCode = value;
                OnPropertyChanged("PostCode");
            }
        }
        [JsonProperty("telephone")]
        public string Telephone
        {
            get => _telephone; set
            {
                _telephone = value;
                OnPropertyChanged("Telephone");
            }
        }
        [JsonProperty("email")]
        public string Email
        {
            get => _email; set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }
        /// <summary>
        /// A missing active key leaves false, and there is no separate unknown state.
        /// </summary>
        [JsonProperty("active")]
        public bool Active
        {
            get => _active; set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
