/*
 * Defines the Content Hub page layout as JSON. Details holds the tabs for the main page and the
 * swimlanes that list content. A Swimlane names an endpoint with an action, a display type, an
 * order and a refresh flag, and a Tab carries a name, action, order and icon. Null members are
 * left out of the output, and each setter raises OnPropertyChanged with the property's name.
 */
using Bravatec.Core.Enums.ContentHub;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.ContentHub.Configuration{

    public class Details : NotifyChangedProperty
    {

        #region "Variables"

        private List<Tab> _tabs;
        /// <summary>
        /// Serialized under "Swimlanes" with a capital S, unlike the lower-case keys elsewhere.
        /// Json.NET still accepts "swimlanes" on reading, because its name lookup falls back to
        /// ignoring case.
        /// </summary>
        private List<Swimlane> _swimlanes;   

        #endregion

        public Details() { }

        #region "Interface Methods"

        /// <summary>
        /// The Tabs to show on the main Content Hub page
        /// </summary>
        [JsonProperty("tabs", NullValueHandling = NullValueHandling.Ignore)]
        public List<Tab> Tabs
        {
            get { return _tabs; }
            set { _tabs = value; OnPropertyChanged("Tabs"); }
        }

        /// <summary>
        /// The Swimlanes to display as nav for content
        /// </summary>
        [JsonProperty("Swimlanes", NullValueHandling = NullValueHandling.Ignore)]
        public List<Swimlane> Swimlanes
        {
            get { return _swimlanes; }
            set { _swimlanes = value; OnPropertyChanged("Swimlanes"); }
        }

        #endregion
    }

    /// <summary>
    /// One content row: Endpoint and Action give where its items come from and what opening one
    /// does, and Display chooses how it is rendered.
    /// </summary>
    public class Swimlane : NotifyChangedProperty
    {

        #region "Variables"

        private string _name;
        private string _endpoint;
        private Action _action;
        /// <summary>
        /// DisplayType is an enum, so it is always written, as its zero member when unset.
        /// </summary>
        private DisplayType _display;
        /// <summary>
        /// Order and Refresh are nullable, so an unset value is dropped from the JSON instead of
        /// being written as 0 or false.
        /// </summary>
        private int? _order = null;
        private bool? _refresh = null;

        #endregion

        public Swimlane() { }

        #region "Interface Methods"

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [JsonProperty("endpoint", NullValueHandling = NullValueHandling.Ignore)]
        public string Endpoint
        {
            get { return _endpoint; }
            set { _endpoint = value; OnPropertyChanged("Endpoint"); }
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public Action Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }

        [JsonProperty("display", NullValueHandling = NullValueHandling.Ignore)]
        public DisplayType Display
        {
            get { return _display; }
            set { _display = value; OnPropertyChanged("Display"); }
        }

        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public int? Order
        {
            get { return _order; }
            set { _order = value; OnPropertyChanged("Order"); }
        }

        [JsonProperty("refresh", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Refresh
        {
            get { return _refresh; }
            set { _refresh = value; OnPropertyChanged("Refresh"); }
        } 
        #endregion
    }

    /// <summary>
    /// A tab on the main page; Action, Order and Icon start null and are omitted until assigned.
    /// </summary>
    public class Tab : NotifyChangedProperty
    {

        #region "Variables"

        private string _name;
        private Action _action = null;
        private int? _order = null;
        private string _icon = null;

        #endregion

        public Tab() { }

        #region "Interface Methods"

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }   
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public Action Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }

        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public int? Order
        {
            get { return _order; }
            set { _order = value; OnPropertyChanged("Order"); }
        }

        [JsonProperty("icon", NullValueHandling = NullValueHandling.Ignore)]
        public string Icon
        {
            get { return _icon; }
            set { _icon = value; OnPropertyChanged("Icon"); }
        }

        #endregion
    }
}
