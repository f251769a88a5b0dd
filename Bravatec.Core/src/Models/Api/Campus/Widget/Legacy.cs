/*
 * Widget that adds two strings, Page and Query, to the shared Base fields. It derives from Base
 * directly, so it has no datasources.
 */
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Legacy : Base
    {
        public Legacy() { }

        private string _page;
        [JsonProperty("page")]
        public string Page
        {
            get { return _page; }
            set { _page = value; OnPropertyChanged("Page"); }
        }

        private string _query;
        [JsonProperty("query")]
        public string Query
        {
            get { return _query; }
            set { _query = value; OnPropertyChanged("Query"); }
        }
    }

}
