/*
 * Abstract widget base that adds a list of DataSource entries. The JSON key is "datasources" even
 * though the property is named DataSource.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.Campus;


namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public abstract class BaseDataDriven:Base, IChannelObject, IWidgetObject
    {

        private List<DataSource> _dataSource;
        
        [JsonProperty("datasources")]
        public List<DataSource> DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; OnPropertyChanged("DataSource"); }
        }
    }
}
