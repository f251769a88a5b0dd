/*
 * Extends the shared order header with OrdersId and an IgnoreAssignedVersions flag; both setters
 * call OnPropertyChanged on every set.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class Order : Base
    {
        /// <summary>
        /// Non-nullable, so an order read from JSON without "ordersId" keeps the default 0.
        /// </summary>
        private Int32 _ordersId;

        private Nullable<Boolean> _ignoreAssignedVersions;

        [Newtonsoft.Json.JsonProperty("ordersId")]
        public Int32 OrdersId
        {
            get { return _ordersId; }
            set
            {
                _ordersId = value;
                OnPropertyChanged("OrdersId");
            }
        }

        [Newtonsoft.Json.JsonProperty("ignoreAssignedVersions")]
        public Nullable<Boolean> IgnoreAssignedVersions
        {
            get { return _ignoreAssignedVersions; }
            set
            {
                _ignoreAssignedVersions = value;
                OnPropertyChanged("IgnoreAssignedVersions");
            }
        }
    }
}
