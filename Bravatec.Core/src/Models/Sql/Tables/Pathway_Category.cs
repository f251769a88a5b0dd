/*
 * Holds one pathway category record, linked to a pathway by an int id, with a description, an
 * active flag, and creator and amender ids and dates. Every property setter assigns its backing
 * field and then raises OnPropertyChanged with the property's name. Json.NET attributes tie each
 * property to a snake_case JSON key.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Category : NotifyChangedProperty
    {
        private int _id;
        private int _pathway_Id;
        private string _description;
        private bool _active;
        private int _create_Id;
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            // The notification carries this literal string, so if the property is renamed the
            // string must change with it or change events keep reporting the old name.
            set { _id = value; OnPropertyChanged("Id"); }
        }
        [JsonProperty("pathway_id")]
        public int Pathway_Id { 
            get { return _pathway_Id; }
            set { _pathway_Id = value; OnPropertyChanged("Pathway_Id"); }
        }
        [JsonProperty("description")]
        public string Description { 
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }
        [JsonProperty("active")]
        public bool Active { 
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
        /// <summary>
        /// The audit ids are plain ints and the dates are non-nullable DateTime, so an unset
        /// creator reads as 0 and an unset date as DateTime.MinValue, never as null.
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
