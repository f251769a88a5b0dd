/*
 * Order line with OrdersItemBase's fields plus OrdersDetailId and the OrdersId of its order. Both
 * ids are non-nullable and read 0 until set.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class OrdersItem : OrdersItemBase
    {
        private Int32 _ordersDetailId;

        private Int32 _ordersId;

        [Newtonsoft.Json.JsonProperty("ordersDetailId")]
        public Int32 OrdersDetailId { get { return _ordersDetailId; } set { _ordersDetailId = value; OnPropertyChanged("OrdersDetailId"); } }

        [Newtonsoft.Json.JsonProperty("ordersId")]
        public Int32 OrdersId { get { return _ordersId; } set { _ordersId = value; OnPropertyChanged("OrdersId"); } }
    }
}
