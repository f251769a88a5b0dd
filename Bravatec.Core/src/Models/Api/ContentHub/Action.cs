/*
 * Describes where a Content Hub item leads: a location string and a ViewType value.
 * OnPropertyChanged is raised on each set.
 */
using Bravatec.Core.Enums.ContentHub;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.ContentHub{
    public class Action : NotifyChangedProperty
    {

        #region "Variables"

        private string _location;
        private ViewType _viewType;

        #endregion

        public Action() { }

        #region "Interface Methods"

        [JsonProperty("location", NullValueHandling = NullValueHandling.Ignore)]
        public string Location
        {
            get { return _location; }
            set { _location = value; OnPropertyChanged("Location"); }
        }


        /// <summary>
        /// ViewType is an enum, so it is never null and the Ignore setting never drops it; when
        /// unset it is written as the enum's zero value.
        /// </summary>
        [JsonProperty("viewType", NullValueHandling = NullValueHandling.Ignore)]
        public ViewType ViewType
        {
            get { return _viewType; }
            set { _viewType = value; OnPropertyChanged("ViewType"); }
        }

        #endregion
    }
}
