/*
 * Bundles a Models.Sql.Tables.News object with its News_Tag list into one JSON payload; the fully
 * qualified type is needed because a bare News inside this namespace resolves to the API News
 * class.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.News
{
    /// <summary>
    /// The class used to post a news item and associated tags
    /// </summary>
    public class NewsPost : NotifyChangedProperty
    {
        private Models.Sql.Tables.News _newsItem;
        [JsonProperty("newsItem")]
        public Models.Sql.Tables.News NewsItem
        {
            get { return _newsItem; }
            set
            {
                _newsItem = value;
                OnPropertyChanged("NewsItem");
            }
        }
        private List<News_Tag> _tags;
        [JsonProperty("tags")]
        public List<News_Tag> Tags
        {
            get { return _tags; }
            set
            {
                _tags = value;
                OnPropertyChanged("Tags");
            }
        }
    }
}
