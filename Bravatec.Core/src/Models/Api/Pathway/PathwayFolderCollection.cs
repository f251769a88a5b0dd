/*
 * Wraps a folder list under the JSON key "pathwayFolders"; only replacing the list, not editing
 * it, calls OnPropertyChanged.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class PathwayFolderCollection : NotifyChangedProperty
    {
        private List<PathwayFolder> _pathwayFolders;

        [Newtonsoft.Json.JsonProperty("pathwayFolders")]
        public List<PathwayFolder> PathwayFolders { get { return _pathwayFolders; } set { _pathwayFolders = value; OnPropertyChanged("PathwayFolders"); } }
    }
}
