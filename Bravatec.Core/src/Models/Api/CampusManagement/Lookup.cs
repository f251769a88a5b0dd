/*
 * Minimal id-and-name pair implementing the CampusManagement IItem. User uses it for position,
 * division, site and company, and Course extends it. Both keys are left out of the JSON when null.
 */
using Bravatec.Core.Interfaces.Api.CampusManagement;
using Newtonsoft.Json;
using System.Linq;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Lookup : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _Id;
        private string _name;
        #endregion
        #region Public Properties
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id { get { return _Id; } set { _Id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
        #endregion
    }
}
