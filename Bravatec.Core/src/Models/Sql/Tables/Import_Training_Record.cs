/*
 * Holds one row of a training-record import: batch ids, a parent id, object and product
 * references, course-like details, dates, and processing status. Each setter stores into its field
 * and then passes the property's name to OnPropertyChanged from NotifyChangedProperty. The
 * JsonProperty attributes give the snake_case keys for Newtonsoft.Json. An object and a product
 * can each be given by a numeric id or a lookup string, and nothing here resolves one from the
 * other or requires either.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Import_Training_Record : NotifyChangedProperty
    {
        /// <summary>
        /// The ids are long, like those of Import_MultiUsers, so values beyond the int range fit.
        /// </summary>
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private long _batch_Id;
        [JsonProperty("batch_id")]
        public long Batch_Id
        {
            get
            {
                return _batch_Id;
            }
            set
            {
                _batch_Id = value;
                OnPropertyChanged("Batch_Id");
            }
        }

        /// <summary>
        /// Non-nullable here, unlike in Import_MultiUsers. A missing batch_reference_id leaves 0,
        /// and a JSON null makes deserialization fail.
        /// </summary>
        private long _batch_Reference_Id;
        [JsonProperty("batch_reference_id")]
        public long Batch_Reference_Id
        {
            get
            {
                return _batch_Reference_Id;
            }
            set
            {
                _batch_Reference_Id = value;
                OnPropertyChanged("Batch_Reference_Id");
            }
        }

        /// <summary>
        /// A long with no nullable form, so a row with no parent_multiid holds 0.
        /// </summary>
        private long _parent_MultiId;
        [JsonProperty("parent_multiid")]
        public long Parent_MultiId
        {
            get
            {
                return _parent_MultiId;
            }
            set
            {
                _parent_MultiId = value;
                OnPropertyChanged("Parent_MultiId");
            }
        }

        /// <summary>
        /// Object_Id and Object_Lookup_Reference are independent, so a row may carry either, both
        /// or neither.
        /// </summary>
        private long? _object_Id;
        [JsonProperty("object_id")]
        public long? Object_Id
        {
            get
            {
                return _object_Id;
            }
            set
            {
                _object_Id = value;
                OnPropertyChanged("Object_Id");
            }
        }

        private string _object_Lookup_Reference;
        [JsonProperty("object_lookup_reference")]
        public string Object_Lookup_Reference
        {
            get
            {
                return _object_Lookup_Reference;
            }
            set
            {
                _object_Lookup_Reference = value;
                OnPropertyChanged("Object_Lookup_Reference");
            }
        }

        /// <summary>
        /// int? here, while Generic_Variables declares the same key as a non-nullable int.
        /// </summary>
        private int? _object_Generic_Configuration_Table_Id;
        [JsonProperty("object_generic_configuration_table_id")]
        public int? Object_Generic_Configuration_Table_Id
        {
            get
            {
                return _object_Generic_Configuration_Table_Id;
            }
            set
            {
                _object_Generic_Configuration_Table_Id = value;
                OnPropertyChanged("Object_Generic_Configuration_Table_Id");
            }
        }

        private string _description;
        [JsonProperty("description")]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Both dates are non-nullable, so absent keys give DateTime.MinValue. Nothing checks that
        /// End_Date is not before Start_Date.
        /// </summary>
        private DateTime  _start_Date;
        [JsonProperty("start_date")]
        public DateTime  Start_Date
        {
            get
            {
                return _start_Date;
            }
            set
            {
                _start_Date = value;
                OnPropertyChanged("Start_Date");
            }
        }

        private DateTime  _end_Date;
        [JsonProperty("end_date")]
        public DateTime  End_Date
        {
            get
            {
                return _end_Date;
            }
            set
            {
                _end_Date = value;
                OnPropertyChanged("End_Date");
            }
        }

        /// <summary>
        /// Outcome is free text and is separate from Outcome_Id and Outcome_Details below. None of
        /// them is set from the others.
        /// </summary>
        private string _outcome;
        [JsonProperty("outcome")]
        public string Outcome
        {
            get
            {
                return _outcome;
            }
            set
            {
                _outcome = value;
                OnPropertyChanged("Outcome");
            }
        }

        private string _supplier;
        [JsonProperty("supplier")]
        public string Supplier
        {
            get
            {
                return _supplier;
            }
            set
            {
                _supplier = value;
                OnPropertyChanged("Supplier");
            }
        }

        private string _department;
        [JsonProperty("department")]
        public string Department
        {
            get
            {
                return _department;
            }
            set
            {
                _department = value;
                OnPropertyChanged("Department");
            }
        }

        private string _location;
        [JsonProperty("location")]
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                OnPropertyChanged("Location");
            }
        }

        /// <summary>
        /// Typed DateTime? rather than bool, unlike Active in GenericSurveySection or Pathway. Null
        /// is the unset state and any time is a set value.
        /// </summary>
        private DateTime ? _active;
        [JsonProperty("active")]
        public DateTime ? Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        private string _comments;
        [JsonProperty("comments")]
        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
                OnPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// Product_Id and Product_Lookup_Reference pair up the same way as Object_Id and
        /// Object_Lookup_Reference: both are optional and neither is filled from the other.
        /// </summary>
        private long ? _product_Id;
        [JsonProperty("product_id")]
        public long ? Product_Id
        {
            get
            {
                return _product_Id;
            }
            set
            {
                _product_Id = value;
                OnPropertyChanged("Product_Id");
            }
        }

        private string _product_Lookup_Reference;
        [JsonProperty("product_lookup_reference")]
        public string Product_Lookup_Reference
        {
            get
            {
                return _product_Lookup_Reference;
            }
            set
            {
                _product_Lookup_Reference = value;
                OnPropertyChanged("Product_Lookup_Reference");
            }
        }

        private string _external_Reference;
        [JsonProperty("external_reference")]
        public string External_Reference
        {
            get
            {
                return _external_Reference;
            }
            set
            {
                _external_Reference = value;
                OnPropertyChanged("External_Reference");
            }
        }

        /// <summary>
        /// Non-nullable together with Ready_To_Process, so rows without these keys hold
        /// DateTime.MinValue.
        /// </summary>
        private DateTime  _create_Date;
        [JsonProperty("create_date")]
        public DateTime  Create_Date
        {
            get
            {
                return _create_Date;
            }
            set
            {
                _create_Date = value;
                OnPropertyChanged("Create_Date");
            }
        }

        private DateTime  _ready_To_Process;
        [JsonProperty("ready_to_process")]
        public DateTime  Ready_To_Process
        {
            get
            {
                return _ready_To_Process;
            }
            set
            {
                _ready_To_Process = value;
                OnPropertyChanged("Ready_To_Process");
            }
        }

        /// <summary>
        /// Nullable, so null stays distinct from any processing time.
        /// </summary>
        private DateTime ? _processed_Date;
        [JsonProperty("processed_date")]
        public DateTime ? Processed_Date
        {
            get
            {
                return _processed_Date;
            }
            set
            {
                _processed_Date = value;
                OnPropertyChanged("Processed_Date");
            }
        }

        /// <summary>
        /// long? here, while Import_MultiUsers uses int? for the same key.
        /// </summary>
        private long ? _outcome_Id;
        [JsonProperty("outcome_id")]
        public long ? Outcome_Id
        {
            get
            {
                return _outcome_Id;
            }
            set
            {
                _outcome_Id = value;
                OnPropertyChanged("Outcome_Id");
            }
        }

        private string _outcome_Details;
        [JsonProperty("outcome_details")]
        public string Outcome_Details
        {
            get
            {
                return _outcome_Details;
            }
            set
            {
                _outcome_Details = value;
                OnPropertyChanged("Outcome_Details");
            }
        }

        public Import_Training_Record()
        { }
    }
}
