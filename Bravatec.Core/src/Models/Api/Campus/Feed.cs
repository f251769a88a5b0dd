/*
 * Carries one page of feed results as JSON: tags, a map of feed ids to strings, a list of new feed
 * ids, the items and a ResultsetSummary. Each setter raises OnPropertyChanged with the property
 * name.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus
{
    public class Feed : NotifyChangedProperty
    {
        #region "Variables"

        private List<string> _tags;
        private Dictionary<long, string> _feeds;
        private List<long> _newFeeds;
        private List<List.Item> _items;
        private ResultsetSummary _summary;
        #endregion

        public Feed() { }

        #region "Interface Methods"

        [JsonProperty("tags")]
        public List<string> Tags
        {
            get { return _tags; }
            set { _tags = value; OnPropertyChanged("Tags"); }
        }

        /// <summary>
        /// Json.NET writes dictionary keys as strings, so an entry 12 → "x" appears as "12": "x"
        /// and is parsed back to the long 12 on reading. A null map is left out of the output.
        /// </summary>
        [JsonProperty("feeds", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<long, string> Feeds
        {
            get { return _feeds; }  
            set { _feeds = value; OnPropertyChanged("Feeds"); } 
        }

        /// <summary>
        /// Left out of the JSON when null, unlike Tags, Items and Summary, which are written as
        /// null.
        /// </summary>
        [JsonProperty("newfeeds", NullValueHandling = NullValueHandling.Ignore)]
        public List<long> NewFeeds
        {
            get { return _newFeeds; }  
            set { _newFeeds = value; OnPropertyChanged("NewFeeds"); } 
        }

        [JsonProperty("items")]
        public List<List.Item> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); }
        }

        [JsonProperty("summary")]
        public ResultsetSummary Summary
        {
            get { return _summary; }
            set { _summary = value; OnPropertyChanged("Summary"); }
        }

        #endregion
    }
}
