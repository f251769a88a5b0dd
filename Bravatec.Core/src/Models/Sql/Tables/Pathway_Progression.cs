/*
 * Holds one progression band: an object id, a configuration table id, a lower and an upper
 * percentage bound, title and information text, an optional icon, an active flag and audit fields.
 * Each setter stores its value and then raises OnPropertyChanged with the property's name.
 * Json.NET attributes map the properties to snake_case keys.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Progression : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Object_Id is an int here, while Configuration stores its object id as a long. Values
        /// above int.MaxValue (2147483647) cannot be read into this property.
        /// </summary>
        private int _object_Id;
        private int _generic_Configuration_Table_Id;
        /// <summary>
        /// The bounds are float, which holds about 7 significant digits. For example, a JSON value
        /// of 33.3333333333 is read as roughly 33.33333, so compare bounds against computed
        /// percentages with a tolerance rather than ==.
        /// </summary>
        private float _percentage_Lower_Bound;
        private float _percentage_Upper_Bound;
        private string _title;
        private string _information;
        private int? _icon_Id;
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
        [JsonProperty("object_id")]
        public int Object_Id { 
            get { return _object_Id; }
            set { _object_Id = value; OnPropertyChanged("Object_Id"); }
        }
        [JsonProperty("generic_configuration_table_id")]
        public int Generic_Configuration_Table_Id { 
            get { return _generic_Configuration_Table_Id; }
            set { _generic_Configuration_Table_Id = value; OnPropertyChanged("Generic_Configuration_Table_Id"); }
        }
        /// <summary>
        /// The setter stores any float, including negatives, NaN or values over 100, and nothing
        /// here relates this bound to the upper one.
        /// </summary>
        [JsonProperty("percentage_lower_bound")]
        public float Percentage_Lower_Bound { 
            get { return _percentage_Lower_Bound; }
            set { _percentage_Lower_Bound = value; OnPropertyChanged("Percentage_Lower_Bound"); }
        }
        [JsonProperty("percentage_upper_bound")]
        public float Percentage_Upper_Bound { 
            get { return _percentage_Upper_Bound; }
            set { _percentage_Upper_Bound = value; OnPropertyChanged("Percentage_Upper_Bound"); }
        }
        [JsonProperty("title")]
        public string Title { 
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }
        [JsonProperty("information")]
        public string Information { 
            get { return _information; }
            set { _information = value; OnPropertyChanged("Information"); }
        }
        /// <summary>
        /// Icon_Id is int?, so a band with no icon holds null rather than 0.
        /// </summary>
        [JsonProperty("icon_id")]
        public int? Icon_Id { 
            get { return _icon_Id; }
            set { _icon_Id = value; OnPropertyChanged("Icon_Id"); }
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
        #endregion
    }
}
