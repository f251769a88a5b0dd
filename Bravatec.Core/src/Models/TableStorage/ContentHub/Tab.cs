/*
 * ContentHub tab row for Table Storage, holding view type, integer sort Order, location and icon
 * beside the ITableEntity keys.
 */
using Azure;
using Azure.Data.Tables;
using Bravatec.Core.Enums.ContentHub;
using System;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class Tab : ITableEntity
{
    public Tab()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public ViewType Type { get; set; }
    /// <summary>
    /// Order is a plain int, so a new Tab starts at 0.
    /// </summary>
    public int Order { get; set; }
    public string Location { get; set; }
    public string Icon { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
