/*
 * Wraps one page of swimlane items together with its PaginationResponse summary. Items is typed by
 * the ISwimlane interface, so Json.NET writes each entry with the members of its runtime type,
 * such as Compact or Detailed. Setters raise OnPropertyChanged.
 */
using Bravatec.Core.Interfaces.Api.ContentHub;
using Bravatec.Core.Interfaces.Reflection;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.ContentHub.Swimlane{

    public class SwimlaneResultset : NotifyChangedProperty
    {

        #region "Variables"

        private List<ISwimlane> _items;
        private PaginationResponse _summary;

        #endregion

        public SwimlaneResultset() { }

        #region "Interface Methods"

        [JsonProperty("items")]
        public List<ISwimlane> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); }
        }

        [JsonProperty("summary")]
        public PaginationResponse Summary
        {
            get { return _summary; }
            set { _summary = value; OnPropertyChanged("Summary"); }
        }

        #endregion
    }
}
