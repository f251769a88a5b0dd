using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Reports
{
    /// <summary>
    /// One module row from the report module table, joined with the Module_Id from the module
    /// config.
    /// </summary>
    public class Get_Module : NotifyChangedProperty
    {
        /// <summary>
        /// Id of the module from the module table.
        /// </summary>
        private long? _id;
        /// <summary>
        /// JSON names here are PascalCase and match the property names, unlike the lowercase names
        /// used in the other procedure models.
        /// </summary>
        [JsonProperty("Id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Name of the module from the module table.
        /// </summary>
        private string _name;
        [JsonProperty("Name")]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }
        /// <summary>
        /// Desciption of the module from the module table.
        /// </summary>
        private string _description;
        [JsonProperty("Description")]
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        /// <summary>
        /// Category_Id of the module from the module table.
        /// </summary>
        private long? _category_id;
        /// <summary>
        /// Category_Id and Parent_Id are nullable; a null Parent_Id can be expected on a module at
        /// the top of the tree.
        /// </summary>
        [JsonProperty("Category_Id")]
        public long? Category_Id
        {
            get { return _category_id; }
            set { _category_id = value; OnPropertyChanged("Category_Id"); }
        }
        /// <summary>
        /// Parent_id of the module from the module table.
        /// </summary>
        private long? _parent_id;
        [JsonProperty("Parent_Id")]
        public long? Parent_Id
        {
            get { return _parent_id; }
            set { _parent_id = value; OnPropertyChanged("Parent_Id"); }
        }
        /// <summary>
        /// Active flag of the module from the module table.
        /// </summary>
        private bool _active;
        [JsonProperty("Active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// Display_Order of the module from the module table.
        /// </summary>
        private int? _display_order;
        [JsonProperty("Display_Order")]
        public int? Display_Order
        {
            get { return _display_order; }
            set { _display_order = value; OnPropertyChanged("Display_Order"); }
        }
        /// <summary>
        /// Module_Id of the module from the module config.
        /// </summary>
        private long _module_id;
        /// <summary>
        /// Module_Id is a non-nullable long, so a row with no config match reads as zero.
        /// </summary>
        [JsonProperty("Module_Id")]
        public long Module_Id
        {
            get { return _module_id; }
            set { _module_id = value; OnPropertyChanged("Module_Id"); }
        }
    }
}
