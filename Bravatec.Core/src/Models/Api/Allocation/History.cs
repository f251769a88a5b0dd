/*
 * One allocation history row implementing IItem. It holds an id, a creation time, a type string,
 * three counts, a status and an action. Each setter stores the value and then raises a change
 * notification. Id and CreateDate are written as null when unset, while the remaining members drop
 * nulls.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class History : NotifyChangedProperty, IItem
    {
        private long? _id;
        private DateTime? _createdate;
        private string _type;
        private int _totalUsers;


        private int _totalObjects;


        private int _numberAllocations;


        private string _status;
        private string _action;

        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Unlike the members below, id and createdate have no null handling, so their nulls are
        /// written out.
        /// </summary>
        [JsonProperty("createdate")]
        public DateTime? CreateDate
        {
            get => _createdate;
            set
            {
                _createdate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// The counts are non-nullable ints marked NullValueHandling.Ignore. An int is never null,
        /// so writing is unaffected. On read, a JSON null is skipped instead of causing a
        /// conversion error, which leaves the count at its default. For example, "totalUsers": null
        /// gives TotalUsers 0.
        /// </summary>
        [JsonProperty("totalUsers", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalUsers
        {
            get => _totalUsers;
            set
            {
                _totalUsers = value;
                OnPropertyChanged(nameof(TotalUsers));
            }
        }

        [JsonProperty("totalObjects", NullValueHandling = NullValueHandling.Ignore)]
        public int TotalObjects
        {
            get => _totalObjects;
            set
            {
                _totalObjects = value;
                OnPropertyChanged(nameof(TotalObjects));
            }
        }

        [JsonProperty("numberAllocations", NullValueHandling = NullValueHandling.Ignore)]
        public int NumberAllocations
        {
            get => _numberAllocations;
            set
            {
                _numberAllocations = value;
                OnPropertyChanged(nameof(NumberAllocations));
            }
        }
        /// <summary>
        /// Status and Action are free strings, and no set of allowed values is enforced here.
        /// </summary>
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]

        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]


        public string Action
        {
            get => _action;
            set
            {
                _action = value;
                OnPropertyChanged(nameof(Action));
            }


        }

    }
}
