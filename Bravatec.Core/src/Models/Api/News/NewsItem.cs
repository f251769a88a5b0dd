/*
 * Carries one news entry for JSON exchange: author, dates, text and media content, counters,
 * several flags held as ints, and its tags as News_Tag objects. The setters store the value in a
 * backing field, and all but Tags then call OnPropertyChanged with the property name. None of the
 * JsonProperty attributes sets DefaultValueHandling, so whether zeros and nulls are written
 * follows the serializer's own settings rather than being dropped per property as in the Licence
 * and Misc models.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.News
{
    public class NewsItem : NotifyChangedProperty
    {
        /// <summary>
        /// An int, while News.Id and News_Tag.Id are long; a JSON id above int.MaxValue
        /// (2147483647) cannot be stored here.
        /// </summary>
        private int _newsId;
        [JsonProperty("newsId")]
        public int NewsId 
        {
            get { return _newsId; }
            set
            {
                _newsId = value;
                OnPropertyChanged("NewsId");
            }
        }

        private string _author;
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
        /// Kept as raw text, not parsed into a DateTime like CreateDate, so its format is whatever
        /// the JSON supplied and any comparison on it is textual.
        /// </summary>
        private string _publishDate;
        [JsonProperty("publishDate")]
        public string PublishDate
        {
            get { return _publishDate; }
            set
            {
                _publishDate = value;
                OnPropertyChanged("PublishDate");
            }
        }
               
        private string _title;
        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }
               
        private string _mediaContent;
        [JsonProperty("mediaContent")]
        public string MediaContent
        {
            get { return _mediaContent; }
            set
            {
                _mediaContent = value;
                OnPropertyChanged("MediaContent");
            }
        }
               
        private string _textContent;
        [JsonProperty("textContent")]
        public string TextContent
        {
            get { return _textContent; }
            set
            {
                _textContent = value;
                OnPropertyChanged("TextContent");
            }
        }
               
        private int _noOfLikes;
        [JsonProperty("noOfLikes")]
        public int NoOfLikes
        {
            get { return _noOfLikes; }
            set
            {
                _noOfLikes = value;
                OnPropertyChanged("NoOfLikes");
            }
        }
               
        private int _noOfComments;
        [JsonProperty("noOfComments")]
        public int NoOfComments
        {
            get { return _noOfComments; }
            set
            {
                _noOfComments = value;
                OnPropertyChanged("NoOfComments");
            }
        }
               
        /// <summary>
        /// An int rather than a bool; the class attaches no meaning to particular values, so
        /// callers decide how to read it, and HasRead follows the same pattern.
        /// </summary>
        private int _hasLiked;
        [JsonProperty("hasLiked")]
        public int HasLiked
        {
            get { return _hasLiked; }
            set
            {
                _hasLiked = value;
                OnPropertyChanged("HasLiked");
            }
        }
               
        private string _newsType;
        [JsonProperty("newsType")]
        public string NewsType
        {
            get { return _newsType; }
            set
            {
                _newsType = value;
                OnPropertyChanged("NewsType");
            }
        }
               
        private string _caption;
        [JsonProperty("caption")]
        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }
               
        /// <summary>
        /// Non-nullable, so a JSON object without createDate leaves DateTime.MinValue here.
        /// </summary>
        private DateTime _createDate;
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
               
        private int _hasRead;
        [JsonProperty("hasRead")]
        public int HasRead
        {
            get { return _hasRead; }
            set
            {
                _hasRead = value;
                OnPropertyChanged("HasRead");
            }
        }
               
        /// <summary>
        /// Nullable, so a missing or null priority stays null and can be told apart from 0; Order,
        /// by contrast, is a plain int and defaults to 0.
        /// </summary>
        private int? _priority;
        [JsonProperty("priority")]
        public int? Priority
        {
            get { return _priority; }
            set
            {
                _priority = value;
                OnPropertyChanged("Priority");
            }
        }
               
        /// <summary>
        /// An int? where HasLiked and HasRead are plain int, so this flag alone stays null when the
        /// JSON leaves it out.
        /// </summary>
        private int? _allowComments;
        [JsonProperty("allowComments")]
        public int? AllowComments
        {
            get { return _allowComments; }
            set
            {
                _allowComments = value;
                OnPropertyChanged("AllowComments");
            }
        }
               
        private int _order;
        [JsonProperty("order")]
        public int Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged("Order");
            }
        }
               
        /// <summary>
        /// An int here while News_Tag.Create_Id is a long, so copying a value across between them
        /// needs a cast from long.
        /// </summary>
        private int _createId;
        [JsonProperty("createId")]
        public int CreateId
        {
            get { return _createId; }
            set
            {
                _createId = value;
                OnPropertyChanged("CreateId");
            }
        }
               
        private string _position;
        [JsonProperty("position")]
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }
               
        private string _site;
        [JsonProperty("site")]
        public string Site
        {
            get { return _site; }
            set
            {
                _site = value;
                OnPropertyChanged("Site");
            }
        }
               
        /// <summary>
        /// Each entry is a full News_Tag object; a missing tags key leaves the list null, so
        /// callers must check for null before iterating.
        /// </summary>
        private List<News_Tag> _tags;
        [JsonProperty("tags")]
        public List<News_Tag> Tags
        {
            get { return _tags; }
            set
            {
                _tags = value;
            }
        }
    }
}
