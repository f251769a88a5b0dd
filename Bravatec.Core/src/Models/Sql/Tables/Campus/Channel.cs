/*
 * Describes one channel. A channel belongs to the object given by Object_Id and Object_Type_Id,
 * and has a name, a screen order, an active flag and create and amend dates. Each setter stores
 * the value and calls OnPropertyChanged with the property's name. Nothing here validates ranges or
 * links between the fields.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    public class Channel : NotifyChangedProperty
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

        private long _objectId;
        /// <summary>
        /// Serialized under the key Object_id, with a capital O. Any consumer matching keys exactly
        /// sees that spelling.
        /// </summary>
        [JsonProperty("Object_id")]
        public long Object_Id
        {
            get => _objectId;
            set 
            { 
                _objectId = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        private int _objectTypeId;
        [JsonProperty("object_type_id")]
        public int Object_Type_Id
        {
            get => _objectTypeId;
            set 
            { 
                _objectTypeId = value;
                OnPropertyChanged(nameof(Object_Type_Id));
            }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set 
            { 
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// A byte, so order values run only from 0 to 255. A larger number in the JSON cannot be
        /// held here.
        /// </summary>
        private byte _order;
        /// <summary>
        /// Order the channels are defined on the screen.
        /// </summary>
        [JsonProperty("order")]
        public byte Order
        {
            get => _order;
            set 
            { 
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }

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

        /// <summary>
        /// The field is typed System.DateTime and the property DateTime; these are the same type.
        /// Create_Date and Amend_Date are non-nullable, so if unset each is DateTime.MinValue.
        /// </summary>
        private System.DateTime _createDate;
        [JsonProperty("createdate")]
        public DateTime Create_Date
        {
            get => _createDate;
            set 
            { 
                _createDate = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }

        private System.DateTime _amendDate;
        [JsonProperty("amenddate")]
        public DateTime Amend_Date
        {
            get => _amendDate;
            set 
            { 
                _amendDate = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }
    }
}
