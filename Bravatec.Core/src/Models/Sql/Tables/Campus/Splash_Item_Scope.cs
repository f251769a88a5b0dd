/*
 * Links one splash item to one scope target. The target is named by Object_Id together with
 * Object_Type_Id. The row also carries an amend date, an active flag and a description. Each
 * setter stores the value and then calls OnPropertyChanged with the property's name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Splash items can be allocated to multiple scopes.
    /// </summary>
    public class Splash_Item_Scope : NotifyChangedProperty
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

        /// <summary>
        /// Each instance holds exactly one splash item id. Giving a splash item several scopes
        /// therefore takes several instances sharing this value.
        /// </summary>
        private long _splash_item_id;
        [JsonProperty("splash_item_id")]
        public long Splash_Item_Id
        {
            get => _splash_item_id;
            set
            {
                _splash_item_id = value;
                OnPropertyChanged(nameof(Splash_Item_Id));
            }
        }

        /// <summary>
        /// Object_Id alone is not enough to name the target. It is read together with
        /// Object_Type_Id, so two scopes can share an Object_Id under different types.
        /// </summary>
        private long _object_id;
        [JsonProperty("object_id")]
        public long Object_Id
        {
            get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        private int _object_type_id;
        [JsonProperty("object_type_id")]
        public int Object_Type_Id
        {
            get => _object_type_id;
            set
            {
                _object_type_id = value;
                OnPropertyChanged(nameof(Object_Type_Id));
            }
        }

        /// <summary>
        /// Non-nullable and not updated by any setter here. It stays DateTime.MinValue until
        /// assigned.
        /// </summary>
        private DateTime _amend_date;
        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get => _amend_date;
            set
            {
                _amend_date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }

        /// <summary>
        /// Defaults to false, so a payload without active produces an inactive scope.
        /// </summary>
        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
    }
}
