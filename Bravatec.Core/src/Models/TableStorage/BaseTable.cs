using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage;

/// <summary>
/// Subclasses gain the four ITableEntity members TableClient needs to read and write rows.
/// </summary>
public class BaseTable : ITableEntity
{
    //Base class that aligns with the required properties for tables

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
