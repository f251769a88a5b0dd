/*
 * Site-level access entry implementing the IItem interface from Bravatec.Core.Interfaces.Api,
 * holding a site name, an access-type string and an active flag.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class SitePermission : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        private string _name;
        private string _accesstype;
        /// <summary>
        /// Active is a plain bool, so when the key is missing from the JSON it reads as false.
        /// </summary>
        private bool _active;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged(nameof(Id)); } }
        /// <summary>
        /// The JSON key is "siteName", not "name", so a payload that only carries "name" leaves
        /// this property null.
        /// </summary>
        [JsonProperty("siteName")]
        public string Name { get => _name; set { _name = value; OnPropertyChanged(nameof(Name)); } }
        [JsonProperty("accessType")]
        public string AccessType { get => _accesstype; set { _accesstype = value; OnPropertyChanged(nameof(AccessType)); } }
        [JsonProperty("active")]
        public bool Active { get => _active; set { _active = value; OnPropertyChanged(nameof(Active)); } }
        #endregion
    }
}
