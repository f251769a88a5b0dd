/*
 * Describes one allocation linking a user group to an item. It carries descriptions of both, a
 * table id, an order id, a mandatory value stored as an int, and a list of DependencyDetail
 * entries with a separate dependency count. Each setter stores its value and then calls
 * OnPropertyChanged with the public property name. Some public names differ from their backing
 * fields: UserGroupId is kept in _objectid and ItemId in _linkid, so search by the public name
 * when tracing reads and writes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Allocation : NotifyChangedProperty
    {

        private int _allocationId = default(int);
        private int _objectid = default(int);
        private string _userGroupDescription = default(string);

        private int _linkid = default(int);
        private string _itemDescription = default(string);

        private int _tableId = default(int);
        private int _orderId = default(int);
        /// <summary>
        /// DependencyCount is its own field and is not computed from Dependencies. If only one of
        /// them is set, the two can disagree.
        /// </summary>
        private int _dependencyCount = default(int);
        private int _mandatory = default(int);
        /// <summary>
        /// The list starts null. Replacing it raises a notification, but adding to or removing from
        /// the existing list does not call OnPropertyChanged.
        /// </summary>
        private List<DependencyDetail> _dependencies = default(List<DependencyDetail>);


        [JsonProperty("allocationId")]
        public int AllocationId
        {
            get { return _allocationId; }
            set
            {
                _allocationId = value;
                OnPropertyChanged("AllocationId");
            }
        }

        [JsonProperty("userGroupId")]
        public int UserGroupId
        {
            get { return _objectid; }
            set
            {
                _objectid = value;
                OnPropertyChanged("UserGroupId");
            }
        }

        [JsonProperty("userGroupDescription")]
        public string UserGroupDescription
        {
            get { return _userGroupDescription; }
            set
            {
                _userGroupDescription = value;
                OnPropertyChanged("UserGroupDescription");
            }
        }

        [JsonProperty("itemId")]
        public int ItemId
        {
            get { return _linkid; }
            set
            {
                _linkid = value;
                OnPropertyChanged("ItemId");
            }
        }

        [JsonProperty("itemDescription")]
        public string ItemDescription
        {
            get { return _itemDescription; }
            set
            {
                _itemDescription = value;
                OnPropertyChanged("ItemDescription");
            }
        }

        [JsonProperty("tableId")]
        public int TableId
        {
            get { return _tableId; }
            set
            {
                _tableId = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("orderId")]
        public int OrderId
        {
            get { return _orderId; }
            set
            {
                _orderId = value;
                OnPropertyChanged("OrderId");
            }
        }

        [JsonProperty("dependencyCount")]
        public int DependencyCount
        {
            get { return _dependencyCount; }
            set
            {
                _dependencyCount = value;
                OnPropertyChanged("DependencyCount");
            }
        }

        /// <summary>
        /// Mandatory holds whatever integer the JSON supplies; the code stores it without giving
        /// particular values any meaning.
        /// </summary>
        [JsonProperty("mandatory")]
        public int Mandatory
        {
            get { return _mandatory; }
            set
            {
                _mandatory = value;
                OnPropertyChanged("Mandatory");
            }
        }

        [JsonProperty("dependencies")]
        public List<DependencyDetail> Dependencies
        {
            get { return _dependencies; }
            set
            {
                _dependencies = value;
                OnPropertyChanged("Dependencies");
            }
        }
    }
}
