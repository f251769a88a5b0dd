/*
 * Table Storage entity that stores a single Name value against the partition and row keys
 * ITableEntity requires.
 */
using System;
using Azure;
using Azure.Data.Tables;
using Bravatec.Core.Enums.ContentHub;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class TabMembership : ITableEntity
{
    public TabMembership()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string Name { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
