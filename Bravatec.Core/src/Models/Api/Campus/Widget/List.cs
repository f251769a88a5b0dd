/*
 * Data-driven widget that adds lists of Campus.List actions and content, under the JSON keys
 * "action" and "content", alongside its datasources.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    /// <summary>
    /// This class takes no type parameters, so List&lt;...&gt; inside it still binds to the generic
    /// collection. Campus.List types are reached through the Api alias.
    /// </summary>
    public class List : BaseDataDriven
    {
        public List() { }

        private List<Api.Campus.List.Action> _action;
        [JsonProperty("action")]
        public List<Api.Campus.List.Action> Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }

        private List<Api.Campus.List.Content> _content;
        [JsonProperty("content")]
        public List<Api.Campus.List.Content> Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged("Content"); }
        }

    }
}
