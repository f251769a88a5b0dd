/*
 * Holds one pathway item record within a pathway group. It can have an optional parent, icon,
 * order index and category, and it carries an int action id with a string of action data. Every
 * setter writes its backing field and then raises OnPropertyChanged with the property's name.
 * Json.NET attributes give each property its snake_case key, and the nullable ids keep null
 * separate from 0.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Item : NotifyChangedProperty
    {
        private int _id;
        private int _pathway_Group_Id;
        private int? _parent_Id;
        private string _description;
        private bool _active;
        private int? _icon_Id;
        private int? _order_Index;
        /// <summary>
        /// Action_Id is a non-nullable int, so an item always has some action id, 0 if none was
        /// set. Action_Data is a free string that the setter stores unchecked.
        /// </summary>
        private int _action_Id;
        private string _action_Data;
        private int _create_Id;
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        /// <summary>
        /// Category_Id and Information are declared after the audit fields. By default Json.NET
        /// follows declaration order, so they are written last.
        /// </summary>
        private int? _category_Id;
        private string _information;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        [JsonProperty("pathway_group_id")]
        public int Pathway_Group_Id { 
            get { return _pathway_Group_Id; }
            set { _pathway_Group_Id = value; OnPropertyChanged("Pathway_Group_Id"); }
        }
        /// <summary>
        /// Parent_Id is int?, so code walking up the item tree must test HasValue before using
        /// Value, which throws InvalidOperationException when the id is null.
        /// </summary>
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
        /// When sorting by Order_Index, choose where nulls go: Comparer&lt;int?&gt;.Default places
        /// null before every number.
        /// </summary>
        [JsonProperty("order_index")]
        public int? Order_Index { 
            get { return _order_Index; }
            set { _order_Index = value; OnPropertyChanged("Order_Index"); }
        }
        [JsonProperty("action_id")]
        public int Action_Id { 
            get { return _action_Id; }
            set { _action_Id = value; OnPropertyChanged("Action_Id"); }
        }
        [JsonProperty("action_data")]
        public string Action_Data { 
            get { return _action_Data; }
            set { _action_Data = value; OnPropertyChanged("Action_Data"); }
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
        [JsonProperty("category_id")]
        public int? Category_Id { 
            get { return _category_Id; }
            set { _category_Id = value; OnPropertyChanged("Category_Id"); }
        }
        [JsonProperty("information")]
        public string Information { 
            get { return _information; }
            set { _information = value; OnPropertyChanged("Information"); }
        }
        #endregion
    }
}
