using Bravatec.Core.Enums.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    /// <summary>
    /// Each field starts as Mandatory. A payload missing a key leaves that field at Mandatory
    /// rather than the enum's zero value.
    /// </summary>
    public class Configuration : NotifyChangedProperty
    {
        /// <summary>
        /// The current selection for displaying position configuration on the user interface.
        /// </summary>
        private Visibility _position = Visibility.Mandatory;
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public Visibility Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged("Position"); }
        }

        /// <summary>
        /// The current selection for displaying site configuration on the user interface.
        /// </summary>
        private Visibility _site = Visibility.Mandatory;
        [JsonProperty("site", NullValueHandling = NullValueHandling.Ignore)]
        public Visibility Site
        {
            get { return _site; }
            set { _site = value; OnPropertyChanged("Site"); }
        }

        /// <summary>
        /// The current selection for displaying division configuration on the user interface.
        /// </summary>
        private Visibility _division = Visibility.Mandatory;
        /// <summary>
        /// The JSON key is spelled "divison". Changing the spelling changes the name sent and read.
        /// </summary>
        [JsonProperty("divison", NullValueHandling = NullValueHandling.Ignore)]
        public Visibility Division
        {
            get { return _division; }
            set { _division = value; OnPropertyChanged("Division"); }
        }


    }
}
