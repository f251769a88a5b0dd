using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reports
{
    /// <summary>
    /// One row of the module hierarchy, giving each module's root and parent and its depth in
    /// Level.
    /// </summary>
    public class Get_Module_Config_Lookup : NotifyChangedProperty
    {
        /// <summary>
        /// Module_Id of the module config Lookup.
        /// </summary>
        private long _module_id;
        [JsonProperty("Module_Id")]
        public long Module_Id
        {
            get { return _module_id; }
            set { _module_id = value; OnPropertyChanged("Module_Id"); }
        }
        /// <summary>
        /// Root_Module_Id of the module config Lookup.
        /// </summary>
        private long _root_module_id;
        /// <summary>
        /// Every id is non-nullable, so a module at the top of the hierarchy shows a real id or
        /// zero here, never null.
        /// </summary>
        [JsonProperty("Root_Module_Id")]
        public long Root_Module_Id
        {
            get { return _root_module_id; }
            set { _root_module_id = value; OnPropertyChanged("Root_Module_Id"); }
        }
        /// <summary>
        /// Parent_Module_Id of the module config Lookup.
        /// </summary>
        private long _parent_module_id;
        [JsonProperty("Parent_Module_Id")]
        public long Parent_Module_Id
        {
            get { return _parent_module_id; }
            set { _parent_module_id = value; OnPropertyChanged("Parent_Module_Id"); }
        }
        /// <summary>
        /// Module_Relation_Lookup_Id of the module config Lookup.
        /// </summary>
        private long _module_relation_lookup_id;
        [JsonProperty("Module_Relation_Lookup_Id")]
        public long Module_Relation_Lookup_Id
        {
            get { return _module_relation_lookup_id; }
            set { _module_relation_lookup_id = value; OnPropertyChanged("Module_Relation_Lookup_Id"); }
        }
        /// <summary>
        /// Active of the module config Lookup.
        /// </summary>
        private bool _active;
        [JsonProperty("Active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// Level of the module config Lookup.
        /// </summary>
        private int _level;
        /// <summary>
        /// Level is the depth of the module below Root_Module_Id.
        /// </summary>
        [JsonProperty("Level")]
        public int Level
        {
            get { return _level; }
            set { _level = value; OnPropertyChanged("Level"); }
        }
    }
}
