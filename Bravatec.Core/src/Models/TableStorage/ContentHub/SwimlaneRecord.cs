/*
 * Table Storage entity that stores one free-form Status string against a partition and row key.
 */
using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class SwimlaneRecord : ITableEntity
{
    public SwimlaneRecord()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string Status { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
