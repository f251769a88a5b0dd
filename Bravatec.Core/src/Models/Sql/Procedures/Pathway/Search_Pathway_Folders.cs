/*
 * Defines two JSON-mapped results for folder search. Search_Pathway_Folders holds a folder's id,
 * description and optional active flag. Search_Pathway_Folders_Breadcrumb also carries a level, an
 * object id, an object table id and description, and a root id for each entry. Both read and write
 * keys through Newtonsoft.Json attributes, and every setter calls OnPropertyChanged with the
 * property's name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
    public class Search_Pathway_Folders : NotifyChangedProperty
    {
        #region Properties

        private long _id;

        [JsonProperty(PropertyName = "id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private string _description;

        /// <summary>
        /// The property here is the lower-case description and notifies "description", unlike
        /// Search_Pathway_Folders_Breadcrumb.Description. Code that binds to or listens for this
        /// property by name must use the lower-case form for this class.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("description"); }
        }

        /// <summary>
        /// Active is bool?, so a JSON null or an absent "active" key leaves it null rather than
        /// false, and readers must handle three states.
        /// </summary>
        private bool? _active;

        [JsonProperty(PropertyName = "active")]
        public bool? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        #endregion
    }

    public class Search_Pathway_Folders_Breadcrumb : NotifyChangedProperty
    {
        #region Properties

        private long _id;

        [JsonProperty(PropertyName = "id")]
        public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private string _description;

        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private string _object_table_description;

        [JsonProperty(PropertyName = "object_table_description")]
        public string Object_Table_Description
        {
            get { return _object_table_description; }
            set { _object_table_description = value; OnPropertyChanged("Object_Table_Description"); }
        }

        private bool? _active;

        [JsonProperty(PropertyName = "active")]
        public bool? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        /// <summary>
        /// Level is an int set from the "level" key; this class sets no range on it.
        /// </summary>
        private int _level;

        [JsonProperty(PropertyName = "level")]
        public int Level
        {
            get { return _level; }
            set { _level = value; OnPropertyChanged("Level"); }
        }

        private long _object_id;

        [JsonProperty(PropertyName = "object_id")]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        private int _object_table_id;

        [JsonProperty(PropertyName = "object_table_id")]
        public int Object_Table_Id
        {
            get { return _object_table_id; }
            set { _object_table_id = value; OnPropertyChanged("Object_Table_Id"); }
        }

        /// <summary>
        /// Root_Id and Object_Id are long while Object_Table_Id is int, so each must match the
        /// width of its JSON value. A missing key leaves any of them 0.
        /// </summary>
        private long _root_id;

        [JsonProperty(PropertyName = "root_id")]
        public long Root_Id
        {
            get { return _root_id; }
            set { _root_id = value; OnPropertyChanged("Root_Id"); }
        }

        #endregion
    }
}
