/*
 * Holds counts for one batch (total, processed, unprocessed, updates, inserts, deactivations and
 * exceptions) plus a last processed date, mapped to lowercase JSON keys. Every member is nullable,
 * so a key that is missing or null in the payload stays null instead of reading as 0 or
 * DateTime.MinValue. Each setter stores the value and then passes the property's name to the
 * inherited OnPropertyChanged. No setter compares against the old value, so reassigning the same
 * number still notifies.
 */
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Batch_Details : NotifyChangedProperty
    {
        /// <summary>
        /// Nullable, so an absent or null last_processed_date key leaves this null rather than
        /// DateTime.MinValue, the default a plain DateTime would take.
        /// </summary>
        private DateTime? _last_processed_date;

        /// <summary>
        /// Counters are int?, so null means the key was absent or null, while 0 means the payload
        /// sent an explicit zero.
        /// </summary>
        private int? _total;

        private int? _processed;

        private int? _unprocessed;

        private int? _updates;

        private int? _inserts;

        private int? _deactivations_only;

        private int? _exceptions;

        [Newtonsoft.Json.JsonProperty("last_processed_date")]
        public DateTime? Last_Processed_Date
        {
            get => _last_processed_date;
            set
            {
                _last_processed_date = value;
                OnPropertyChanged(nameof(Last_Processed_Date));
            }
        }

        /// <summary>
        /// Nothing here ties Total to the other counters: Total 10 with Processed 7 and Unprocessed
        /// 2 is kept as given, so any check that the parts sum must happen in the caller.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("total")]

        public int? Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged(nameof(Total));
            }
        }

        [Newtonsoft.Json.JsonProperty("processed")]

        public int? Processed
        {
            get => _processed;
            set
            {
                _processed = value;
                OnPropertyChanged(nameof(Processed));
            }
        }

        [Newtonsoft.Json.JsonProperty("unprocessed")]

        public int? Unprocessed
        {
            get => _unprocessed;
            set
            {
                _unprocessed = value;
                OnPropertyChanged(nameof(Unprocessed));
            }
        }

        [Newtonsoft.Json.JsonProperty("updates")]

        public int? Updates
        {
            get => _updates;
            set
            {
                _updates = value;
                OnPropertyChanged(nameof(Updates));
            }
        }

        [Newtonsoft.Json.JsonProperty("inserts")]

        public int? Inserts
        {
            get => _inserts;
            set
            {
                _inserts = value;
                OnPropertyChanged(nameof(Inserts));
            }
        }

        /// <summary>
        /// The key keeps its underscore. Newtonsoft ignores case when matching keys on read but not
        /// underscores, so a sender must spell it deactivations_only.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("deactivations_only")]

        public int? Deactivations_Only
        {
            get => _deactivations_only;
            set
            {
                _deactivations_only = value;
                OnPropertyChanged(nameof(Deactivations_Only));
            }
        }

        [Newtonsoft.Json.JsonProperty("exceptions")]

        public int? Exceptions
        {
            get => _exceptions;
            set
            {
                _exceptions = value;
                OnPropertyChanged(nameof(Exceptions));
            }
        }




    }
}
