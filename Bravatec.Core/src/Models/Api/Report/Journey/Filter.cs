/*
 * Carries the filter for a journey report: an optional status, a list of object types and a search
 * string. Each setter stores its value and then raises OnPropertyChanged with the property name.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Report.Journey
{
    public class Filter : NotifyChangedProperty
    {
        private int? _status;
        private List<ObjectType> _objectIds;
        private string _search;

        /// <summary>
        /// No per-property null handling is set, so a null status or search is written or skipped
        /// according to the serializer settings.
        /// </summary>
        [JsonProperty("status")]
        public int? Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// ObjectType here resolves to the Journey namespace's class, not the Compliance one with
        /// the same shape.
        /// </summary>
        [JsonProperty("objectIds")]
        public List<ObjectType> ObjectIds
        {
            get { return _objectIds; }
            set
            {
                _objectIds = value;
                OnPropertyChanged("ObjectIds");
            }
        }

        [JsonProperty("search")]
        public string Search
        {
            get { return _search; }
            set
            {
                _search = value;
                OnPropertyChanged("Search");
            }
        }
    }
}
