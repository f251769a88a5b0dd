/*
 * Abstract base for the campus widget types derived from it. It holds ids, a name, column and row
 * index and span, per-platform configurations and a style, each bound to a JSON key. Being
 * abstract, Newtonsoft cannot create it directly, so JSON must be read into a concrete subclass
 * such as List, Tile or Legacy. Setters store the value and then call OnPropertyChanged with the
 * property name.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using Bravatec.Core.Interfaces.Api.Campus;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public abstract class Base : NotifyChangedProperty, IChannelObject, IWidgetObject
    {
        /// <summary>
        /// Id ("id") and Widget_Id ("widget_id") are separate values; the code keeps both and never
        /// derives one from the other.
        /// </summary>
        private long _id;
        
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private string _name;
        
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name");}
        }

        /// <summary>
        /// The indexes and spans are short, so each must fit between −32768 and 32767 or Newtonsoft
        /// fails to read it. There is no range or overlap check here.
        /// </summary>
        private short _columnIndex;
        
        [JsonProperty("columnIndex")]
        public short Column_Index
        {
            get { return _columnIndex; }
            set { _columnIndex = value; OnPropertyChanged("Column_Index"); }
        }

        private short _colspan;
        
        [JsonProperty("colspan")]
        public short Colspan
        {
            get { return _colspan; }
            set { _colspan = value; OnPropertyChanged("Colspan"); }
        }

        private short _rowIndex;
        
        [JsonProperty("rowIndex")]
        public short Row_Index
        {
            get { return _rowIndex; }
            set { _rowIndex = value; OnPropertyChanged("Row_Index"); }
        }

        private short _rowspan;
        
        [JsonProperty("rowspan")]
        public short Rowspan
        {
            get { return _rowspan; }
            set { _rowspan = value; OnPropertyChanged("Rowspan"); }
        }

        /// <summary>
        /// The element type is an interface. When reading, Newtonsoft needs a converter or
        /// type-name settings to build concrete entries such as Mobile or Mvc.
        /// </summary>
        private List<IWidgetPlatformConfigurationObject> _platforms;
        
        [JsonProperty("platforms")]
        public List<IWidgetPlatformConfigurationObject> Platforms
        {
            get { return _platforms; }
            set { _platforms = value; OnPropertyChanged("Platforms"); }
        }

        private Api.Campus.List.Style _style;
        [JsonProperty("style")]
        public Api.Campus.List.Style Style
        {
            get { return _style; }
            set { _style = value; OnPropertyChanged("Style"); }
        }

        private long _widget_id;
        [JsonProperty("widget_id")]
        public long Widget_Id
        {
            get { return _widget_id; }
            set { _widget_id = value; OnPropertyChanged("Widget_Id"); }
        }
    }
}
