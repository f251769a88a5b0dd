/*
 * Supplies the fields every swimlane item shares: a name, icon, action, route data list and
 * product type. They sit behind the ISwimlane interface, so Compact and Detailed items can share
 * one list. RouteData pairs a route name with a string value. Setters raise OnPropertyChanged, and
 * null members are dropped from the JSON.
 */
using Bravatec.Core.Enums.Sql;
using Bravatec.Core.Interfaces.Api.ContentHub;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.ContentHub.Swimlane{
   
    /// <summary>
    /// Abstract with a protected constructor, so only subclasses such as Compact and Detailed can
    /// be created.
    /// </summary>
    public abstract class Base : NotifyChangedProperty, ISwimlane
    {

        #region "Variables"

        private string _name;
        private string _icon = null;
        private Action _action = null;
        private List<RouteData> _routeData = null;
        private TableType _productType;

        #endregion

        protected Base() { }

        #region "Interface Methods"

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }   
            set { _name = value; OnPropertyChanged("Name"); }
        }

        [JsonProperty("icon", NullValueHandling = NullValueHandling.Ignore)]
        public string Icon
        {
            get { return _icon; }
            set { _icon = value; OnPropertyChanged("Icon"); }
        }

        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public Action Action 
        { 
            get { return _action; } 
            set { _action = value; OnPropertyChanged("Action"); } 
        }

        [JsonProperty("routeData", NullValueHandling = NullValueHandling.Ignore)]
        public List<RouteData> RouteData
        {
            get { return _routeData; } 
            set { _routeData = value; OnPropertyChanged("RouteData"); } 
        }

        /// <summary>
        /// Written under the lower-case key "producttype". TableType is an enum, so it is always
        /// present, as its zero member when unset.
        /// </summary>
        [JsonProperty("producttype", NullValueHandling = NullValueHandling.Ignore)]
        public TableType ProductType 
        { 
            get { return _productType; } 
            set { _productType = value; OnPropertyChanged("ProductType"); } 
        }

        #endregion
    }

    /// <summary>
    /// One element of RouteData; both strings start null and are omitted from the JSON until set.
    /// </summary>
    public class RouteData : NotifyChangedProperty
    {

        #region "Variables"

        private string _routeName;
        private string _value;

        #endregion

        public RouteData() { }

        #region "Interface Methods"

        [JsonProperty("routeName", NullValueHandling = NullValueHandling.Ignore)]
        public string RouteName
        {
            get { return _routeName; }
            set { _routeName = value; OnPropertyChanged("RouteName"); }
        }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        #endregion

    }
}
