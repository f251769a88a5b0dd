/*
 * Holds a pathway action: an id, a description, an active flag, and creation and amendment stamps.
 * Each setter stores its field and then passes the property name to OnPropertyChanged from
 * NotifyChangedProperty. The JsonProperty attributes fix the snake_case keys for Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Azure.Data.Tables;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Action : NotifyChangedProperty
    {
        /// <summary>
        /// A plain int with no uniqueness check. A payload without id leaves 0.
        /// </summary>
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
        /// Non-nullable, so a missing active key and an explicit false read the same.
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
        /// Create_Id and Amend_Id are ints defaulting to 0. Neither the ids nor the dates are
        /// filled in automatically when another property changes.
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

        /// <summary>
        /// Non-nullable, like Amend_Date, so an unset date holds DateTime.MinValue and a JSON null
        /// fails deserialization.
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

        public Pathway_Action()
        { }
    }
}
