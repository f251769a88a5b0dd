/*
 * Queue payload asking for one item to be published, named by a nullable Id and a nullable Guid
 * Version. Both setters raise OnPropertyChanged, and null values are left out of the JSON.
 */
using Bravatec.Core.Interfaces.TableStorage;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.TableStorage.LearningJourney;

public class PublishRequest : NotifyChangedProperty, IQueueObject
{
    private long? _id;
    /// <summary>
    /// Nullable so a request can name an item without pinning a version.
    /// </summary>
    private Guid? _version;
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
    /// Version Identifier (supporting PK)
    /// </summary>
    [JsonProperty("version",
        NullValueHandling = NullValueHandling.Ignore)]
    public Guid? Version
    {
        get => _version;
        set
        {
            _version = value;
            OnPropertyChanged("Version");
        }
    }
}
