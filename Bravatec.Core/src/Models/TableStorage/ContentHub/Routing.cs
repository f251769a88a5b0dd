/*
 * Table Storage entity recording a Location and a ViewType for the row its partition and row keys
 * address.
 */
using Azure;
using Azure.Data.Tables;
using Bravatec.Core.Enums.ContentHub;
using System;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class Routing : ITableEntity
{
    public Routing()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string Location { get; set; }
    public ViewType Type { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
