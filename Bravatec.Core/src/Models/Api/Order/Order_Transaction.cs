/*
 * Plain transaction row with auto-properties and no JSON attributes, so underscore names such as
 * Generic_Order_Id are the serialized keys.
 */
using System;

namespace Bravatec.Core.Models.Api.Order
{
    public class Order_Transaction
    {
        public int Id { get; set; }
        public int Generic_Order_Id { get; set; }
        public int Generic_Order_Item_Id { get; set; }
        public int Generic_Transaction_Type_Id { get; set; }
        public int Generic_Transaction_Method_Id { get; set; }
        public Nullable<int> Process_Id { get; set; }
        /// <summary>
        /// Rate, VAT_Rate and Discount_Rate are stored as given; no amount is computed from them
        /// here.
        /// </summary>
        public decimal Rate { get; set; }
        public decimal VAT_Rate { get; set; }
        public decimal Discount_Rate { get; set; }
        public Nullable<DateTime> Process_Date { get; set; }
        public DateTime Create_Date { get; set; }
        public DateTime Amend_Date { get; set; }
        public int Create_Id { get; set; }
        public int Amend_Id { get; set; }
    }
}
