/*
 * Holds one row that pairs a ResourceCategoryId and an optional ResourceId with a MultiUserId,
 * carrying name strings for the resource, division, site, position and person next to their ids,
 * plus a viewed date. Properties map to lowercase or snake_case JSON keys for Newtonsoft.Json, and
 * each setter stores its field before passing its own name to OnPropertyChanged.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class ResourceAssign : NotifyChangedProperty
    {
		#region Fields
		private int _resourceAssignId;
		private int _resourceCategoryId;
		/// <summary>
		/// ResourceId is nullable while ResourceCategoryId is not, so a row can carry a category
		/// with no single resource, and code reading it must handle the null.
		/// </summary>
		private int? _resourceId;
		private string _resource_name;
		/// <summary>
		/// MultiUserId is an int here, whereas TrainingRecord keeps a member of the same name as
		/// decimal, so copying from there to here needs an explicit conversion.
		/// </summary>
		private int _multiUserId;
		private string _division;
		private int? _divisionId;
		private string _site;
		private int? _siteId;
		private string _position;
		private int? _positionId;
		private string _full_name;
		private DateTime? _vieweddate;
		private bool? _assignedByCategory;
		#endregion

		#region JsonProperties

		[JsonProperty("resourceassignid")]
		public int ResourceAssignId
		{
			get => _resourceAssignId;
			set
			{
				_resourceAssignId = value;
				OnPropertyChanged("ResourceAssignId");
			}
		}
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
		[JsonProperty("resourceid")]
		public int? ResourceId
		{
			get => _resourceId;
			set
			{
				_resourceId = value;
				OnPropertyChanged("ResourceId");
			}
		}
		[JsonProperty("resource_name")]
		public string Resource_Name
		{
			get => _resource_name;
			set
			{
				_resource_name = value;
				OnPropertyChanged("Resource_Name");
			}
		}
		[JsonProperty("multiuserid")]
		public int MultiUserId
		{
			get => _multiUserId;
			set
			{
				_multiUserId = value;
				OnPropertyChanged("MultiUserId");
			}
		}
		[JsonProperty("division")]
		public string Division
		{
			get => _division;
			set
			{
				_division = value;
				OnPropertyChanged("Division");
			}
		}
		[JsonProperty("divisionid")]
		public int? DivisionId
		{
			get => _divisionId;
			set
			{
				_divisionId = value;
				OnPropertyChanged("DivisionId");
			}
		}
		[JsonProperty("site")]
		public string Site
		{
			get => _site;
			set
			{
				_site = value;
				OnPropertyChanged("Site");
			}
		}
		[JsonProperty("siteid")]
		public int? SiteId
		{
			get => _siteId;
			set
			{
				_siteId = value;
				OnPropertyChanged("SiteId");
			}
		}
		[JsonProperty("position")]
		public string Position
		{
			get => _position;
			set
			{
				_position = value;
				OnPropertyChanged("Position");
			}
		}
		[JsonProperty("positionid")]
		public int? PositionId
		{
			get => _positionId;
			set
			{
				_positionId = value;
				OnPropertyChanged("PositionId");
			}
		}
		[JsonProperty("full_name")]
		public string Full_Name
		{
			get => _full_name;
			set
			{
				_full_name = value;
				OnPropertyChanged("Full_Name");
			}
		}
		[JsonProperty("vieweddate")]
		public DateTime? ViewedDate
		{
			get => _vieweddate;
			set
			{
				_vieweddate = value;
				OnPropertyChanged("ViewedDate");
			}
		}
		/// <summary>
		/// NullValueHandling.Ignore applies only to this property: when serializing, a null value
		/// is left out of the JSON instead of written as null, and when deserializing, a JSON null
		/// is skipped so the field keeps its current value. Every other nullable property here
		/// still writes null.
		/// </summary>
		[JsonProperty("assignedbycategory", NullValueHandling = NullValueHandling.Ignore)]
		public bool? AssignedByCategory
		{
			get => _assignedByCategory;
			set
			{
				_assignedByCategory = value;
				OnPropertyChanged("AssignedByCategory");
			}
		}

		#endregion
	}
}
