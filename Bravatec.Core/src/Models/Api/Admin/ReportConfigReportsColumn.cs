/*
 * Describes one column placed in a report: its own id, the report and column ids, the column name,
 * three column-order values, and an include-in-overall flag with its own id. None of its
 * properties carries a JsonProperty attribute, so with default settings Newtonsoft.Json uses the
 * C# property names as keys. Each setter stores its value and then calls OnPropertyChanged with
 * the property name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class ReportConfigReportsColumn : NotifyChangedProperty
    {

        private int _id;
        private int _reportId;
        private int _columnId;
        private string _columnName;
        /// <summary>
        /// ColumnOrder, ColumnOrderId and ColumnOrderLookupId are separate ints that default to 0;
        /// this class does not tie them together or keep orders unique across columns.
        /// </summary>
        private int _columnOrder;
        private int _columnOrderId;
        private int _columnOrderLookupId;
        /// <summary>
        /// Starts as true, so a new instance, or one read from JSON without an IncludeInOverall
        /// key, counts as included until set false.
        /// </summary>
        private bool _includeInOverall = true;
        /// <summary>
        /// IncludeInOverallId is set independently of IncludeInOverall and defaults to 0.
        /// </summary>
        private int _includeInOverallId;

        public int Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public int ReportId
        {
            get => _reportId; 
            set
            {
                _reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        public int ColumnId
        {
            get => _columnId; 
            set
            {
                _columnId = value;
                OnPropertyChanged("ColumnId");
            }
        }

        public string ColumnName
        {
            get => _columnName; 
            set
            {
                _columnName = value;
                OnPropertyChanged("ColumnName");
            }
        }

        public int ColumnOrder
        {
            get => _columnOrder; 
            set
            {
                _columnOrder = value;
                OnPropertyChanged("ColumnOrder");
            }
        }

        public int ColumnOrderId
        {
            get => _columnOrderId; 
            set
            {
                _columnOrderId = value;
                OnPropertyChanged("ColumnOrderId");
            }
        }

        public int ColumnOrderLookupId
        {
            get => _columnOrderLookupId; 
            set
            {
                _columnOrderLookupId = value;
                OnPropertyChanged("ColumnOrderLookupId");
            }
        }

        public bool IncludeInOverall
        {
            get => _includeInOverall; 
            set
            {
                _includeInOverall = value;
                OnPropertyChanged("IncludeInOverall");
            }
        }

        public int IncludeInOverallId
        {
            get => _includeInOverallId; 
            set
            {
                _includeInOverallId = value;
                OnPropertyChanged("IncludeInOverallId");
            }
        }
    }
}
