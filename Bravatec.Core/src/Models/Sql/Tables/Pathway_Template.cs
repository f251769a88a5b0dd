/*
 * Holds one pathway template record: two string addresses, one for HTML and one for CSS, plus an
 * active flag and creator and amender ids and dates. Each setter assigns its field and then raises
 * OnPropertyChanged with the property's name. Json.NET attributes link each property to its
 * snake_case JSON key.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Template : NotifyChangedProperty
    {
        private int _id;
        private string _html_CDN_Address;
        private string _css_CDN_Address;
        private bool _active;
        private int _create_Id;
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        /// <summary>
        /// Both addresses are plain strings that the setters store without checks. Null, empty or
        /// relative values pass through as they are.
        /// </summary>
        [JsonProperty("html_cdn_address")]
        public string Html_CDN_Address { 
            get { return _html_CDN_Address; }
            set { _html_CDN_Address = value; OnPropertyChanged("Html_CDN_Address"); }
        }
        [JsonProperty("css_cdn_address")]
        public string Css_CDN_Address { 
            get { return _css_CDN_Address; }
            set { _css_CDN_Address = value; OnPropertyChanged("Css_CDN_Address"); }
        }
        [JsonProperty("active")]
        public bool Active { 
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// The audit ids are non-nullable ints and the dates are non-nullable DateTime, so unset
        /// values read as 0 and DateTime.MinValue.
        /// </summary>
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
        #endregion
    }
}
