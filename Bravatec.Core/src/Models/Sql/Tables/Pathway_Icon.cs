/*
 * Holds one pathway icon record: a string address, an active flag, audit ids and dates, and a
 * nullable MultiId. Each property setter stores the value and then raises OnPropertyChanged with
 * the property's name. Json.NET attributes map the properties to JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Icon : NotifyChangedProperty
    {
        private int _id;
        private string _cDN_Address;
        private bool _active;
        private int _create_Id;
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        private int? _multiId;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// The setter stores any string, including null or empty, and does no format checks on the
        /// address.
        /// </summary>
        [JsonProperty("cdn_address")]
        public string CDN_Address { 
            get { return _cDN_Address; }
            set { _cDN_Address = value; OnPropertyChanged("CDN_Address"); }
        }
        [JsonProperty("active")]
        public bool Active { 
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        [JsonProperty("create_id")]
        public int Create_Id { 
            get { return _create_Id; }
            set { _create_Id = value; OnPropertyChanged("Create_Id"); }
        }
        [JsonProperty("create_date")]
        public DateTime Create_Date { 
            get { return _create_Date; }
            set { _create_Date = value; OnPropertyChanged("Create_Date"); }
        }
        [JsonProperty("amend_id")]
        public int Amend_Id { 
            get { return _amend_Id; }
            set { _amend_Id = value; OnPropertyChanged("Amend_Id"); }
        }
        [JsonProperty("amend_date")]
        public DateTime Amend_Date { 
            get { return _amend_Date; }
            set { _amend_Date = value; OnPropertyChanged("Amend_Date"); }
        }
        /// <summary>
        /// Unlike the snake_case keys above, this JSON key is the lower-cased property name with no
        /// underscore, so incoming JSON must spell it exactly that way. Being int?, its null stays
        /// apart from 0.
        /// </summary>
        [JsonProperty("multiid")]
        public int? MultiId { 
            get { return _multiId; }
            set { _multiId = value; OnPropertyChanged("MultiId"); }
        }
        #endregion
    }
}
