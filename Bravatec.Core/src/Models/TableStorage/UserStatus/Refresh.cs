/*
 * Table storage entity with a nullable CreateDate of its own, separate from Timestamp, which the
 * table service sets on each write.
 */
using System;
using Azure;
using Azure.Data.Tables;

namespace Bravatec.Core.Models.TableStorage.UserStatus
{
    public class Refresh : ITableEntity
    {
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public DateTimeOffset? CreateDate { get; set; }
        public DateTimeOffset? Timestamp { get; set; }
        public ETag ETag { get; set; }
    }
}
