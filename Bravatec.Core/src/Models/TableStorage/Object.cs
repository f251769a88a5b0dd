using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage;

/// <summary>
/// Null Id, Type and Status are left out of serialised JSON. Every setter raises a change notice
/// under the property's own name.
/// </summary>
public class Object : NotifyChangedProperty
{
	private long? _id;
	private int? _type;
	private StatusObject _status;
	/// <summary>
	/// Identifiable by ID (PK)
	/// </summary>
	[JsonProperty("id",
		NullValueHandling = NullValueHandling.Ignore)]
	public long? Id
	{
		get => _id;
		set
		{
			_id = value;
			OnPropertyChanged("Id");
		}
	}
	/// <summary>
	/// Type Identifier (supporting PK)
	/// </summary>
	[JsonProperty("type",
		NullValueHandling = NullValueHandling.Ignore)]
	public int? Type
	{
		get => _type;
		set
		{
			_type = value;
			OnPropertyChanged("Type");
		}
	}
	/// <summary>
	/// Status for granularity
	/// </summary>
	[JsonProperty("status",
		NullValueHandling = NullValueHandling.Ignore)]
	public StatusObject Status
	{
		get => _status;
		set
		{
			_status = value;
			OnPropertyChanged("Status");
		}
	}
}
