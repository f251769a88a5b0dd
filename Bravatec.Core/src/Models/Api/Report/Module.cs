/*
 * Holds one navigation module as read from JSON through Newtonsoft.Json. Each module can carry
 * child modules in Sub_Items, so a whole menu arrives as a tree. Every setter stores the new value
 * and then calls the inherited OnPropertyChanged with nameof that property. The JsonProperty keys
 * fix the wire names independently of the C# names.
 */
using Newtonsoft.Json;

using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Report
{
    public class Module : NotifyChangedProperty
    {
        #region DB Fields

        private long _module_id;
        private string _name;
        private string _description;
        private bool _active;
        private int? _display_order;
        private bool _visibility;
        private string _controllerAction;
        private bool _access;
        private string _iconUrl;

        #endregion DB Fields

        #region Module Fields
        /// <summary>
        /// Not initialised, so a module whose JSON has no Sub_Items key keeps null here rather than
        /// an empty list. Code that walks the tree must check for null at each level.
        /// </summary>
        private List<Module> _subItems;

        #endregion Module Fields

        #region DB Properties

        [JsonProperty("Module_Id")]
        public long Module_Id { get { return _module_id; } set { _module_id = value; OnPropertyChanged(nameof(Module_Id)); } }

        [JsonProperty("Name")]
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged(nameof(Name)); } }

        [JsonProperty("Description")]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged(nameof(Description)); } }

        [JsonProperty("Active")]
        public bool Active { get { return _active; } set { _active = value; OnPropertyChanged(nameof(Active)); } }

        [JsonProperty("Display_Order")]
        public int? Display_Order { get { return _display_order; } set { _display_order = value; OnPropertyChanged(nameof(Display_Order)); } }

        [JsonProperty("Visibility")]
        public bool Visibility { get { return _visibility; } set { _visibility = value; OnPropertyChanged(nameof(Visibility)); } }

        [JsonProperty("Controller_Action")]
        public string Controller_Action { get { return _controllerAction; } set { _controllerAction = value; OnPropertyChanged(nameof(Controller_Action)); } }

        [JsonProperty("Icon_Url")]
        public string Icon_Url { get { return _iconUrl; } set { _iconUrl = value; OnPropertyChanged(nameof(Icon_Url)); } }

        [JsonProperty("Access")]
        public bool Access { get { return _access; } set { _access = value; OnPropertyChanged(nameof(Access)); } }

        /// <summary>
        /// Adding to or removing from this list never passes through the setter, so only replacing
        /// the whole list raises a change notification.
        /// </summary>
        [JsonProperty("Sub_Items")]
        public List<Module> Sub_Items { get { return _subItems; } set { _subItems = value; OnPropertyChanged(nameof(Sub_Items)); } }

        #endregion DB Properties
    }
}
