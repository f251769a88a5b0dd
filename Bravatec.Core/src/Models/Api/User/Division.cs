using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// A division links to its owning Company by nesting the whole object rather than an id.
    /// </summary>
    public class Division : NotifyChangedProperty
    {
        private long _id;
        /// <summary>
        /// The unique id of the division
        /// </summary>
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _description;
        /// <summary>
        /// The description of the object
        /// </summary>
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set 
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        private Company _company;
        /// <summary>
        /// The company the division belongs to
        /// </summary>
        [JsonProperty("company")]
        public Company Company
        {
            get { return _company; }
            set 
            {
                _company = value;
                OnPropertyChanged("Company");
            }
        }
    }
}
