/*
 * Holds the same five values as AllocatableObject under the same camelCase JSON keys, but declares
 * Id as long? and implements IItem. Each setter stores its value and then calls OnPropertyChanged
 * with the property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class AllocatableObjectResultSet : NotifyChangedProperty, IItem
   {
       /// <summary>
       /// Because Id is a nullable long, a JSON null or a missing 'id' leaves it null instead of 0,
       /// and ids above int.MaxValue still fit. Code reading Id must handle null.
       /// </summary>
       private long? _id = default(long?);
       private string _description = default(string);
       private string _objectType = default(string);
       private int _tableId = default(int);
       private int _orderId = default(int);


        [JsonProperty("id")]
        public long? Id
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
