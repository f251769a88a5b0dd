/*
 * Records whether a module is active as an IItem that reports its changes, with each setter
 * storing the value and then calling OnPropertyChanged with its property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin.Company
{
    public class ModuleStatus : NotifyChangedProperty, IItem
    {

        private long? _id;
        /// <summary>
        /// Id is nullable, unlike ModuleId, and with no NullValueHandling an unset Id is written as
        /// "id": null.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private long _moduleid;
        [JsonProperty("moduleid")]
        public long ModuleId
        {
            get { return _moduleid; }
            set { _moduleid = value; OnPropertyChanged("ModuleId"); }
        }

        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }


    }
}
