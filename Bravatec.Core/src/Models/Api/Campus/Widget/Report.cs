/*
 * Data-driven widget with the same extra members as the List widget: Campus.List actions under
 * "action" and content under "content", alongside the inherited datasources.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Report : BaseDataDriven
    {
        public Report() { }

        /// <summary>
        /// The setter replaces the whole list; changing items inside it does not pass through
        /// OnPropertyChanged.
        /// </summary>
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
