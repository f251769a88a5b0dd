/*
 * Holds a pathway row: a description, an active flag, two default template ids, creation and
 * amendment stamps, and an optional MultiId. Each setter stores the value and then passes the
 * property's own name to OnPropertyChanged from NotifyChangedProperty. The JsonProperty attributes
 * give the snake_case keys for Newtonsoft.Json. The template ids are stored as plain numbers with
 * no lookup, and no member checks one value against another.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway : NotifyChangedProperty
    {
        private int _id;
        [JsonProperty("id")]
        public int Id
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
        /// Non-nullable bool, so a payload without active reads as false, the same as an explicit
        /// false.
        /// </summary>
        private bool _active;
        [JsonProperty("active")]
        public bool Active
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

        /// <summary>
        /// Both template ids are non-nullable ints, so an absent key gives 0. A JSON null fails
        /// deserialization.
        /// </summary>
        private int _default_Folder_Template_Id;
        [JsonProperty("default_folder_template_id")]
        public int Default_Folder_Template_Id
        {
            get
            {
                return _default_Folder_Template_Id;
            }
            set
            {
                _default_Folder_Template_Id = value;
                OnPropertyChanged("Default_Folder_Template_Id");
            }
        }

        private int _default_Item_Template_Id;
        [JsonProperty("default_item_template_id")]
        public int Default_Item_Template_Id
        {
            get
            {
                return _default_Item_Template_Id;
            }
            set
            {
                _default_Item_Template_Id = value;
                OnPropertyChanged("Default_Item_Template_Id");
            }
        }

        /// <summary>
        /// Create_Id and Amend_Id default to 0, and Create_Date and Amend_Date default to
        /// DateTime.MinValue. Nothing here sets them from the clock.
        /// </summary>
        private int _create_Id;
        [JsonProperty("create_id")]
        public int Create_Id
        {
            get
            {
                return _create_Id;
            }
            set
            {
                _create_Id = value;
                OnPropertyChanged("Create_Id");
            }
        }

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

        private int _amend_Id;
        [JsonProperty("amend_id")]
        public int Amend_Id
        {
            get
            {
                return _amend_Id;
            }
            set
            {
                _amend_Id = value;
                OnPropertyChanged("Amend_Id");
            }
        }

        private DateTime  _amend_Date;
        [JsonProperty("amend_date")]
        public DateTime  Amend_Date
        {
            get
            {
                return _amend_Date;
            }
            set
            {
                _amend_Date = value;
                OnPropertyChanged("Amend_Date");
            }
        }

        /// <summary>
        /// int? here, while Import_MultiUsers holds MultiId as a long. A JSON number above the int
        /// range does not fit this property and fails to deserialize.
        /// </summary>
        private int? _multiId;
        [JsonProperty("multiid")]
        public int? MultiId
        {
            get
            {
                return _multiId;
            }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        public Pathway()
        { }
    }
}
