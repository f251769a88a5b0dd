/*
 * Holds one resource category: its id, parent id, description, thumbnail id, branding, counts of
 * child resources and folders, display order, level and disclaimer, each mapped to a JSON key for
 * Newtonsoft.Json. Each setter stores the value and then passes its property name to
 * OnPropertyChanged, even when the value is unchanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class ResourceCategories : NotifyChangedProperty
    {
		#region Fields
		private int _resourceCategoryId;
		private int _thumbnailResourceId;
		private int _multiId;
		private string _description;
		/// <summary>
		/// ParentCategoryId cannot hold null, so a JSON null for it fails to deserialize, and a
		/// missing key leaves it at 0.
		/// </summary>
		private int _parentCategoryId;
		private int? _brandingId;
		private int _active;
		private int _totalChildResources;
		private int _totalChildFolders;
		private int? _displayOrder;
		private int? _level;
		private string _disclaimer;
		#endregion

		#region Properties

		[JsonProperty("resourcecategoryid")]
		public int ResourceCategoryId
		{
			get => _resourceCategoryId;
			set
			{
				_resourceCategoryId = value;
				OnPropertyChanged("ResourceCategoryId");
			}
		}
		/// <summary>
		/// Some keys here are camelCase (thumbnailResourceId, totalChildResources,
		/// totalChildFolders, displayOrder) while the rest are lowercase; serialized output uses
		/// these exact spellings, though Newtonsoft matches keys case-insensitively when reading.
		/// ThumbnailResourceId is also a non-nullable int here but nullable in News and Resources.
		/// </summary>
		[JsonProperty("thumbnailResourceId")]
		public int ThumbnailResourceId
		{
			get => _thumbnailResourceId;
			set
			{
				_thumbnailResourceId = value;
				OnPropertyChanged("ThumbnailResourceId");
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
		[JsonProperty("parentcategoryid")]
		public int ParentCategoryId
		{
			get => _parentCategoryId;
			set
			{
				_parentCategoryId = value;
				OnPropertyChanged("ParentCategoryId");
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
		[JsonProperty("active")]
		public int Active
		{
			get => _active;
			set
			{
				_active = value;
				OnPropertyChanged("Active");
			}
		}
		[JsonProperty("totalChildResources")]
		public int TotalChildResources
		{
			get => _totalChildResources;
			set
			{
				_totalChildResources = value;
				OnPropertyChanged("TotalChildResources");
			}
		}
		[JsonProperty("totalChildFolders")]
		public int TotalChildFolders
		{
			get => _totalChildFolders;
			set
			{
				_totalChildFolders = value;
				OnPropertyChanged("TotalChildFolders");
			}
		}
		[JsonProperty("displayOrder")]
		public int? DisplayOrder
		{
			get => _displayOrder;
			set
			{
				_displayOrder = value;
				OnPropertyChanged("DisplayOrder");
			}
		}
		[JsonProperty("level")]
		public int? Level
		{
			get => _level;
			set
			{
				_level = value;
				OnPropertyChanged("Level");
			}
		}
		/// <summary>
		/// Text the user must accept before the folder opens; null when there is none.
		/// </summary>
		[JsonProperty("disclaimer")]
		public string Disclaimer
		{
			get => _disclaimer;
			set
			{
				_disclaimer = value;
				OnPropertyChanged("Disclaimer");
			}
		}

        #endregion
    }
}
