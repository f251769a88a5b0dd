/*
 * Describes an object that can be allocated: an int id, a description, a string object type, and
 * int table and order ids. Setters store the value and then call OnPropertyChanged with the
 * property name, and the keys are camelCase through JsonProperty.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AllocatableObject : NotifyChangedProperty
    {

        /// <summary>
        /// All ids are int and default to 0, so a payload that omits 'id' or 'tableId' yields 0
        /// rather than an error. A JSON null for any of these int properties makes Newtonsoft throw
        /// during deserialization.
        /// </summary>
        private int _id = default(int);
        private string _description = default(string);
        private string _objectType = default(string);
        private int _tableId = default(int);
        private int _orderId = default(int);


        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("objectType")]
        public string ObjectType
        {
            get { return _objectType; }
            set
            {
                _objectType = value;
                OnPropertyChanged("ObjectType");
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

    }
}
