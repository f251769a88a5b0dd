/*
 * Id-and-name permission entry implementing the IItem interface from Bravatec.Core.Interfaces.Api;
 * under default serializer settings both keys are written even when null.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Permission : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        private string _name;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get { return _id; } set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("name")]
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged(nameof(Name)); } }
        #endregion
    }
}
