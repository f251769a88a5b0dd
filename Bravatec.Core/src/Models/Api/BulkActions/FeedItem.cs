/*
 * Bulk-action request whose payload is a FeedItemDetails object under the "details" key, next to
 * the members it inherits from Base.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.BulkActions
{
    public class FeedItem : Base
    {
        #region Private Fields
        private FeedItemDetails _details;
        #endregion
        #region Public Properties
        [JsonProperty("details")]
        public FeedItemDetails Details { get => _details; set { _details = value; OnPropertyChanged(nameof(Details)); } }
        #endregion
    }
}
