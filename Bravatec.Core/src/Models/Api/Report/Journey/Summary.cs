/*
 * Models a journey report summary as a total, counts of not-started, incomplete and complete
 * items, and a matching percentage for each, bound to JSON keys by Newtonsoft.Json. Every setter
 * writes its backing field and then calls OnPropertyChanged from the NotifyChangedProperty base
 * with its own property name. It never compares the new value with the old one. The type only
 * holds state, and any arithmetic linking the counts to the total or to the percentages happens
 * outside it.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report.Journey
{
    public class Summary : NotifyChangedProperty
    {
        /// <summary>
        /// Counts are long and start at 0. The three status counts are not checked against _total,
        /// so a Total of 10 with status counts of 4, 3 and 2 is kept as given.
        /// </summary>
        private long _total;
        private long _totalNotStarted;
        private long _totalIncomplete;
        private long _totalComplete;
        /// <summary>
        /// These initializers equal the decimal default, so they change no behaviour.
        /// </summary>
        private decimal _percentageNotStarted = 0;
        private decimal _percentageIncomplete = 0;
        private decimal _percentageComplete = 0;

        /// <summary>
        /// With DefaultValueHandling.Ignore, a Total of 0 is left out of serialized JSON. On
        /// reading, an absent "total" key leaves the field at its default of 0.
        /// </summary>
        [JsonProperty("total", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Total
        {
            get => _total;
            set
            {
                _total = value;
                // nameof keeps the notified name in step with the C# property if it is renamed,
                // while the JSON key stays "total".
                OnPropertyChanged(nameof(Total));
            }
        }

        [JsonProperty("totalnotstarted", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TotalNotStarted
        {
            get => _totalNotStarted;
            set
            {
                _totalNotStarted = value;
                OnPropertyChanged(nameof(TotalNotStarted));
            }
        }

        [JsonProperty("totalincomplete", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TotalIncomplete
        {
            get => _totalIncomplete;
            set
            {
                _totalIncomplete = value;
                OnPropertyChanged(nameof(TotalIncomplete));
            }
        }

        [JsonProperty("totalcomplete", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TotalComplete
        {
            get => _totalComplete;
            set
            {
                _totalComplete = value;
                OnPropertyChanged(nameof(TotalComplete));
            }
        }

        /// <summary>
        /// The percentages follow the same rule: a PercentageNotStarted of 0 is absent from the
        /// output, while 12.5 is written as "percentagenotstarted".
        /// </summary>
        [JsonProperty("percentagenotstarted", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageNotStarted
        {
            get => _percentageNotStarted;
            set
            {
                _percentageNotStarted = value;
                OnPropertyChanged(nameof(PercentageNotStarted));
            }
        }

        [JsonProperty("percentageincomplete", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageIncomplete
        {
            get => _percentageIncomplete;
            set
            {
                _percentageIncomplete = value;
                OnPropertyChanged(nameof(PercentageIncomplete));
            }
        }

        [JsonProperty("percentagecomplete", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageComplete
        {
            get => _percentageComplete;
            set
            {
                _percentageComplete = value;
                OnPropertyChanged(nameof(PercentageComplete));
            }
        }
    }
}
