/*
 * Search result row for a resource: a decimal id, a description and an int active value, with each
 * setter storing its value and then calling OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Search_Resources : NotifyChangedProperty
    {
        #region Variables

        /// <summary>
        /// A decimal on the key "resourceid", whereas Get_ResourcesExport reads the same key into a
        /// long.
        /// </summary>
        private decimal _resourceid; 
        private string _description; 
        private int _active; 
        #endregion

        #region Properties

        [JsonProperty("resourceid")]
        public decimal ResourceId
        {
            get => _resourceid;
            set
            {
                _resourceid = value;
                OnPropertyChanged("ResourceId");
            }
        }

        /// <summary>
        /// A lower-case property name notified as "description", matching
        /// Search_Resource_Categories rather than the capitalised Description used elsewhere.
        /// </summary>
        [JsonProperty("description")]
        public string description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("description");
            }
        }

        [JsonProperty("active")]
        public int Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        #endregion
    }
}
