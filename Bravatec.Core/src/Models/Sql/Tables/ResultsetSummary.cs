/*
 * Carries a result set's overall count and its unacknowledged count, either of which may be null,
 * and raises PropertyChanged under the literal name when set.
 */
namespace Bravatec.Core.Models.Sql.Tables
{
    public class ResultsetSummary : NotifyChangedProperty
    {
        private long? _total_Count;
        public long? Total_Count { get { return _total_Count; } set { _total_Count = value; OnPropertyChanged("Total_Count"); } }

        private long? _unAcknowledged_Count;
        public long? UnAcknowledged_Count { get { return _unAcknowledged_Count; } set { _unAcknowledged_Count = value; OnPropertyChanged("UnAcknowledged_Count"); } }
    }
}
