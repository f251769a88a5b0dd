/*
 * One step of a breadcrumb trail for resource categories: each row identifies an object by
 * Object_Id and Object_Table_Id and carries its description, the table's description, its Level, a
 * Root_Id and an int active value. Building an ordered trail from the rows is left to callers,
 * since nothing here sorts by Level. Each setter assigns its field and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Search_Resource_Categories_Breadcrumb : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private string _description;
        /// <summary>
        /// The key "object_table_description" is separate from "description", so a row carries two
        /// independent texts.
        /// </summary>
        private string _object_table_description;
        private int _active;
        private int _level;
        /// <summary>
        /// A long here but an int in Search_Resources_Breadcrumb, so copying this value into that
        /// row needs an explicit cast and overflows above int.MaxValue.
        /// </summary>
        private long _object_id;
        private int _object_table_id;
        /// <summary>
        /// An int here and a decimal in Search_Resources_Breadcrumb; the int converts to decimal
        /// implicitly when the two are compared.
        /// </summary>
        private int _root_id;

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
        public long Object_Id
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

        [JsonProperty("root_id")]
        public int Root_Id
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
