/*
 * One page of CampusManagement results: the items, plus a ResultsetSummary from the SQL table
 * models.
 */
using Bravatec.Core.Interfaces.Api.CampusManagement;
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class List : NotifyChangedProperty
    {
        #region Private Fields
        /// <summary>
        /// Items is typed on the CampusManagement IItem interface, so Newtonsoft can rebuild it
        /// from JSON only when a converter or type-name handling names the concrete class.
        /// </summary>
        private List<IItem> _items;
        private ResultsetSummary _summary;
        #endregion
        #region Public Properties
        [JsonProperty("items")]
        public List<IItem> Items { get => _items; set { _items = value; OnPropertyChanged(nameof(Items)); } }
        [JsonProperty("summary")]
        public ResultsetSummary Summary { get => _summary; set { _summary = value; OnPropertyChanged(nameof(Summary)); } }
        #endregion
    }
}
