/*
 * Carries the filter for a compliance report: an optional status, a list of object types and a
 * search string. Each setter stores its value and then raises OnPropertyChanged with the
 * property's name, on every assignment, including one that repeats the current value.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class Filter : NotifyChangedProperty
    {
        private int? _status;
        private List<ObjectType> _objectIds;
        private string _search;

        /// <summary>
        /// No per-property null or default handling is set, so whether a null status, list or
        /// search is written depends on the serializer settings in use.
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
