/*
 * Carries one dependency record as JSON: a DependencyId, a table id and type id, the type's name,
 * an integer DependencyValue and a text description of that value. Each setter writes its field
 * and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class DependencyDetail : NotifyChangedProperty
    {
		int _dependencyId;
		[JsonProperty("dependencyId")]
		public int DependencyId
		{
			get { return _dependencyId; }
			set
			{
				_dependencyId = value;
				OnPropertyChanged("DependencyId");
			}
		}
		/// <summary>
		/// DependencyTableId and DependencyTypeId are independent ints, and nothing here checks
		/// that they refer to each other.
		/// </summary>
		int _dependencyTableId;
		[JsonProperty("dependencyTableId")]
		public int DependencyTableId
		{
			get { return _dependencyTableId; }
			set
			{
				_dependencyTableId = value;
				OnPropertyChanged("DependencyTableId");
			}
		}
		int _dependencyTypeId;
		[JsonProperty("dependencyTypeId")]
		public int DependencyTypeId
		{
			get { return _dependencyTypeId; }
			set
			{
				_dependencyTypeId = value;
				OnPropertyChanged("DependencyTypeId");
			}
		}
		string _dependencyTypeName;
		[JsonProperty("dependencyTypeName")]
		public string DependencyTypeName
		{
			get { return _dependencyTypeName; }
			set
			{
				_dependencyTypeName = value;
				OnPropertyChanged("DependencyTypeName");
			}
		}
		/// <summary>
		/// DependencyValue is an int, so a non-numeric JSON string cannot be read into it; the
		/// readable form travels separately under dependencyValueDescription.
		/// </summary>
		int _dependencyValue;
		[JsonProperty("dependencyValue")]
		public int DependencyValue
		{
			get { return _dependencyValue; }
			set
			{
				_dependencyValue = value;
				OnPropertyChanged("DependencyValue");
			}
		}
		string _dependencyValueDescription;
		[JsonProperty("dependencyValueDescription")]
		public string DependencyValueDescription
		{
			get { return _dependencyValueDescription; }
			set
			{
				_dependencyValueDescription = value;
				OnPropertyChanged("DependencyValueDescription");
			}
		}
	}
}
