/*
 * Table storage entity storing a ModuleId string, keyed by PartitionKey and RowKey, with Timestamp
 * and ETag maintained by the table service.
 */
using Azure;
using Azure.Data.Tables;
using System;

namespace Bravatec.Core.Models.TableStorage.Reports
{
    public class ReportsUsage : ITableEntity
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public string ModuleId { get; set; }

        public DateTimeOffset? Timestamp { get; set; }

        public ETag ETag { get; set; }
    }
}
