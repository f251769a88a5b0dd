/*
 * Queue payload listing StatusObject entries; assigning Objects replaces the whole list and raises
 * OnPropertyChanged, while adding to or removing from the list in place raises nothing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.TableStorage;

public class Propergate : QueueObject
{
	private List<StatusObject> _objects;
	/// <summary>
	/// List of objects that need propergating
	/// </summary>
	[JsonProperty("objects",
		NullValueHandling = NullValueHandling.Ignore)]
	public List<StatusObject> Objects
	{
		get => _objects;
		set
		{
			_objects = value;
			OnPropertyChanged("Objects");
		}
	}
}
