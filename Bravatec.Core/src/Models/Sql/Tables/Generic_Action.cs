/*
 * Holds one row of action data as a bindable model. Each property is backed by a private field,
 * and Json.NET maps it to the lower-case key in its JsonProperty attribute. Every setter stores
 * the value and then calls the base class's OnPropertyChanged with the property's name. The
 * setters run no checks and no equality test, so assigning the same value again still triggers the
 * notification, including when Json.NET fills the object while deserializing.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Generic_Action : NotifyChangedProperty
    {
        /// <summary>
        /// Id is the only nullable number here, so a JSON null or a missing id leaves it null.
        /// Json.NET rejects a JSON null for the other int and DateTime fields with an error, while
        /// a missing key leaves them at 0 or DateTime.MinValue.
        /// </summary>
        private int? _id;
        [JsonProperty("id")]
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The name passed to OnPropertyChanged is a plain string the compiler does not
                // check, so it must be changed along with the property whenever the property is
                // renamed.
                this.OnPropertyChanged("Id");
            }
        }

        private int _object_Id;
        [JsonProperty("object_id")]
        public int Object_Id
        {
            get { return _object_Id; }
            set
            {
                _object_Id = value;
                this.OnPropertyChanged("Object_Id");
            }
        }

        private int _object_Generic_Configuration_Table_Id;
        [JsonProperty("object_generic_configuration_table_id")]
        public int Object_Generic_Configuration_Table_Id
        {
            get { return _object_Generic_Configuration_Table_Id; }
            set
            {
                _object_Generic_Configuration_Table_Id = value;
                this.OnPropertyChanged("Object_Generic_Configuration_Table_Id");
            }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                this.OnPropertyChanged("Description");
            }
        }

        private int _generic_Action_Type_Id;
        [JsonProperty("generic_action_type_id")]
        public int Generic_Action_Type_Id
        {
            get { return _generic_Action_Type_Id; }
            set
            {
                _generic_Action_Type_Id = value;
                this.OnPropertyChanged("Generic_Action_Type_Id");
            }
        }

        /// <summary>
        /// Order is an Int16, so it holds only -32768 to 32767, and a JSON number outside that
        /// range fails conversion during deserialization.
        /// </summary>
        private Int16 _order;
        [JsonProperty("order")]
        public Int16 Order
        {
            get { return _order; }
            set
            {
                _order = value;
                this.OnPropertyChanged("Order");
            }
        }

        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                this.OnPropertyChanged("Active");
            }
        }

        private int _create_Id;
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
