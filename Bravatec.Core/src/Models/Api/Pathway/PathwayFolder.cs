/*
 * Pathway folder that adds allocation state, pathway and group ids, parent, category, icon,
 * ordering and free text to Base's id, description and path. Each setter stores the value, then
 * calls OnPropertyChanged with the property's name, without checking for a change.
 */
using System;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class PathwayFolder : Base
    {
        private bool _allocated;
        private long _pathway_Id;
        private int _pathway_Group_Id;
        private Nullable<Int32> _parent_Id;
        /// <summary>
        /// Allocation_Date is non-nullable, so a folder that was never given a date reads
        /// DateTime.MinValue rather than null, and a JSON null for it fails to deserialize.
        /// </summary>
        private DateTime _allocation_Date;
        private Nullable<Int32> _category_Id;
        private Nullable<Int32> _icon_Id;
        private Nullable<Int32> _order_index;
        private string _information;

        /// <summary>
        /// Allocated is a plain bool with no tie to Allocation_Date, so setting it to true leaves
        /// the date as it was.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("allocated")]
        public bool Allocated
        {
            get { return _allocated; }
            set
            {
                _allocated = value;
                OnPropertyChanged("Allocated");
            }
        }

        [Newtonsoft.Json.JsonProperty("pathway_Id")]
        public long Pathway_Id
        {
            get { return _pathway_Id; }
            set
            {
                _pathway_Id = value;
                OnPropertyChanged("Pathway_Id");
            }
        }

        [Newtonsoft.Json.JsonProperty("pathway_Group_Id")]
        public int Pathway_Group_Id
        {
            get { return _pathway_Group_Id; }
            set
            {
                _pathway_Group_Id = value;
                OnPropertyChanged("Pathway_Group_Id");
            }
        }

        [Newtonsoft.Json.JsonProperty("parent_Id")]
        public Nullable<Int32> Parent_Id
        {
            get { return _parent_Id; }
            set
            {
                _parent_Id = value;
                OnPropertyChanged("Parent_Id");
            }
        }

        [Newtonsoft.Json.JsonProperty("allocation_Date")]
        public DateTime Allocation_Date { get { return _allocation_Date; } set { _allocation_Date = value; OnPropertyChanged("Allocation_Date"); } }

        [Newtonsoft.Json.JsonProperty("category_Id")]
        public Nullable<Int32> Category_Id { get { return _category_Id; } set { _category_Id = value; OnPropertyChanged("Category_Id"); } }

        [Newtonsoft.Json.JsonProperty("icon_Id")]
        public Nullable<Int32> Icon_Id { get { return _icon_Id; } set { _icon_Id = value; OnPropertyChanged("Icon_Id"); } }

        /// <summary>
        /// The JSON key is "order_Index" while the field is _order_index; incoming data must use
        /// the key, not the field name. Null means no ordering value was supplied.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("order_Index")]
        public Nullable<Int32> Order_Index { get { return _order_index; } set { _order_index = value; OnPropertyChanged("Order_Index"); } }

        /// <summary>
        /// Unlike the other keys in this class, "Information" starts with a capital letter, and
        /// output carries that exact key.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("Information")]
        public string Information { get { return _information; } set { _information = value; OnPropertyChanged("Information"); } }
    }
}
