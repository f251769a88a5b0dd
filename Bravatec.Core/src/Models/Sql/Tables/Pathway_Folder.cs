/*
 * Holds one pathway folder record that belongs to a pathway group. It can point to a parent, an
 * icon, a category, and a folder and an item template, all through nullable int ids, and it has
 * its own order index. The setters share one pattern: store the value, then raise
 * OnPropertyChanged with the property's name. The Json.NET attributes fix the snake_case keys this
 * class reads and writes.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Folder : NotifyChangedProperty
    {
        private int _id;
        private int _pathway_Group_Id;
        /// <summary>
        /// These ids are int?, so null stays distinct from 0. Callers must check HasValue before
        /// reading Value, because Value throws InvalidOperationException when the id is null.
        /// </summary>
        private int? _parent_Id;
        private string _description;
        private bool _active;
        private int? _icon_Id;
        private int? _order_Index;
        private int? _folder_Template_Id;
        private int? _item_Template_Id;
        private int? _category_Id;
        private int _create_Id;
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        /// <summary>
        /// Information is declared after the audit fields. Json.NET writes properties in
        /// declaration order unless an Order is set, so it comes last in serialized output.
        /// </summary>
        private string _information;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Pathway_Group_Id is a non-nullable int, unlike Parent_Id, so every folder carries a
        /// group id, and an unset one reads as 0.
        /// </summary>
        [JsonProperty("pathway_group_id")]
        public int Pathway_Group_Id { 
            get { return _pathway_Group_Id; }
            set { _pathway_Group_Id = value; OnPropertyChanged("Pathway_Group_Id"); }
        }
        [JsonProperty("parent_id")]
        public int? Parent_Id { 
            get { return _parent_Id; }
            set { _parent_Id = value; OnPropertyChanged("Parent_Id"); }
        }
        [JsonProperty("description")]
        public string Description { 
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        [JsonProperty("active")]
        public bool Active { 
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        [JsonProperty("icon_id")]
        public int? Icon_Id { 
            get { return _icon_Id; }
            set { _icon_Id = value; OnPropertyChanged("Icon_Id"); }
        }
        /// <summary>
        /// A nullable order index needs a rule for null when sorting. In C#, lifted comparisons
        /// such as a &lt; b return false if either side is null, while Comparer&lt;int?&gt;.Default
        /// orders null before any number.
        /// </summary>
        [JsonProperty("order_index")]
        public int? Order_Index { 
            get { return _order_Index; }
            set { _order_Index = value; OnPropertyChanged("Order_Index"); }
        }
        [JsonProperty("folder_template_id")]
        public int? Folder_Template_Id { 
            get { return _folder_Template_Id; }
            set { _folder_Template_Id = value; OnPropertyChanged("Folder_Template_Id"); }
        }
        [JsonProperty("item_template_id")]
        public int? Item_Template_Id { 
            get { return _item_Template_Id; }
            set { _item_Template_Id = value; OnPropertyChanged("Item_Template_Id"); }
        }
        [JsonProperty("category_id")]
        public int? Category_Id { 
            get { return _category_Id; }
            set { _category_Id = value; OnPropertyChanged("Category_Id"); }
        }
        [JsonProperty("create_id")]
        public int Create_Id { 
            get { return _create_Id; }
            set { _create_Id = value; OnPropertyChanged("Create_Id"); }
        }
        [JsonProperty("create_date")]
        public DateTime Create_Date { 
            get { return _create_Date; }
            set { _create_Date = value; OnPropertyChanged("Create_Date"); }
        }
        [JsonProperty("amend_id")]
        public int Amend_Id { 
            get { return _amend_Id; }
            set { _amend_Id = value; OnPropertyChanged("Amend_Id"); }
        }
        [JsonProperty("amend_date")]
        public DateTime Amend_Date { 
            get { return _amend_Date; }
            set { _amend_Date = value; OnPropertyChanged("Amend_Date"); }
        }
        [JsonProperty("information")]
        public string Information { 
            get { return _information; }
            set { _information = value; OnPropertyChanged("Information"); }
        }
        #endregion
    }
}
