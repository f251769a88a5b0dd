/*
 * Table Storage entity with only the ITableEntity members, so its partition and row keys carry all
 * its data.
 */
using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage.User;

public class IdentityLookup : ITableEntity
{
    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
