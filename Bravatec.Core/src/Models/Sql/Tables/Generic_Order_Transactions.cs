using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// One transaction on a generic order, with the rates it was charged at.
    /// </summary>
    public class Generic_Order_Transactions : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Unique identifier for the transaction
        /// </summary>
        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }


        private int _generic_Order_Id;
        /// <summary>
        /// Link to the generic order table
        /// </summary>
        [JsonProperty("generic_order_id")]
        public int Generic_Order_Id
        {
            get { return _generic_Order_Id; }
            set
            {
                _generic_Order_Id = value;
                this.OnPropertyChanged("Generic_Order_Id");
            }
        }


        /// <summary>
        /// Null when the transaction applies to the whole order rather than a single item.
        /// </summary>
        private int? _generic_Order_Item_Id;
        /// <summary>
        /// Link to the generic order item table, could be null
        /// </summary>
        [JsonProperty("generic_order_item_id")]
        public int? Generic_Order_Item_Id
        {
            get { return _generic_Order_Item_Id; }
            set
            {
                _generic_Order_Item_Id = value;
                this.OnPropertyChanged("Generic_Order_Item_Id");
            }
        }


        private int _generic_Transaction_Type_Id;
        /// <summary>
        /// Link to the Generic Transaction Type table
        /// </summary>
        [JsonProperty("generic_transaction_type_id")]
        public int Generic_Transaction_Type_Id
        {
            get { return _generic_Transaction_Type_Id; }
            set
            {
                _generic_Transaction_Type_Id = value;
                this.OnPropertyChanged("Generic_Transaction_Type_Id");
            }
        }


        private int _generic_Transaction_Method_Id;
        /// <summary>
        /// Link to the Generic Transaction Method table
        /// </summary>
        [JsonProperty("generic_transaction_method_id")]
        public int Generic_Transaction_Method_Id
        {
            get { return _generic_Transaction_Method_Id; }
            set
            {
                _generic_Transaction_Method_Id = value;
                this.OnPropertyChanged("Generic_Transaction_Method_Id");
            }
        }


        /// <summary>
        /// Decimal, so money values keep exact base ten digits without binary rounding.
        /// </summary>
        private decimal _rate;
        /// <summary>
        /// The rate of the transaction
        /// </summary>
        [JsonProperty("rate")]
        public decimal Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                this.OnPropertyChanged("Rate");
            }
        }


        /// <summary>
        /// A zero VAT rate means no VAT is included. The VAT is inside the rate, so it must not be
        /// added on top of it.
        /// </summary>
        private decimal _vAT_Rate;
        /// <summary>
        /// The percentage included in the transaction if zero then not included
        /// </summary>
        [JsonProperty("vat_rate")]
        public decimal VAT_Rate
        {
            get { return _vAT_Rate; }
            set
            {
                _vAT_Rate = value;
                this.OnPropertyChanged("VAT_Rate");
            }
        }


        /// <summary>
        /// A percentage. Whether it is applied before or after VAT is decided outside this class.
        /// </summary>
        private decimal _discount_Rate;
        /// <summary>
        /// The percentage discount applied to the transaction
        /// </summary>
        [JsonProperty("discount_rate")]
        public decimal Discount_Rate
        {
            get { return _discount_Rate; }
            set
            {
                _discount_Rate = value;
                this.OnPropertyChanged("Discount_Rate");
            }
        }


        /// <summary>
        /// Process id and date are nullable and stay null until the record is processed.
        /// </summary>
        private int? _process_Id;
        /// <summary>
        /// The Id of the process user
        /// </summary>
        [JsonProperty("process_id")]
        public int? Process_Id
        {
            get { return _process_Id; }
            set
            {
                _process_Id = value;
                this.OnPropertyChanged("Process_Id");
            }
        }


        private DateTime? _process_Date;
        /// <summary>
        /// The date the record was last processed
        /// </summary>
        [JsonProperty("process_date")]
        public DateTime? Process_Date
        {
            get { return _process_Date; }
            set
            {
                _process_Date = value;
                this.OnPropertyChanged("Process_Date");
            }
        }


        /// <summary>
        /// Create and amend fields are non-nullable, so an unset user id is 0 and an unset date is
        /// DateTime.MinValue.
        /// </summary>
        private int _create_Id;
        /// <summary>
        /// The id of the user that created the record
        /// </summary>
        [JsonProperty("create_id")]
        public int Create_Id
        {
            get { return _create_Id; }
            set
            {
                _create_Id = value;
                this.OnPropertyChanged("Create_Id");
            }
        }


        private DateTime _create_Date;
        /// <summary>
        /// The date the record was created
        /// </summary>
        [JsonProperty("create_date")]
        public DateTime Create_Date
        {
            get { return _create_Date; }
            set
            {
                _create_Date = value;
                this.OnPropertyChanged("Create_Date");
            }
        }


        private int _amend_Id;
        /// <summary>
        /// The id of the user that last amended the record
        /// </summary>
        [JsonProperty("amend_id")]
        public int Amend_Id
        {
            get { return _amend_Id; }
            set
            {
                _amend_Id = value;
                this.OnPropertyChanged("Amend_Id");
            }
        }


        private DateTime _amend_Date;
        /// <summary>
        /// The date the record was last amended
        /// </summary>
        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get { return _amend_Date; }
            set
            {
                _amend_Date = value;
                this.OnPropertyChanged("Amend_Date");
            }
        }
    }
}
