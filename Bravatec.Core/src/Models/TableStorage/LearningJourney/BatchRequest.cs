/*
 * Queue payload asking for a set of objects to be allocated: BatchRequest carries a nullable id, a
 * Batch of two Guids, a list of Object entries with numeric id and type, and an AllocationType. As
 * an IQueueObject it can be the Object of a QueueRequest. Only Id notifies listeners; the other
 * setters assign silently.
 */
using Bravatec.Core.Enums.Api.Journey;
using Bravatec.Core.Interfaces.TableStorage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.TableStorage.LearningJourney;

public class Batch
{
    public Guid BatchId { get; set; }
    public Guid Id { get; set; }
}

/// <summary>
/// Inside this namespace the name Object binds to this class, ahead of the parent namespace's
/// Object and System.Object brought in by using System.
/// </summary>
public class Object
{
    public long Id { get; set; }
    /// <summary>
    /// No JsonProperty attribute, so it serialises under the C# name Object_Type_Id.
    /// </summary>
    public int Object_Type_Id { get; set; }
}

public class BatchRequest : NotifyChangedProperty, IQueueObject
{
    private long? _id;
    /// <summary>
    /// Batch, Allocations and AllocationType setters skip OnPropertyChanged, so listeners see only
    /// Id change.
    /// </summary>
    private Batch _batch;
    private List<Object> _allocations;
    /// <summary>
    /// A non-nullable enum, so NullValueHandling.Ignore never drops it and an unset value is
    /// written as the enum default.
    /// </summary>
    private AllocationType _allocationtype;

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
    /// Batch Object
    /// </summary>
    [JsonProperty("batch",
        NullValueHandling = NullValueHandling.Ignore)]
    public Batch Batch { get => _batch;  set => _batch = value; }
    /// <summary>
    /// List of objects that need allocating
    /// </summary>
    [JsonProperty("allocations",
        NullValueHandling = NullValueHandling.Ignore)]
    public List<Object> Allocations { get  => _allocations; set => _allocations = value; }
    /// <summary>
    /// Allocation Type for granularity
    /// </summary>
    [JsonProperty("allocation_type",
        NullValueHandling = NullValueHandling.Ignore)]
    public AllocationType AllocationType { get => _allocationtype; set => _allocationtype = value; }
}
