using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.News
{
    /// <summary>
    /// The news object
    /// </summary>
    public class News : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// Id is nullable and skipped when null, so an unsaved item is sent without an "id" field
        /// and the service can assign one.
        /// </summary>
        private long? _id;
        /// <summary>
        /// The news id
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set 
            { 
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private string _Title;
        /// <summary>
        /// The news title
        /// </summary>
        [JsonProperty("title")]
        public string Title
        {
            get { return _Title; }
            set 
            { 
                _Title = value;
                OnPropertyChanged("Title");
            }
        }
        private string _Type;
        /// <summary>
        /// The news type (e.g. image or video)
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get { return _Type; }
            set 
            { 
                _Type = value;
                OnPropertyChanged("Type");
            }
        }
        private string _Content;
        /// <summary>
        /// The news content (e.g. url of the image or the large text to display)
        /// </summary>
        [JsonProperty("content")]
        public string Content
        {
            get { return _Content; }
            set 
            { 
                _Content = value;
                OnPropertyChanged("Content");
            }
        }
        /// <summary>
        /// CreateDate is not nullable, so a missing "createDate" leaves DateTime.MinValue rather
        /// than null.
        /// </summary>
        private DateTime _createDate;
        /// <summary>
        /// The creation date of the news item
        /// </summary>
        [JsonProperty("createDate")]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set 
            { 
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        private string _author;
        /// <summary>
        /// The author of the news item
        /// </summary>
        [JsonProperty("author")]
        public string Author
        {
            get { return _author; }
            set 
            { 
                _author = value;
                OnPropertyChanged("Author");
            }
        }
        /// <summary>
        /// The JSON key is "seen" rather than a likes name, so renaming the key breaks the mapping
        /// with the service.
        /// </summary>
        private int _numberOfLikes;
        /// <summary>
        /// The number of likes on the news item 
        /// </summary>
        [JsonProperty("seen")]
        public int NumberOfLikes
        {
            get { return _numberOfLikes; }
            set 
            { 
                _numberOfLikes = value;
                OnPropertyChanged("NumberOfLikes");
            }
        }
        private int _numberOfRead;
        /// <summary>
        /// The number of reads of the news item
        /// </summary>
        [JsonProperty("numberOfRead")]
        public int NumberOfRead
        {
            get { return _numberOfRead; }
            set 
            { 
                _numberOfRead = value;
                OnPropertyChanged("NumberOfRead");
            }
        }
        /// <summary>
        /// Priority and Global are nullable and have no ignore handling, so when unset they are
        /// still written out as JSON null.
        /// </summary>
        private int? _priorityOrder;
        /// <summary>
        /// The priority order of the news item
        /// </summary>
        [JsonProperty("priority")]
        public int? PriorityOrder
        {
            get { return _priorityOrder; }
            set 
            { 
                _priorityOrder = value;
                OnPropertyChanged("PriorityOrder");
            }
        }
        private bool? _global;
        /// <summary>
        /// Flag showing this record is available across all sites
        /// </summary>
        [JsonProperty("global")]
        public bool? Global
        {
            get { return _global; }
            set 
            { 
                _global = value;
                OnPropertyChanged("Global");
            }
        }
    }
}
