/*
 * One folder's contents as two lists, subfolders and items. Each list is replaced as a whole with
 * an OnPropertyChanged call, and stays null if never set or absent from the JSON.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class PathwayFolderContent : NotifyChangedProperty
    {
        private List<PathwayFolder> _subfolders;
        private List<PathwayItem> _items;

        [Newtonsoft.Json.JsonProperty("subfolders")]
        public List<PathwayFolder> Subfolders { get { return _subfolders; } set { _subfolders = value; OnPropertyChanged("Subfolders"); } }

        [Newtonsoft.Json.JsonProperty("items")]
        public List<PathwayItem> Items { get { return _items; } set { _items = value; OnPropertyChanged("Items"); } }
    }
}
