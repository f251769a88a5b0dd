/*
 * Describes a licence priority as an id, name, description and active flag, and is the type of
 * Licence.Priority. Each setter stores the value and then passes the property name to
 * OnPropertyChanged. Members at their type default are omitted from serialized JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Licence_Priority : NotifyChangedProperty, IItem
    {
        #region "Properties"
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Name and Description are separate strings with no link between them; a null value for
        /// either is left out of output.
        /// </summary>
        private string _name;

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _description;

        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// false is never written because it equals the bool default.
        /// </summary>
        private bool _active;

        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        #endregion
    }
}
