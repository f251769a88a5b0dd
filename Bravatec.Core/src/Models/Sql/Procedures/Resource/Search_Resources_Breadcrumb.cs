/*
 * Breadcrumb row for resources that reads the same keys as Search_Resource_Categories_Breadcrumb
 * but with different numeric types: Object_Id is an int and Root_Id is a decimal. Rows differ by
 * Level, and putting them in order is done by callers. Each setter stores its value and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Search_Resources_Breadcrumb : NotifyChangedProperty
    {
        #region Variables
        
        private long _id; 
        private string _description; 
        private string _object_table_description; 
        private int _active; 
        private int _level; 
        /// <summary>
        /// An int, so a JSON number above int.MaxValue (2,147,483,647) fails to read here, even
        /// though the long Object_Id of the category breadcrumb accepts it.
        /// </summary>
        private int _object_id; 
        private int _object_table_id; 
        private decimal _root_id;
        
        #endregion

        #region Properties

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("object_table_description")]
        public string Object_Table_Description
        {
            get => _object_table_description;
            set
            {
                _object_table_description = value;
                OnPropertyChanged("Object_Table_Description");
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

        /// <summary>
        /// Stored as delivered; no check ties it to the other rows of the same trail.
        /// </summary>
        [JsonProperty("level")]
        public int Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged("Level");
            }
        }

        [JsonProperty("object_id")]
        public int Object_Id
        {
            get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged("Object_Id");
            }
        }

        [JsonProperty("object_table_id")]
        public int Object_Table_Id
        {
            get => _object_table_id;
            set
            {
                _object_table_id = value;
                OnPropertyChanged("Object_Table_Id");
            }
        }

        /// <summary>
        /// A decimal on "root_id"; comparing it with the int Root_Id of the category breadcrumb
        /// converts the int to decimal implicitly.
        /// </summary>
        [JsonProperty("root_id")]
        public decimal Root_Id
        {
            get => _root_id;
            set
            {
                _root_id = value;
                OnPropertyChanged("Root_Id");
            }
        }

        #endregion
    }
}
