/*
 * Describes one item attached to a reporting column: the item's id, owning column, item and table
 * ids, a description and type, and a key id with its description. Newtonsoft.Json maps each
 * property to the key in its JsonProperty attribute. Each setter stores the value and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class ReportingConfigColumnItem : NotifyChangedProperty
    {

        /// <summary>
        /// Id, ColumnId and ItemId are long, while ItemTableId and ItemKeyId are int, so assigning
        /// ReportingConfigColumn.Id (an int) to ColumnId widens implicitly but the reverse needs a
        /// cast.
        /// </summary>
        private long _id;
        private long _columnId;
        private long _itemId;
        private int _itemTableId;
        private string _itemDescription;
        /// <summary>
        /// ItemType is free text; no set of allowed values is enforced here.
        /// </summary>
        private string _itemType;
        private int _itemKeyId;
        private string _itemKeyDescription;

        [JsonProperty("id")]
        public long Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// The key is all lower case, "columnid", unlike the camel-case keys of the other members,
        /// so output JSON carries "columnid" and any consumer matching keys exactly must use that
        /// spelling.
        /// </summary>
        [JsonProperty("columnid")]
        public long ColumnId
        {
            get => _columnId; 
            set
            {
                _columnId = value;
                OnPropertyChanged("ColumnId");
            }
        }

        [JsonProperty("itemId")]
        public long ItemId
        {
            get => _itemId; 
            set
            {
                _itemId = value;
                OnPropertyChanged("ItemId");
            }
        }

        [JsonProperty("itemTableId")]
        public int ItemTableId
        {
            get => _itemTableId; 
            set
            {
                _itemTableId = value;
                OnPropertyChanged("ItemTableId");
            }
        }

        [JsonProperty("itemDescription")]
        public string ItemDescription
        {
            get => _itemDescription; 
            set
            {
                _itemDescription = value;
                OnPropertyChanged("ItemDescription");
            }
        }

        [JsonProperty("itemType")]
        public string ItemType
        {
            get => _itemType; 
            set
            {
                _itemType = value;
                OnPropertyChanged("ItemType");
            }
        }

        [JsonProperty("itemKeyId")]
        public int ItemKeyId
        {
            get => _itemKeyId; 
            set
            {
                _itemKeyId = value;
                OnPropertyChanged("ItemKeyId");
            }
        }

        [JsonProperty("itemKeyDescription")]
        public string ItemKeyDescription
        {
            get => _itemKeyDescription; 
            set
            {
                _itemKeyDescription = value;
                OnPropertyChanged("ItemKeyDescription");
            }
        }
    }
}
