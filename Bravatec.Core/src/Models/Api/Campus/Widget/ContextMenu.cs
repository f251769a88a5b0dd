/*
 * Widget holding a list of Campus.List items under "items". The alias-qualified name avoids the
 * bare List, which inside this namespace means the Widget.List class.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;


namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class ContextMenu : Base
    {
        private List<Api.Campus.List.Item> _items;
        
        [JsonProperty("items")]
        public List<Api.Campus.List.Item> Items
        {
            get { return _items; }
            set { _items = value; OnPropertyChanged("Items"); }
        }
    }
}
