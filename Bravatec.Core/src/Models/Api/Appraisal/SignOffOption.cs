/*
 * Represents one sign-off choice, an id and a name, as a JSON-mapped model whose setters call
 * OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class SignOffOption : NotifyChangedProperty
    {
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
        /// _name is a private auto-property rather than a field, and Name reads and writes it,
        /// adding the OnPropertyChanged call.
        /// </summary>
        private string _name { get; set; }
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
    }
}
