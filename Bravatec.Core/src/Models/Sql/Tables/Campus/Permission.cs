/*
 * Describes one permission entry with an id, a name, a short name, a description and a creation
 * date. Each setter stores the value and then calls OnPropertyChanged with the property's name.
 * Nothing here checks the names for uniqueness or emptiness.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Permissions table to control access at API and UI level.
    /// </summary>
    public class Permission : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set 
            { 
                _id = value; 
                OnPropertyChanged(nameof(Id)); 
            }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set 
            { 
                _name = value; 
                OnPropertyChanged(nameof(Name)); 
            }
        }

        private string _short_name;
        [JsonProperty("short_name")]
        public string Short_Name
        {
            get => _short_name;
            set 
            { 
                _short_name = value; 
                OnPropertyChanged(nameof(Short_Name)); 
            }
        }

        private string _description;
        /// <summary>
        /// The property is spelled Desription but maps to the JSON key description. Its setter
        /// passes nameof(Desription), so change notifications and code references must use that
        /// spelling.
        /// </summary>
        [JsonProperty("description")]
        public string Desription
        {
            get => _description;
            set 
            { 
                _description = value; 
                OnPropertyChanged(nameof(Desription)); 
            }
        }

        /// <summary>
        /// Non-nullable, so a permission built without a create_date carries DateTime.MinValue.
        /// </summary>
        private System.DateTime _create_Date;
        [JsonProperty("create_date")]
        public DateTime Create_Date
        {
            get => _create_Date;
            set 
            { 
                _create_Date = value; 
                OnPropertyChanged(nameof(Create_Date)); 
            }
        }
    }
}
