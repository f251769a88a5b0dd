/*
 * Flat order summary with plain auto-properties and no change calls. It adds text such as
 * CompanyName, ContactName and PaymentType to the order figures.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class Order_View
    {
        public string ResellerGuid { get; set; }
        public string PromotionalCode { get; set; }
        /// <summary>
        /// PaymentDate and OrderDate are strings, not DateTime, so they hold whatever text arrives
        /// and must be parsed before any date arithmetic.
        /// </summary>
        public string PaymentDate { get; set; }
        public string PaymentType { get; set; }
        public Nullable<decimal> TotalOrderValueVAT { get; set; }
        public Nullable<decimal> TotalOrderValue { get; set; }
        public string SourceType { get; set; }
        public string OrderDate { get; set; }
        public Nullable<int> MultiUserId { get; set; }
        public Nullable<int> SingleUserId { get; set; }
        public int OrdersId { get; set; }
        public int ValidOrder { get; set; }
        public string CompanyName { get; set; }
        public string ContactName { get; set; }
        public int Active_Order_Details { get; set; }
        public Nullable<Int32> Renewal { get; set; }
    }
}
