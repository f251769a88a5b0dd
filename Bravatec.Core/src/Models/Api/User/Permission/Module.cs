/*
 * A node in a module permission tree: each Module holds an id, an On string, a list of Grant
 * entries and child modules of its own type, so permissions nest to any depth through Children.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.User.Permission
{
    public class Module : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        private string _on;
        [JsonProperty("on")]
        public string On
        {
            get { return _on; }
            set { _on = value; OnPropertyChanged("On"); }
        }
        private List<Grant> _grants;
        [JsonProperty("grants")]
        public List<Grant> Grants
        {
            get { return _grants; }
            set { _grants = value; OnPropertyChanged("Grants"); }
        }
        private List<Module> _children;
        /// <summary>
        /// Code that walks the tree recurses into each child's Children and must treat both a null
        /// and an empty list as having no child nodes, since either can come from JSON.
        /// </summary>
        [JsonProperty("children")]
        public List<Module> Children
        {
            get { return _children; }
            set { _children = value; OnPropertyChanged("Children"); }
        }
    }
}
