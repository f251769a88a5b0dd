/*
 * Data-driven widget that adds a Campus.List content list under "content". Unlike List and Report,
 * it has no "action" list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class UserProgress : BaseDataDriven
    {
        public UserProgress() { }

        /// <summary>
        /// Null until it is set or read from JSON; no empty list is created.
        /// </summary>
        private List<Api.Campus.List.Content> _content;
        [JsonProperty("content")]
        public List<Api.Campus.List.Content> Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged("Content"); }
        }

    }
}
