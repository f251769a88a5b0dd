/*
 * Nests a ForgotPassword Table Storage entity inside an outer Entities class. ForgotPassword has
 * only the four ITableEntity members, each backed by a private field whose setter raises
 * OnPropertyChanged with the property name, so listeners hear of every assignment, even one that
 * leaves the value unchanged. Newtonsoft attributes give the keys and timestamp lowercase-first
 * JSON names and drop them when null.
 */
using Azure;
using Azure.Data.Tables;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.TableStorage.ForgetPassword;

public class Entities
{
    /// <summary>
    /// Nested, so callers name it Entities.ForgotPassword.
    /// </summary>
    public class ForgotPassword : NotifyChangedProperty, Azure.Data.Tables.ITableEntity
    {
        private string _partitionKey;
        private string _rowKey;
        private DateTimeOffset? _timestamp;
        private ETag _etag;

        [JsonProperty("partitionKey",
            NullValueHandling = NullValueHandling.Ignore)]
        public string PartitionKey
        {
            get => _partitionKey;
            set
            {
                _partitionKey = value;
                // The string must match the property name exactly for listeners that filter on it.
                OnPropertyChanged("PartitionKey");
            }
        }
        [JsonProperty("rowKey",
            NullValueHandling = NullValueHandling.Ignore)]
        public string RowKey
        {
            get => _rowKey;
            set
            {
                _rowKey = value;
                OnPropertyChanged("RowKey");
            }
        }
        [JsonProperty("timestamp",
            NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? Timestamp
        {
            get => _timestamp;
            set
            {
                _timestamp = value;
                OnPropertyChanged("Timestamp");
            }
        }
        /// <summary>
        /// ETag has no JsonProperty attribute, so Newtonsoft writes it under the C# name ETag.
        /// </summary>
        public ETag ETag
        {
            get => _etag;
            set
            {
                _etag = value;
                OnPropertyChanged("ETag");
            }
        }
    }
}
