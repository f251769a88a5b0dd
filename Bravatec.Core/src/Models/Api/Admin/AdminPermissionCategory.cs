/*
 * Groups AdminPermission records under a category name for JSON exchange.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminPermissionCategory : NotifyChangedProperty
    {
        private string _categoryname = default(string);

        [JsonProperty("categoryName")]
        public string CategoryName
        {
            get { return _categoryname; }
            set
            {
                _categoryname = value;
                OnPropertyChanged("CategoryName");
            }
        }

        /// <summary>
        /// Without JsonProperty the JSON key is the member name 'permissions'. The list starts
        /// null, and assigning it raises no change notification.
        /// </summary>
        public List<AdminPermission> permissions { get; set; }
    }
}
