/*
 * Pairs a brand id with a URL string under the brandId and url JSON keys, calling
 * OnPropertyChanged on each set.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SsoUrl : NotifyChangedProperty
    {
        private int _brandId;
        private string _url;

        [JsonProperty("brandId")]
        public int BrandId { get => _brandId; 
            set
            {
                _brandId = value;
                OnPropertyChanged("BrandId");
            }
        }

        /// <summary>
        /// The URL is stored as given, and nothing checks that it parses.
        /// </summary>
        [JsonProperty("url")]
        public string URL { get => _url; 
            set
            {
                _url = value;
                OnPropertyChanged("URL");
            }
        }
    }
}
