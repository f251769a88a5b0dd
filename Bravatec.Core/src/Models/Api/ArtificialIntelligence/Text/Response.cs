/*
 * Holds text returned by the API, plus how many requests remain when that count is sent, raising
 * OnPropertyChanged on each change so listeners are notified.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Text
{
    public class Response : NotifyChangedProperty
    {
        #region Private Property

        private string _content;
        private int? _requestRemaining;
        #endregion

        #region Public Properties
        [JsonProperty("content")]
        public string Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
        /// <summary>
        /// A null count is omitted when serializing, and a missing field leaves this null, so null
        /// means no count was given.
        /// </summary>
        [JsonProperty("requestRemaining", NullValueHandling = NullValueHandling.Ignore)]
        public int? RequestRemaining
        {
            get => _requestRemaining;
            set
            {
                _requestRemaining = value;
                OnPropertyChanged(nameof(RequestRemaining));
            }
        }
        #endregion
    }
}
