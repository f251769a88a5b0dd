/*
 * Table storage entity holding a Path string beside the keys Azure.Data.Tables needs; PartitionKey
 * and RowKey together identify it.
 */
using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage.ContentHub
{
    public class BaseMedia : ITableEntity
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public string Path { get; set; }

        public DateTimeOffset? Timestamp { get; set; }
        public ETag ETag { get; set; }
    }
}
