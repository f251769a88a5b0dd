/*
 * Holds one resource: file and type details, category, display order, create, amend and review
 * stamps, owner, branding, live window, storage URLs, view counts and a search match score, each
 * mapped to a JSON key for Newtonsoft.Json. Every setter stores its field and then passes its own
 * property name to OnPropertyChanged without comparing against the old value, so deserializing an
 * object calls it once for each key present. ResourceId, MultiId and Term_Match are the only value
 * types that cannot be null; every other member is nullable or a string, so keys absent from a
 * partial JSON object leave those members null.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Resources: NotifyChangedProperty
    {
		#region Fields
		/// <summary>
		/// ResourceId is decimal while the other id fields here, and Resource_Id in
		/// Resources_Keyword, are int or int?, so assigning it to those ids needs an explicit cast.
		/// </summary>
		private decimal _resourceId;
		private int _multiId;
		private string _resourceType;
		private string _fileName;
		private int? _defaultMedia;
		private int? _thumbnailResourceId;
		private string _description;
		private string _category;
		private int? _active;
		private int? _resourceCategoryId;
		private int? _displayOrder;
		private DateTime? _createDate;
		private int? _createId;
		private string _createdBy;
		private DateTime? _amendDate;
		private int? _amendId;
		private string _amendedBy;
		private int? _reviewMonths;
		private DateTime? _lastReviewed;
		private int? _reviewerId;
		private string _owner;
		private string _version;
		private int? _ownerId;
		private int? _brandingId;
		private DateTime? _live_Start_Date;
		private DateTime? _live_End_Date;
		private string _creator;
		private string _amender;
		private string _azureUrl;
		private string _thumbnailUrl;
		private int? _allTime;
		private int? _last1Day;
		private int? _last7Days;
		private int? _last30Days;
		private int? _last365Days;
		/// <summary>
		/// Term_Match is a non-nullable long, so it reads 0 for any resource deserialized from JSON
		/// that lacks the term_match key.
		/// </summary>
		private long _term_Match;
		#endregion

		#region Properties
		[JsonProperty("resourceid")]
		public decimal ResourceId
		{
			get => _resourceId;
			set
			{
				_resourceId = value;
				OnPropertyChanged("ResourceId");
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
		[JsonProperty("resourcetype")]
		public string ResourceType
		{
			get => _resourceType;
			set
			{
				_resourceType = value;
				OnPropertyChanged("ResourceType");
			}
		}
		[JsonProperty("filename")]
		public string FileName
		{
			get => _fileName;
			set
			{
				_fileName = value;
				OnPropertyChanged("FileName");
			}
		}
		[JsonProperty("defaultmedia")]
		public int? DefaultMedia
		{
			get => _defaultMedia;
			set
			{
				_defaultMedia = value;
				OnPropertyChanged("DefaultMedia");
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
		[JsonProperty("description")]
		public string Description
		{
			get => _description;
			set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		[JsonProperty("category")]
		public string Category
		{
			get => _category;
			set
			{
				_category = value;
				OnPropertyChanged("Category");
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
		[JsonProperty("resourcecategoryid")]
		public int? ResourceCategoryId
		{
			get => _resourceCategoryId;
			set
			{
				_resourceCategoryId = value;
				OnPropertyChanged("ResourceCategoryId");
			}
		}
		[JsonProperty("displayorder")]
		public int? DisplayOrder
		{
			get => _displayOrder;
			set
			{
				_displayOrder = value;
				OnPropertyChanged("DisplayOrder");
			}
		}
		[JsonProperty("createdate")]
		public DateTime? CreateDate
		{
			get => _createDate;
			set
			{

				_createDate = value;
				OnPropertyChanged("CreateDate");
			}
		}
		[JsonProperty("createid")]
		public int? CreateId
		{
			get => _createId;
			set
			{
				_createId = value;
				OnPropertyChanged("CreateId");
			}
		}
		[JsonProperty("createdby")]
		public string CreatedBy
		{
			get => _createdBy;
			set
			{
				_createdBy = value;
				OnPropertyChanged("CreatedBy");
			}
		}
		[JsonProperty("amenddate")]
		public DateTime? AmendDate
		{
			get => _amendDate;
			set
			{
				_amendDate = value;
				OnPropertyChanged("AmendDate");
			}
		}
		[JsonProperty("amendid")]
		public int? AmendId
		{
			get => _amendId;
			set
			{
				_amendId = value;
				OnPropertyChanged("AmendId");
			}
		}
		/// <summary>
		/// The key amendedBy is camelCase unlike its neighbours; written JSON uses that spelling,
		/// while reading matches it case-insensitively.
		/// </summary>
		[JsonProperty("amendedBy")]
		public string AmendedBy
		{
			get => _amendedBy;
			set
			{
				_amendedBy = value;
				OnPropertyChanged("AmendedBy");
			}
		}
		/// <summary>
		/// ReviewMonths, LastReviewed and ReviewerId are stored as they arrive, and nothing here
		/// derives a due date from them, so code that combines ReviewMonths with LastReviewed must
		/// handle either being null.
		/// </summary>
		[JsonProperty("reviewmonths")]
		public int? ReviewMonths
		{
			get => _reviewMonths;
			set
			{
				_reviewMonths = value;
				OnPropertyChanged("ReviewMonths");
			}
		}
		[JsonProperty("lastreviewed")]
		public DateTime? LastReviewed
		{
			get => _lastReviewed;
			set
			{
				_lastReviewed = value;
				OnPropertyChanged("LastReviewed");
			}
		}
		[JsonProperty("reviewerid")]
		public int? ReviewerId
		{
			get => _reviewerId;
			set
			{
				_reviewerId = value;
				OnPropertyChanged("ReviewerId");
			}
		}
		[JsonProperty("owner")]
		public string Owner
		{
			get => _owner;
			set
			{
				_owner = value;
				OnPropertyChanged("Owner");
			}
		}
		[JsonProperty("version")]
		public string Version
		{
			get => _version;
			set
			{

				_version = value;
				OnPropertyChanged("Version");
			}
		}
		[JsonProperty("ownerid")]
		public int? OwnerId
		{
			get => _ownerId;
			set
			{
				_ownerId = value;
				OnPropertyChanged("OwnerId");
			}
		}
		[JsonProperty("brandingid")]
		public int? BrandingId
		{
			get => _brandingId;
			set
			{
				_brandingId = value;
				OnPropertyChanged("BrandingId");
			}
		}
		/// <summary>
		/// Live_Start_Date and Live_End_Date are independent nullable values, so any rule about
		/// which comes first, or what a null bound means, is applied by code that reads them.
		/// </summary>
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
		/// <summary>
		/// Creator and Amender are separate fields from CreatedBy, AmendedBy, CreateId and AmendId,
		/// each with its own key, so setting one never changes the others.
		/// </summary>
		[JsonProperty("creator")]
		public string Creator
		{
			get
			{
				return _creator;
			}
			set
			{
				_creator = value;
				OnPropertyChanged("Creator");
			}
		}

        [JsonProperty("amender")]
		public string Amender
		{
			get
			{
				return _amender;
			}
			set
			{
				_amender = value;
				OnPropertyChanged("Amender");
			}
		}

		/// <summary>
		/// Where the file can be fetched from, and the file of its thumbnail.
		/// </summary>
		[JsonProperty("azureurl")]
		public string AzureUrl { get => _azureUrl; set { _azureUrl = value; OnPropertyChanged("AzureUrl"); } }
		[JsonProperty("thumbnailurl")]
		public string ThumbnailUrl { get => _thumbnailUrl; set { _thumbnailUrl = value; OnPropertyChanged("ThumbnailUrl"); } }

		/// <summary>
		/// How often the resource was viewed, in all and over the last day, 7, 30 and 365 days.
		/// </summary>
		[JsonProperty("alltime")]
		public int? AllTime { get => _allTime; set { _allTime = value; OnPropertyChanged("AllTime"); } }
		/// <summary>
		/// Each count is nullable and stored as given, so nothing here keeps Last1Day at or below
		/// Last7Days or the others in order; a null count means the key was null, absent, or never
		/// set.
		/// </summary>
		[JsonProperty("last1day")]
		public int? Last1Day { get => _last1Day; set { _last1Day = value; OnPropertyChanged("Last1Day"); } }
		[JsonProperty("last7days")]
		public int? Last7Days { get => _last7Days; set { _last7Days = value; OnPropertyChanged("Last7Days"); } }
		[JsonProperty("last30days")]
		public int? Last30Days { get => _last30Days; set { _last30Days = value; OnPropertyChanged("Last30Days"); } }
		[JsonProperty("last365days")]
		public int? Last365Days { get => _last365Days; set { _last365Days = value; OnPropertyChanged("Last365Days"); } }

		/// <summary>
		/// How well a search result matches the search terms.
		/// </summary>
		[JsonProperty("term_match")]
		public long Term_Match { get => _term_Match; set { _term_Match = value; OnPropertyChanged("Term_Match"); } }
		#endregion
	}
}
