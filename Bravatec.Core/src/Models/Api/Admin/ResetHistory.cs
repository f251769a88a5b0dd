/*
 * Describes one reset entry: ids for the reset, the multi user, the product, the creator and the
 * single user, plus a reset date, a CourseRenewal number, a course pass date, a description and a
 * CreatedBy name. Unlike the camelCase admin models, its JsonProperty keys are PascalCase and
 * match the property names exactly. Each setter stores the value and then calls OnPropertyChanged.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class ResetHistory : NotifyChangedProperty
    {
		int _courseResetId;
		[JsonProperty("CourseResetId")]
		public int CourseResetId
		{
			get { return _courseResetId; }
			set
			{
				_courseResetId = value;
				OnPropertyChanged("CourseResetId");
			}
		}
		int _multiUserId;
		[JsonProperty("MultiUserId")]
		public int MultiUserId
		{
			get { return _multiUserId; }
			set
			{
				_multiUserId = value;
				OnPropertyChanged("MultiUserId");
			}
		}
		int _productId;
		[JsonProperty("ProductId")]
		public int ProductId
		{
			get { return _productId; }
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}
		/// <summary>
		/// ResetDate and CoursePassDate are non-nullable DateTime. When the key is missing they
		/// hold default(DateTime), 0001-01-01, and a JSON null cannot be converted into them.
		/// </summary>
		DateTime _resetDate;
		[JsonProperty("ResetDate")]
		public DateTime ResetDate
		{
			get { return _resetDate; }
			set
			{
				_resetDate = value;
				OnPropertyChanged("ResetDate");
			}
		}
		/// <summary>
		/// CreateId is numeric while CreatedBy carries text; the two are set independently, and
		/// nothing here keeps them in step.
		/// </summary>
		int _createId;
		[JsonProperty("CreateId")]
		public int CreateId
		{
			get { return _createId; }
			set
			{
				_createId = value;
				OnPropertyChanged("CreateId");
			}
		}
		int _singleId;
		[JsonProperty("SingleId")]
		public int SingleId
		{
			get { return _singleId; }
			set
			{
				_singleId = value;
				OnPropertyChanged("SingleId");
			}
		}
		/// <summary>
		/// CourseRenewal is a plain int, and the code gives it no unit or range.
		/// </summary>
		int _courseRenewal;
		[JsonProperty("CourseRenewal")]
		public int CourseRenewal
		{
			get { return _courseRenewal; }
			set
			{
				_courseRenewal = value;
				OnPropertyChanged("CourseRenewal");
			}
		}
        DateTime _coursePassDate;
        [JsonProperty("CoursePassDate")]
        public DateTime CoursePassDate
        {
            get { return _coursePassDate; }
            set
            {
                _coursePassDate = value;
                OnPropertyChanged("CoursePassDate");
            }
        }
		/// <summary>
		/// Description and CreatedBy are free text, stored exactly as received.
		/// </summary>
		string _description;
		[JsonProperty("Description")]
		public string Description
		{
			get { return _description; }
			set
			{
				_description = value;
				OnPropertyChanged("Description");
			}
		}
		string _createdBy;
		[JsonProperty("CreatedBy")]
		public string CreatedBy
		{
			get { return _createdBy; }
			set
			{
				_createdBy = value;
				OnPropertyChanged("CreatedBy");
			}
		}
    }
}
