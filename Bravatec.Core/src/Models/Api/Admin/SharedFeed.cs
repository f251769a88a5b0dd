/*
 * Holds two shapes of a shared-feed link: SharedFeed maps the keys "Feed_Id", "multiid" and
 * "companyName" with a notification call in each setter, and SharedFeedObject is a plain holder of
 * three Int32 ids.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class SharedFeed : NotifyChangedProperty
    {
        private long _Feed_Id;
        [JsonProperty("Feed_Id")]
        public long feed_Id
        {
            get { return _Feed_Id; }
            set { _Feed_Id = value; OnPropertyChanged(""); }
        }

        private long _MultiId;
        [JsonProperty("multiid", NullValueHandling = NullValueHandling.Ignore)]
        public long MultiId
        {
            get { return _MultiId; }
            set { _MultiId = value; OnPropertyChanged(""); }
        }

        private string _CompanyName;
        [JsonProperty("companyName", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; OnPropertyChanged(""); }
        }
    }

    /// <summary>
    /// Has no JsonProperty attributes, so its property names are used as they stand, and assigning
    /// a property calls no notification method.
    /// </summary>
    public class SharedFeedObject
    {
        public Int32 FeedId { get; set; }

        public Int32 MultiId { get; set; }

        public Int32 OriginMultiId { get; set; }
    }
}
