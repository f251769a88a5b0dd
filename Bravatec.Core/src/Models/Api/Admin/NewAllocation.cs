/*
 * Links a user group to an item, with a description, object type, table id and order id,
 * serialised under the camelCase keys given by JsonProperty. Each setter writes its field and then
 * calls OnPropertyChanged with the public property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class NewAllocation : NotifyChangedProperty
    {
        /// <summary>
        /// UserGroupId is stored in _objectid and ItemId in _linkid. The field names do not match
        /// the properties, so search by property name when changing either one.
        /// </summary>
        private int _objectid;
        private int _linkid;
        private string _description;
        private string _objectType;
        private int _tableId;
        private int _orderId;

        [JsonProperty("userGroupId")]
        public int UserGroupId { get => _objectid; 
            set
            {
                _objectid = value;
                OnPropertyChanged("UserGroupId");
            }
        }

        [JsonProperty("itemId")]
        public int ItemId { get => _linkid; 
            set
            {
                _linkid = value;
                OnPropertyChanged("ItemId");
            }
        }

        [JsonProperty("description")]
        public string Description { get => _description; 
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("objectType")]
        public string ObjectType { get => _objectType;
            set
            {
                _objectType = value;
                OnPropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// TableId and OrderId are plain ints, so a key absent from the JSON leaves 0.
        /// </summary>
        [JsonProperty("tableId")]
        public int TableId { get => _tableId; 
            set
            {
                _tableId = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("orderId")]
        public int OrderId { get => _orderId; 
            set
            {
                _orderId = value;
                OnPropertyChanged("OrderId");
            }
        }
    }
}
