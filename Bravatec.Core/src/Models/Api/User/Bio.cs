/*
 * Holds the current user's bio, read from and written to the JSON key "description".
 */
using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// The bio of the current user
    /// </summary>
    public class Bio : NotifyChangedProperty
    {
        private string _description;
        
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set 
            {
                _description = value;
                // Raises the change notification after storing the new text.
                OnPropertyChanged("Description");
            }
        }
    }
}
