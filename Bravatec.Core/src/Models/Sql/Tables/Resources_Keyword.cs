/*
 * Holds one keyword Value tied to a resource through Resource_Id, with create and amend stamps,
 * mapped to snake_case JSON keys for Newtonsoft.Json; each setter stores its field and then passes
 * its property name to OnPropertyChanged.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Resources_Keyword : NotifyChangedProperty
    {
		#region Fields
		private int _id;
		/// <summary>
		/// Every field except Value is a non-nullable value type, so a JSON null for any of them
		/// fails to deserialize and a missing key leaves 0 or DateTime.MinValue. Resource_Id is an
		/// int, while Resources.ResourceId is decimal.
		/// </summary>
		private int _resource_Id;
		private string _value;
		private int _create_Id;
		private DateTime _create_Date;
		private int _amend_Id;
		private DateTime _amend_Date;
		#endregion

		#region Properties
		[JsonProperty("id")]
		public int Id
		{
			get => _id;
			set
			{
				_id = value;
				OnPropertyChanged("Id");
			}
		}
		[JsonProperty("resource_id")]
		public int Resource_Id
		{
			get => _resource_Id;
			set
			{
				_resource_Id = value;
				OnPropertyChanged("Resource_Id");
			}
		}
		[JsonProperty("value")]
		public string Value
		{
			get => _value;
			set
			{
				_value = value;
				OnPropertyChanged("Value");
			}
		}
		[JsonProperty("create_id")]
		public int Create_Id
		{
			get => _create_Id;
			set
			{
				_create_Id = value;
				OnPropertyChanged("Create_Id");
			}
		}
		[JsonProperty("create_date")]
		public DateTime Create_Date
		{
			get => _create_Date;
			set
			{
				_create_Date = value;
				OnPropertyChanged("Create_Date");
			}
		}
		[JsonProperty("amend_id")]
		public int Amend_Id
		{
			get => _amend_Id;
			set
			{
				_amend_Id = value;
				OnPropertyChanged("Amend_Id");
			}
		}
		[JsonProperty("amend_date")]
		public DateTime Amend_Date
		{
			get => _amend_Date;
			set
			{
				_amend_Date = value;
				OnPropertyChanged("Amend_Date");
			}
		}

		#endregion
	}
}
