using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// A branding, as looked up by the address of the site it belongs to.
    /// </summary>
    public class Branding : NotifyChangedProperty
    {
        private int? _brandingId;

        [JsonProperty("brandingid")]
        public int? BrandingId
        {
            get => _brandingId;
            set
            {
                _brandingId = value;
                OnPropertyChanged("BrandingId");
            }
        }
    }
}
