/*
 * Request body with paging values and a variable list, serialized with Newtonsoft.Json under the
 * lowercase names in its JsonProperty attributes. Each setter stores the value, then calls the
 * inherited OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus.Request
{
    public class WidgetList : NotifyChangedProperty
    {
        private short _pageSize;
        private short _page;
        private List<Variable> _variables;


        /// <summary>
        /// 分页大小
        /// </summary>
        [JsonProperty("pagesize")]
        public short PageSize
        {
            get
            {
                return _pageSize;
            }
            set
            {
                // No equality check comes before the notification, so assigning the same value
                // again still raises it; short caps the value at 32767.
                _pageSize = value;
                OnPropertyChanged("PageSize");
            }
        }

        /// <summary>
        /// 请求页
        /// </summary>
        [JsonProperty("page")]
        public short Page
        {
            get
            {
                return _page;
            }
            set
            {
                _page = value;
                OnPropertyChanged("Page");
            }
        }


        /// <summary>
        /// 参数数组
        /// </summary>
        [JsonProperty("variables")]
        public List<Variable> Variables
        {
            get
            {
                return _variables;
            }
            set
            {
                // Only replacing the whole list reaches this setter; adding or removing items in
                // the held list raises nothing here.
                _variables = value;
                OnPropertyChanged("Variables");
            }
        }
    }
}
