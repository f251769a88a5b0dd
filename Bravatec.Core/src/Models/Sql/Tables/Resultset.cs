/*
 * Bundles one page's items, typed as IItem so that different model types can share one list, with
 * a ResultsetSummary of its counts; both raise PropertyChanged when they are replaced.
 */
using Bravatec.Core.Interfaces.Api;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// One page of items with its summary.
    /// </summary>
    public class Resultset : NotifyChangedProperty
    {
        private List<IItem> _items;
        public List<IItem> Items { get { return _items; } set { _items = value; OnPropertyChanged("Items"); } }

        private ResultsetSummary _summary;
        public ResultsetSummary Summary { get { return _summary; } set { _summary = value; OnPropertyChanged("Summary"); } }
    }
}
