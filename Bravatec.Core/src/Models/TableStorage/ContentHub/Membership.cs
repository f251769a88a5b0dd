/*
 * Table Storage entity pairing a Name with a DisplayType under the partition and row keys
 * ITableEntity requires.
 */
using Azure;
using Azure.Data.Tables;
using Bravatec.Core.Enums.ContentHub;
using System;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class Membership : ITableEntity
{
    public Membership()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string Name { get; set; }
    public DisplayType DisplayType { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
