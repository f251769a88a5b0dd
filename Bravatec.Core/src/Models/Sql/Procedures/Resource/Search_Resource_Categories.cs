/*
 * Search result row for a resource category: an int id, a description and an int active value,
 * with each setter storing its value and then calling OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Search_Resource_Categories : NotifyChangedProperty
    {
        #region Variables
        private int _resourcecategoryid;
        private string _description;
        private int _active; 
        #endregion

        #region Properties

        [JsonProperty("resourcecategoryid")]
        public int ResourceCategoryId
        {
            get => _resourcecategoryid;
            set
            {
                _resourcecategoryid = value;
                OnPropertyChanged("ResourceCategoryId");
            }
        }

        /// <summary>
        /// The property is named description in lower case and notifies with "description"; C#
        /// member names are case-sensitive, so bindings and reflection must use that exact casing.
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
