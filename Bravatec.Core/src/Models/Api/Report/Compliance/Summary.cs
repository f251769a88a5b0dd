/*
 * Holds the counts and percentages of a compliance report summary as a JSON-mapped model whose
 * changes are reported through the NotifyChangedProperty base. Each property pairs a private
 * backing field with a setter that stores the value first and then calls OnPropertyChanged with
 * the property's own name. Because of that order, a handler that reads the property during the
 * call already sees the new value. Newtonsoft.Json maps the properties to lowercase keys. Nothing
 * here computes or checks a value, so callers or the JSON source supply every count and
 * percentage.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class Summary : NotifyChangedProperty
    {
        /// <summary>
        /// The four counts start at 0, and nothing checks that Non_Compliant, Overdue and Compliant
        /// add up to Overall_Count.
        /// </summary>
        private long _overallCount;
        private long _nonCompliant;
        private long _overdue;
        private long _compliant;
        /// <summary>
        /// The explicit 0 equals decimal's default. The percentages are not derived from the
        /// counts: setting Compliant to 3 and Overall_Count to 4 still leaves PercentageCompliant
        /// at 0.
        /// </summary>
        private decimal _percentageCompliant = 0;
        private decimal _percentageNonCompliant = 0;
        private decimal _percentageOverdue = 0;

        /// <summary>
        /// DefaultValueHandling.Ignore drops the key when serializing a default value, so an
        /// Overall_Count of 0 writes no "overallcount" key. A reader that gets no such key keeps
        /// the field at 0.
        /// </summary>
        [JsonProperty("overallcount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Overall_Count
        {
            get => _overallCount;
            set
            {
                _overallCount = value;
                // There is no equality check, so assigning the same count again still calls
                // OnPropertyChanged.
                OnPropertyChanged(nameof(Overall_Count));
            }
        }

        [JsonProperty("noncompliant", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Non_Compliant
        {
            get => _nonCompliant;
            set
            {
                _nonCompliant = value;
                OnPropertyChanged(nameof(Non_Compliant));
            }
        }

        [JsonProperty("overdue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Overdue
        {
            get => _overdue;
            set
            {
                _overdue = value;
                OnPropertyChanged(nameof(Overdue));
            }
        }

        [JsonProperty("compliant", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Compliant
        {
            get => _compliant;
            set
            {
                _compliant = value;
                OnPropertyChanged(nameof(Compliant));
            }
        }

        /// <summary>
        /// Any value equal to zero, including 0.00m, is left out on serialization, so a zero
        /// percentage does not appear in the JSON at all.
        /// </summary>
        [JsonProperty("percentagecompliant", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageCompliant
        {
            get => _percentageCompliant;
            set
            {
                _percentageCompliant = value;
                OnPropertyChanged(nameof(PercentageCompliant));
            }
        }

        [JsonProperty("percentagenoncompliant", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageNonCompliant
        {
            get => _percentageNonCompliant;
            set
            {
                _percentageNonCompliant = value;
                OnPropertyChanged(nameof(PercentageNonCompliant));
            }
        }

        [JsonProperty("percentageoverdue", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal PercentageOverdue
        {
            get => _percentageOverdue;
            set
            {
                _percentageOverdue = value;
                OnPropertyChanged(nameof(PercentageOverdue));
            }
        }
    }
}
