/*
 * Data-driven widget that adds three Campus.List lists, content, media and action, each under its
 * own JSON key and replaced whole through its setter. They sit alongside the inherited datasources
 * and Base layout fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Tile: BaseDataDriven
    {
        public Tile() { }
        
        private List<Api.Campus.List.Content> _content;
        [JsonProperty("content")]
        public List<Api.Campus.List.Content> Content
        {
            get { return _content; }
            set { _content = value; OnPropertyChanged("Content"); }
        }
        
        /// <summary>
        /// Among these widgets, only Tile has media; List and Report carry action and content but
        /// no media.
        /// </summary>
        private List<Api.Campus.List.Media> _media;
        [JsonProperty("media")]
        public List<Api.Campus.List.Media> Media
        {
            get { return _media; }
            set { _media = value; OnPropertyChanged("Media"); }
        }
        
        private List<Api.Campus.List.Action> _action;
        [JsonProperty("action")]
        public List<Api.Campus.List.Action> Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }
    }
}
