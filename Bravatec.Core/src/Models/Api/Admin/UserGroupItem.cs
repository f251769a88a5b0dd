/*
 * Models one item linked to a user group, with ids for the group, the row, its table and the item,
 * a type string, a description, an include flag and a linked-to id. It can be built empty, which
 * is the constructor Json.NET uses when reading JSON, or through the eight-argument constructor.
 * Either way every value passes through a setter that calls OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class UserGroupItem : NotifyChangedProperty
    {
        /// <summary>
        /// Leaves every int at 0, every string null and Include false until the setters run.
        /// </summary>
        public UserGroupItem() { }

        /// <summary>
        /// Assigns through the properties, so OnPropertyChanged fires once for each of the eight
        /// values. The arguments are positional and five of them are ints, so swapping two still
        /// compiles: new UserGroupItem(3, 10, 5, "x", 42, "d", true, 7) sets GroupId 3, Id 10,
        /// TableId 5, ItemId 42 and LinkedToId 7.
        /// </summary>
        public UserGroupItem(int groupid, int id, int tableid, string itemtype, int itemid, string itemdescription, bool include, int linkedtoid) {
            GroupId = groupid;
            Id = id;
            TableId = tableid;
            ItemType = itemtype;
            ItemId = itemid;
            ItemDescription = itemdescription;
            Include = include;
            LinkedToId = linkedtoid;
        }

        private int _groupId;
        private int _id;
        private int _tableId;
        private string _itemType;
        private int _itemId;
        private string _itemDescription;
        private bool _include;
        private int _linkedToId;

        [JsonProperty("groupId")]
        public int GroupId { get => _groupId; 
            set
            {
                _groupId = value;
                OnPropertyChanged("GroupId");
            }
        }

        [JsonProperty("id")]
        public int Id { get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("tableId")]
        public int TableId { get => _tableId;
            set
            {
                _tableId = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("itemType")]
        public string ItemType { get => _itemType; 
            set
            {
                _itemType = value;
                OnPropertyChanged("ItemType");
            }
        }

        [JsonProperty("itemId")]
        public int ItemId { get => _itemId; 
            set
            {
                _itemId = value;
                OnPropertyChanged("ItemId");
            }
        }


        [JsonProperty("itemDescription")]
        public string ItemDescription { get => _itemDescription; 
            set
            {
                _itemDescription = value;
                OnPropertyChanged("ItemDescription");
            }
        }

        [JsonProperty("include")]
        public bool Include { get => _include; 
            set
            {
                _include = value;
                OnPropertyChanged("Include");
            }
        }

        [JsonProperty("linkedToId")]
        public int LinkedToId { get => _linkedToId; 
            set
            {
                _linkedToId = value;
                OnPropertyChanged("LinkedToId");
            }
        }
    }
}
