using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Pathway
{
    /// <summary>
    /// Wrapper giving the JSON a named "pathways" array.
    /// </summary>
    public class PathwayCollection : NotifyChangedProperty
    {
        private List<Pathway> _pathways;

        [Newtonsoft.Json.JsonProperty("pathways")]
        public List<Pathway> Pathways { get { return _pathways; } set { _pathways = value; OnPropertyChanged("Pathways"); } }

        /// <summary>The same list as Pathways, under the name the app reads it by.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<Pathway> pathways { get { return Pathways; } set { Pathways = value; } }
    }
}
