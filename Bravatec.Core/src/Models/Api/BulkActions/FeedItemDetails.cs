/*
 * Content of a feed item: text and message strings, icon, channel and category ids, and an
 * optional priority, each setter raising OnPropertyChanged after it stores the value. The same
 * type is nested in FeedItem requests and in History.Notification records.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.BulkActions
{
    public class FeedItemDetails : NotifyChangedProperty
    {
        #region Private Fields
        /// <summary>
        /// Priority is the only nullable member; the three ids are plain longs, so an unset id
        /// holds 0 and is still serialized.
        /// </summary>
        private int? _priority;
        private long _icon_id;
        private long _channel_id;
        private long _category_id;
        private string _text;
        private string _message;
        #endregion
        #region Public Properties
        [JsonProperty("priority")]
        public int? Priority { get => _priority; set { _priority = value; OnPropertyChanged(nameof(Priority)); } }
        [JsonProperty("icon_id")]
        public long Icon_Id { get => _icon_id; set { _icon_id = value; OnPropertyChanged(nameof(Icon_Id)); } }
        [JsonProperty("channel_id")]
        public long Channel_Id { get => _channel_id; set { _channel_id = value; OnPropertyChanged(nameof(Channel_Id)); } }
        [JsonProperty("category_id")]
        public long Category_Id { get => _category_id; set { _category_id = value; OnPropertyChanged(nameof(Category_Id)); } }
        [JsonProperty("text")]
        public string Text { get => _text; set { _text = value; OnPropertyChanged(nameof(Text)); } }
        [JsonProperty("message")]
        public string Message { get => _message; set { _message = value; OnPropertyChanged(nameof(Message)); } }
        #endregion
    }
}
