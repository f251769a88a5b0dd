/*
 * Holds one training record tied to a MultiUserId: description, start and end dates, outcome,
 * supplier, department, location, comments, an optional product id and external reference, and
 * create and amend stamps. Each property maps to a lowercase JSON key for Newtonsoft.Json, and
 * each setter stores its field and then passes its property name to OnPropertyChanged without
 * comparing old and new values.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
	public class TrainingRecord : NotifyChangedProperty
	{
		#region Fields
		/// <summary>
		/// TrainingRecordId and MultiUserId are decimal, unlike the int MultiUserId in
		/// ResourceAssign; an explicit cast to int drops any fractional part and throws
		/// OverflowException when the value lies outside the int range.
		/// </summary>
		private decimal _trainingRecordId;
		private decimal _multiUserId;
		private string _description;
		/// <summary>
		/// StartDate and EndDate are non-nullable, so a record deserialized without them holds
		/// DateTime.MinValue and a JSON null for either fails to deserialize; nothing here checks
		/// that EndDate is not before StartDate.
		/// </summary>
		private DateTime _startDate;
		private DateTime _endDate;
		private string _outcome;
		private string _supplier;
		private string _department;
		private string _location;
		/// <summary>
		/// From here every field is nullable or a string, so these keys may be null or absent
		/// without a deserialization error.
		/// </summary>
		private int? _active;
		private string _comments;
		private int? _createId;
		private DateTime? _createDate;
		private int? _productId;
		private string _externalReference;
		private int? _amendId;
		private DateTime? _amendDate;
		#endregion

		#region Public Properties

		[JsonProperty("trainingrecordid")]
		public decimal TrainingRecordId
		{
			get => _trainingRecordId;
			set
			{
				_trainingRecordId = value;
				OnPropertyChanged("TrainingRecordId");
			}
		}
		[JsonProperty("multiuserid")]
		public decimal MultiUserId
		{
			get => _multiUserId;
			set
			{
				_multiUserId = value;
				OnPropertyChanged("MultiUserId");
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
		[JsonProperty("startdate")]
		public DateTime StartDate
		{
			get => _startDate;
			set
			{
				_startDate = value;
				OnPropertyChanged("StartDate");
			}
		}
		[JsonProperty("enddate")]
		public DateTime EndDate
		{
			get => _endDate;
			set
			{
				_endDate = value;
				OnPropertyChanged("EndDate");
			}
		}
		[JsonProperty("outcome")]
		public string Outcome
		{
			get => _outcome;
			set
			{
				_outcome = value;
				OnPropertyChanged("Outcome");
			}
		}
		[JsonProperty("supplier")]
		public string Supplier
		{
			get => _supplier;
			set
			{
				_supplier = value;
				OnPropertyChanged("Supplier");
			}
		}
		[JsonProperty("department")]
		public string Department
		{
			get => _department;
			set
			{
				_department = value;
				OnPropertyChanged("Department");
			}
		}
		[JsonProperty("location")]
		public string Location
		{
			get => _location;
			set
			{
				_location = value;
				OnPropertyChanged("Location");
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
		[JsonProperty("comments")]
		public string Comments
		{
			get => _comments;
			set
			{
				_comments = value;
				OnPropertyChanged("Comments");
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
		[JsonProperty("productid")]
		public int? ProductId
		{
			get => _productId;
			set
			{
				_productId = value;
				OnPropertyChanged("ProductId");
			}
		}
		[JsonProperty("externalreference")]
		public string ExternalReference
		{
			get => _externalReference;
			set
			{
				_externalReference = value;
				OnPropertyChanged("ExternalReference");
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

		#endregion
	}
}
