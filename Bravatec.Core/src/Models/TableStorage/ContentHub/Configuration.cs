/*
 * ContentHub configuration row for Azure Table Storage, holding endpoint, location, view and
 * display types, order and a refresh flag beside the ITableEntity keys.
 */
using Azure;
using Azure.Data.Tables;
using Bravatec.Core.Enums.ContentHub;
using System;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class Configuration : ITableEntity
{
    /// <summary>
    /// New instances start at DisplayType.None; ViewType gets no initializer.
    /// </summary>
    public DisplayType DisplayType { get; set; } = DisplayType.None;

    public Configuration() { }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string Endpoint { get; set; }
    public string Location { get; set; }
    public ViewType ViewType { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    /// <summary>
    /// Nullable, so a row may leave Order or Refresh unset.
    /// </summary>
    public int? Order { get; set; }
    public ETag ETag { get; set; }
    public bool? Refresh { get; set; }
}
