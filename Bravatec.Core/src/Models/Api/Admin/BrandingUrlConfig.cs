/*
 * Ties a Url to an Id and a MultiId for JSON exchange, with a change notification on every
 * assignment.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class BrandingUrlConfig : NotifyChangedProperty
    {
        /// <summary>
        /// These are non-nullable ints, so a key missing from the JSON leaves them at zero.
        /// </summary>
        private int _id;
        private int _multiId;
        private string _url;

        /// <summary>
        /// Setters notify on every assignment, even when the same value is assigned again, so
        /// listeners can receive repeated events.
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("multiId")]
        public int MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged(nameof(MultiId));
            }
        }

        [JsonProperty("url")]
        public string Url
        {
            get => _url;
            set
            {
                _url = value;
                OnPropertyChanged(nameof(Url));
            }
        }
    }
}
