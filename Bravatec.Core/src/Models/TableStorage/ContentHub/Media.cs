/*
 * ContentHub media row for Azure Table Storage, storing CDN, container, path and version beside
 * the ITableEntity keys.
 */
using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage.ContentHub;

public class Media : ITableEntity
{
    /// <summary>
    /// A public parameterless constructor meets the new() constraint TableClient puts on entity
    /// types.
    /// </summary>
    public Media()
    {
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public string StorageCDN { get; set; }
    public string Container { get; set; }
    public string Path { get; set; }
    public string Version { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public ETag ETag { get; set; }
}
