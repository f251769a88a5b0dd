/*
 * Describes a named, ordered group that links to a parent record and holds allocatable items. The
 * items come in two forms: a raw ItemsList string and a typed Items list. The class keeps no link
 * between the two, so callers must fill and read each one themselves. Each setter stores the value
 * and then raises a change notification.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class ConsoleTileUnlockGroup : NotifyChangedProperty
    {
        private int _id;
        private int _parentId;
        private int _parentTableId;
        private string _itemsList;
        /// <summary>
        /// Starts as an empty list, so Items is non-null on a new object. A null in the JSON or a
        /// setter call can still replace it with null.
        /// </summary>
        private List<AllocatableObject> _items = new List<AllocatableObject>();
        private string _groupName;
        private int _groupNameId;
        private int _order;

        /// <summary>
        /// The key casing varies here (Id, parentid, itemslist). Writes use these exact spellings,
        /// while Newtonsoft also matches keys case-insensitively on read.
        /// </summary>
        [JsonProperty("Id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [JsonProperty("parentid")]
        public int ParentId
        {
            get => _parentId;
            set
            {
                _parentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }

        [JsonProperty("parenttableid")]
        public int ParentTableId
        {
            get => _parentTableId;
            set
            {
                _parentTableId = value;
                OnPropertyChanged(nameof(ParentTableId));
            }
        }

        [JsonProperty("itemslist")]
        public string ItemsList
        {
            get => _itemsList;
            set
            {
                _itemsList = value;
                OnPropertyChanged(nameof(ItemsList));
            }
        }

        [JsonProperty("groupname")]
        public string GroupName
        {
            get => _groupName;
            set
            {
                _groupName = value;
                OnPropertyChanged(nameof(GroupName));
            }
        }

        /// <summary>
        /// GroupNameId and GroupName are set independently, and nothing checks that they agree.
        /// </summary>
        [JsonProperty("groupnameid")]
        public int GroupNameId
        {
            get => _groupNameId;
            set
            {
                _groupNameId = value;
                OnPropertyChanged(nameof(GroupNameId));
            }
        }

        /// <summary>
        /// A plain int, so a group whose JSON has no order key gets zero.
        /// </summary>
        [JsonProperty("order")]
        public int Order
        {
            get => _order;
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }

        [JsonProperty("items")]
        public List<AllocatableObject> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }
    }
}
