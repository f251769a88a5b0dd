/*
 * Wraps a PathwayGroup list under the JSON key "pathwayGroups"; only replacing the list, not
 * editing it, calls OnPropertyChanged.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class PathwayGroupCollection : NotifyChangedProperty
    {
        private List<PathwayGroup> _pathwayGroups;

        [Newtonsoft.Json.JsonProperty("pathwayGroups")]
        public List<PathwayGroup> PathwayGroups { get { return _pathwayGroups; } set { _pathwayGroups = value; OnPropertyChanged("PathwayGroups"); } }
    }
}
