/*
 * Models for generic orders and their payments: an order header with totals, the items on an
 * order, the transactions recorded against items, and lookup records for item types and
 * transaction types. Generic_Order_Item can embed one Generic_Order_Transaction through
 * TransactionDetails, which is the only nesting; the other links are plain id values. Each class
 * declares all its backing fields together at the top, and each setter stores the value and then
 * calls OnPropertyChanged with the C# property name. Totals, paid amounts and outstanding balances
 * are stored as given, and nothing here derives one from another.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Generic_Orders
{
    /// <summary>
    /// Order header. Under DefaultValueHandling.Ignore, non-nullable members are dropped from JSON
    /// at their defaults: a Multi_Id or Contact_Id of 0 is not written, and neither is a CreateDate
    /// left at DateTime.MinValue. The nullable totals are dropped only when null, so a TotalPaid of
    /// 0 is still written.
    /// </summary>
    public class Generic_Order : NotifyChangedProperty, IItem
    {
        private long? _id;
        private DateTime _createDate;
        private string _po_number;
        private long _multi_Id;
        private long _contact_Id;
        private string _contactName;
        private decimal? _totalCost;
        private decimal? _totalPaid;
        private decimal? _outstanding;


        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        [JsonProperty("createDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreateDate { get => _createDate; set { _createDate = value; OnPropertyChanged("CreateDate"); } }
        [JsonProperty("po_number", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PoNumber { get => _po_number; set { _po_number = value; OnPropertyChanged("PoNumber"); } }
        [JsonProperty("multiId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Multi_Id { get => _multi_Id; set { _multi_Id = value; OnPropertyChanged("Multi_Id"); } }
        [JsonProperty("contactId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Contact_Id { get => _contact_Id; set { _contact_Id = value; OnPropertyChanged("Contact_Id"); } }
        [JsonProperty("contactName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ContactName { get => _contactName; set { _contactName = value; OnPropertyChanged("ContactName"); } }
        [JsonProperty("totalCost", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? TotalCost { get => _totalCost; set { _totalCost = value; OnPropertyChanged("TotalCost"); } }
        [JsonProperty("totalPaid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? TotalPaid { get => _totalPaid; set { _totalPaid = value; OnPropertyChanged("TotalPaid"); } }
        [JsonProperty("outstanding", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? Outstanding { get => _outstanding; set { _outstanding = value; OnPropertyChanged("Outstanding"); } }
    }
    /// <summary>
    /// A single transaction line. Amount, TransactionTypeId, TransactionDate and Transaction_Method
    /// are non-nullable, so under DefaultValueHandling.Ignore a zero Amount or a method of 0 is
    /// left out of the JSON entirely, and the receiver sees the key missing rather than 0. VAT,
    /// Rate and Discount are omitted only when null.
    /// </summary>
    public class Generic_Order_Transaction : NotifyChangedProperty, IItem
    {
        private long? _id;
        private long? _itemId;
        private decimal _amount;
        private long _transactionTypeId;
        private string _transactionType;
        private DateTime _transactionDate;
        private decimal? _vat;
        private decimal? _rate;
        private decimal? _Discount;
        private int _transactionMethod;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        [JsonProperty("itemId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? ItemId { get => _itemId; set { _itemId = value; OnPropertyChanged("ItemId"); } }
        [JsonProperty("amount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal Amount { get => _amount; set { _amount = value; OnPropertyChanged("Amount"); } }
        /// <summary>
        /// The transaction type is carried both as an id and as a name string; the two are set
        /// separately and nothing here keeps them in step.
        /// </summary>
        [JsonProperty("transactionTypeId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long TransactionTypeId { get => _transactionTypeId; set { _transactionTypeId = value; OnPropertyChanged("TransactionTypeId"); } }
        [JsonProperty("transactionType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string TransactionType { get => _transactionType; set { _transactionType = value; OnPropertyChanged("TransactionType"); } }
        [JsonProperty("transactionDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime TransactionDate { get => _transactionDate; set { _transactionDate = value; OnPropertyChanged("TransactionDate"); } }
        [JsonProperty("vat", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? VAT { get => _vat; set { _vat = value; OnPropertyChanged("VAT"); } }
        [JsonProperty("rate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? Rate { get => _rate; set { _rate = value; OnPropertyChanged("Rate"); } }
        [JsonProperty("discount", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal? Discount { get => _Discount; set { _Discount = value; OnPropertyChanged("Discount"); } }
        [JsonProperty("transactionMethod", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Transaction_Method { get => _transactionMethod; set { _transactionMethod = value; OnPropertyChanged("Transaction_Method"); } }
    }
    /// <summary>
    /// Order line item whose attributes mix two policies. The first five keys and
    /// transactiondetails use DefaultValueHandling.Ignore, while order_id, cost, paid and
    /// outstanding use NullValueHandling.Ignore. Under the latter, Cost, Paid and Outstanding are
    /// dropped only when null, and Order_Id, an int that can never be null, is always written, 0
    /// included.
    /// </summary>
    public class Generic_Order_Item : NotifyChangedProperty, IItem
    {
        private long? _id;
        private long _itemId;
        private string _itemDescription;
        private string _itemType;
        private int? _itemType_id;
        private int _order_id;
        private decimal? _cost;
        private decimal? _paid;
        private decimal? _outstanding;
        private Generic_Order_Transaction _transactionDetails;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        /// <summary>
        /// ItemId here is a non-nullable long and is omitted from JSON when 0. The transaction's
        /// ItemId is a nullable long and is omitted only when null.
        /// </summary>
        [JsonProperty("itemId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long ItemId { get => _itemId; set { _itemId = value; OnPropertyChanged("ItemId"); } }
        [JsonProperty("itemDescription", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ItemDescription { get => _itemDescription; set { _itemDescription = value; OnPropertyChanged("ItemDescription"); } }
        [JsonProperty("itemType", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Item_Type { get => _itemType; set { _itemType = value; OnPropertyChanged("Item_Type"); } }
        [JsonProperty("itemtype_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Item_Type_Id { get => _itemType_id; set { _itemType_id = value; OnPropertyChanged("Item_Type_Id"); } }
        [JsonProperty("order_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Order_Id { get => _order_id; set { _order_id = value; OnPropertyChanged("Order_Id"); } }
        [JsonProperty("cost", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Cost { get => _cost; set { _cost = value; OnPropertyChanged("Cost"); } }
        [JsonProperty("paid", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Paid { get => _paid; set { _paid = value; OnPropertyChanged("Paid"); } }
        [JsonProperty("outstanding", NullValueHandling = NullValueHandling.Ignore)]
        public decimal? Outstanding { get => _outstanding; set { _outstanding = value; OnPropertyChanged("Outstanding"); } }
        /// <summary>
        /// Holds at most one transaction per item; a null value leaves the transactiondetails key
        /// out.
        /// </summary>
        [JsonProperty("transactiondetails", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Generic_Order_Transaction TransactionDetails { get => _transactionDetails; set { _transactionDetails = value; OnPropertyChanged("TransactionDetails"); } }
    }
    /// <summary>
    /// Item type lookup record. ParentId is a plain int, so a value of 0 is omitted from the JSON
    /// under DefaultValueHandling.Ignore.
    /// </summary>
    public class Generic_Order_Item_Type : NotifyChangedProperty, IItem
    {
        private long? _id;
        private int _parentId;
        private string _itemDescription;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        [JsonProperty("parentId", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ParentId { get => _parentId; set { _parentId = value; OnPropertyChanged("ParentId"); } }
        [JsonProperty("itemDescription", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ItemDescription { get => _itemDescription; set { _itemDescription = value; OnPropertyChanged("ItemDescription"); } }
    }

    /// <summary>
    /// Transaction type lookup with only an id and a name, each omitted from JSON while null.
    /// </summary>
    public class Transaction_Type : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _name;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged("Id"); } }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name { get => _name; set { _name = value; OnPropertyChanged("Name"); } }

    }
}
