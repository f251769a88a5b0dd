/*
 * Describes one reporting column by id, description, active flag and multi id. Newtonsoft.Json
 * writes it under the lower-case keys id, description, active and multiId. Each setter stores the
 * value and then calls OnPropertyChanged with the Pascal-case property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class ReportingConfigColumn : NotifyChangedProperty
    {

        private int _id;
        private string _description;
        /// <summary>
        /// Active is false on a new instance and when the JSON omits it.
        /// </summary>
        private bool _active;
        private int _multiId;

        [JsonProperty("id")]
        public int Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description; 
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get => _active; 
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        [JsonProperty("multiId")]
        public int MultiId
        {
            get => _multiId; 
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }
    }
}
