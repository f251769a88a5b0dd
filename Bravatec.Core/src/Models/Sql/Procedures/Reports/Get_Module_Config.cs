using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reports
{
    /// <summary>
    /// One module config row linking a module to an object of a given type, with a string Value.
    /// </summary>
    public class Get_Module_Config : NotifyChangedProperty
    {
        /// <summary>
        /// Module_Id of the module config table.
        /// </summary>
        private long _module_id;
        [JsonProperty("Module_Id")]
        public long Module_Id
        {
            get { return _module_id; }
            set { _module_id = value; OnPropertyChanged("Module_Id"); }
        }
        /// <summary>
        /// Object_Id of the module config table.
        /// </summary>
        private long _object_id;
        /// <summary>
        /// Object_Id and Object_Type_Id are longs here, while the queued learning journey requests
        /// carry the id as long and the type as int.
        /// </summary>
        [JsonProperty("Object_Id")]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }
        /// <summary>
        /// Object_Type_Id of the module config table.
        /// </summary>
        private long _object_type_id;
        [JsonProperty("Object_Type_Id")]
        public long Object_Type_Id
        {
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }
        /// <summary>
        /// Module_Lookup_Id of the module config table.
        /// </summary>
        private long _module_lookup_id;
        [JsonProperty("Module_Lookup_Id")]
        public long Module_Lookup_Id
        {
            get { return _module_lookup_id; }
            set { _module_lookup_id = value; OnPropertyChanged("Module_Lookup_Id"); }
        }
        /// <summary>
        /// Active of the module config table.
        /// </summary>
        private bool _active;
        [JsonProperty("Active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// Value of the module config table.
        /// </summary>
        private string _value;
        /// <summary>
        /// Value is a free-form string whose meaning depends on Module_Lookup_Id.
        /// </summary>
        [JsonProperty("Value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }
    }
}
