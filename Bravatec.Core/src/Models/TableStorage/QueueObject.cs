using Bravatec.Core.Interfaces.TableStorage;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.TableStorage;

/// <summary>
/// Base of the objects carried by a QueueRequest.
/// </summary>
public class QueueObject : NotifyChangedProperty, IQueueObject
{
	private long? _id;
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
}
