/*
 * Abstract base for a widget's platform configuration, giving each one a name under "name"; Mobile
 * and Mvc in this namespace extend it.
 */
using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.Campus;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget.Platform
{
    public abstract class Base : NotifyChangedProperty, IWidgetPlatformConfigurationObject
    {
        private string _name;
        
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name");}
        }

    }
}
