/*
 * Holds one news item's values in fields behind properties, each tagged with the lowercase JSON
 * key that Newtonsoft.Json reads and writes for it. Every setter stores the value first and then
 * passes the property's own name to OnPropertyChanged from NotifyChangedProperty, so code reacting
 * to that call reads the new value. Setters never compare against the old value, so assigning the
 * same value again still calls OnPropertyChanged, and so does each property filled during
 * deserialization.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class News : NotifyChangedProperty
    {
		#region Fields
		/// <summary>
		/// NewsId, MultiId, CreateId and CreateDate are non-nullable, so a JSON object missing
		/// these keys leaves them at 0 or DateTime.MinValue instead of null.
		/// </summary>
		private int _newsId;
		private int _multiId;
		private int _createId;
		private DateTime _createDate;
		private string _newsTitle;
		private string _newsType;
		private string _newsContent;
		private string _caption;
		/// <summary>
		/// From here the numeric and date fields are nullable, so a JSON null and a missing key
		/// both leave them null, and readers must check HasValue first.
		/// </summary>
		private int? _globalNews;
		private int? _active;
		private int? _allowComments;
		/// <summary>
		/// Live_Start_Date and Live_End_Date are stored independently, and nothing here relates one
		/// to the other.
		/// </summary>
		private DateTime? _live_Start_Date;
		private DateTime? _live_End_Date;
		private int? _priority;
		private int? _thumbnailResourceId;
		#endregion

		#region Public Properties

		[JsonProperty("newsid")]
		public int NewsId
		{
			get => _newsId;
			set
			{
				_newsId = value;
				// The name passed is a string literal, so renaming the property without changing
				// this string makes OnPropertyChanged report a name that no longer exists.
				OnPropertyChanged("NewsId");
			}
		}
		[JsonProperty("multiid")]
		public int MultiId
		{
			get => _multiId;
			set
			{
				_multiId = value;
				OnPropertyChanged("MultiId");
			}
		}
		[JsonProperty("createid")]
		public int CreateId
		{
			get => _createId;
			set
			{
				_createId = value;
				OnPropertyChanged("CreateId");
			}
		}
		[JsonProperty("createdate")]
		public DateTime CreateDate
		{
			get => _createDate;
			set
			{
				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
		[JsonProperty("newstitle")]
		public string NewsTitle
		{
			get => _newsTitle;
			set
			{
				_newsTitle = value;
				OnPropertyChanged("NewsTitle");
			}
		}
		[JsonProperty("newstype")]
		public string NewsType
		{
			get => _newsType;
			set
			{
				_newsType = value;
				OnPropertyChanged("NewsType");
			}
		}
		[JsonProperty("newscontent")]
		public string NewsContent
		{
			get => _newsContent;
			set
			{
				_newsContent = value;
				OnPropertyChanged("NewsContent");
			}
		}
		[JsonProperty("caption")]
		public string Caption
		{
			get => _caption;
			set
			{
				_caption = value;
				OnPropertyChanged("Caption");
			}
		}
		[JsonProperty("globalnews")]
		public int? GlobalNews
		{
			get => _globalNews;
			set
			{
				_globalNews = value;
				OnPropertyChanged("GlobalNews");
			}
		}
		[JsonProperty("active")]
		public int? Active
		{
			get => _active;
			set
			{
				_active = value;
				OnPropertyChanged("Active");
			}
		}
		[JsonProperty("allowcomments")]
		public int? AllowComments
		{
			get => _allowComments;
			set
			{
				_allowComments = value;
				OnPropertyChanged("AllowComments");
			}
		}
		[JsonProperty("live_start_date")]
		public DateTime? Live_Start_Date
		{
			get => _live_Start_Date;
			set
			{
				_live_Start_Date = value;
				OnPropertyChanged("Live_Start_Date");
			}
		}
		[JsonProperty("live_end_date")]
		public DateTime? Live_End_Date
		{
			get => _live_End_Date;
			set
			{
				_live_End_Date = value;
				OnPropertyChanged("Live_End_Date");
			}
		}
		[JsonProperty("priority")]
		public int? Priority
		{
			get => _priority;
			set
			{
				_priority = value;
				OnPropertyChanged("Priority");
			}
		}
		[JsonProperty("thumbnailresourceid")]
		public int? ThumbnailResourceId
		{
			get => _thumbnailResourceId;
			set
			{
				_thumbnailResourceId = value;
				OnPropertyChanged("ThumbnailResourceId");
			}
		}

		#endregion
    }
}
