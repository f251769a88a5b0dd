using System;

using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    /// <summary>
    /// This is one activity-centre feed entry. Every property is written on output, including nulls
    /// and false values.
    /// </summary>
    public class Feed : NotifyChangedProperty, Interfaces.Api.IItem
    {

        private long? _id;
        /// <summary>
        /// A unique integer representation of a 'feed' notification
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _path;
        /// <summary>
        /// The path of the 'feed' notification
        /// </summary>
        [JsonProperty("path")]
        public string Path
        {
            get { return _path; }
            set 
            {
                _path = value;
                OnPropertyChanged("Path");
            }
        }

        private string _text;
        /// <summary>
        /// The text of the 'feed' notification
        /// </summary>
        [JsonProperty("text")]
        public string Text
        {
            get { return _text; }
            set 
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        private string _detail;
        /// <summary>
        /// The detailed text of the 'feed' notification
        /// </summary>
        [JsonProperty("detail")]
        public string Detail
        {
            get { return _detail; }
            set 
            {
                _detail = value;
                OnPropertyChanged("Detail");
            }
        }

        private string _channel;
        /// <summary>
        /// The channel this 'feed' notification was sent though
        /// </summary>
        [JsonProperty("channel")]
        public string Channel
        {
            get { return _channel; }
            set 
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        private string _category;
        /// <summary>
        /// The category this 'feed' notification has been allocated
        /// </summary>
        [JsonProperty("category")]
        public string Category
        {
            get { return _category; }
            set 
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        private string _action;
        /// <summary>
        /// The action the 'feed' notification represents 
        /// </summary>
        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set 
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }

        /// <summary>
        /// Seen and Acknowledged are plain bools, so a payload without them reads back as false.
        /// </summary>
        private bool _seen;
        /// <summary>
        /// Has this 'feed' notification been seen 
        /// </summary>
        [JsonProperty("seen")]
        public bool Seen
        {
            get { return _seen; }
            set 
            {
                _seen = value;
                OnPropertyChanged("Seen");
            }
        }

        private bool _acknowledged;
        /// <summary>
        /// Has this 'feed' notification been acknowledged 
        /// </summary>
        [JsonProperty("acknowledged")]
        public bool Acknowledged
        {
            get { return _acknowledged; }
            set 
            {
                _acknowledged = value;
                OnPropertyChanged("Acknowledged");
            }
        }
        
        /// <summary>
        /// This is non-nullable, so a missing "utccreatedate" key reads back as DateTime.MinValue
        /// rather than null.
        /// </summary>
        private DateTime _utc_Create_Date;
        /// <summary>
        /// The UTC date the notification was sent
        /// </summary>
        [JsonProperty("utccreatedate")]
        public DateTime Utc_Create_Date
        {
            get { return _utc_Create_Date; }
            set 
            {
                // The value is stored as received. Its Kind comes from how the serializer parses
                // the JSON text.
                _utc_Create_Date = value;
                OnPropertyChanged("Utc_Create_Date");
            }
        }
    }
}
