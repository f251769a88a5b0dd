/*
 * MVC platform configuration naming a controller, an action and a partial as JSON strings, plus
 * the name inherited from Platform.Base.
 */
using System;

using Newtonsoft.Json;
using Bravatec.Core.Interfaces.Api.Campus;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Campus.Widget.Platform
{
    /// <summary>
    /// Base here is Platform.Base, found first in namespace lookup, not the widget Base one level
    /// up.
    /// </summary>
    public class Mvc : Base
    {
        public Mvc() { }

        private string _controller;
        
        [JsonProperty("controller")]
        public string Controller
        {
            get { return _controller; }
            set { _controller = value; OnPropertyChanged("Controller"); }
        }

        private string _action;
        
        [JsonProperty("action")]
        public string Action
        {
            get { return _action; }
            set { _action = value; OnPropertyChanged("Action"); }
        }

        /// <summary>
        /// The class sets no defaults, so Partial, like Controller and Action, stays null until it
        /// is assigned or read.
        /// </summary>
        private string _partial;
        
        [JsonProperty("partial")]
        public string Partial
        {
            get { return _partial; }
            set { _partial = value; OnPropertyChanged("Partial"); }
        }
    }
}
