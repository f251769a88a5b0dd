/*
 * Pairs one OrderCreate header with its list of OrdersItemCreate lines, so both travel as one JSON
 * object under the keys "order" and "ordersItems".
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Order
{
    public class OrdersCombined : NotifyChangedProperty
    {
        private OrderCreate _order;
        private List<OrdersItemCreate> _ordersItems;

        [Newtonsoft.Json.JsonProperty("order")]
        public OrderCreate Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged("Order");
            }
        }

        /// <summary>
        /// Only replacing the whole list calls OnPropertyChanged; adding or removing items on the
        /// existing List does not.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ordersItems")]
        public List<OrdersItemCreate> OrdersItems
        {
            get { return _ordersItems; }
            set
            {
                _ordersItems = value;
                OnPropertyChanged("OrdersItems");
            }
        }
    }
}
