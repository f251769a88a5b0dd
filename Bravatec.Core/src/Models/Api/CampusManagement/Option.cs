/*
 * Option entry attached to a Feed, with an id, name and description. No null handling is set, so
 * under default serializer settings all three keys are written, as null when unset.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Option : NotifyChangedProperty
    {
        #region Private Fields
        private long? _id;
        private string _name;
        private string _description;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get { return _id; } set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("name")]
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged(nameof(Name)); } }
        [JsonProperty("description")]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged(nameof(Description)); } }
        #endregion
    }
}
