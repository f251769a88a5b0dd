using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// Holds one record that joins a pathway id to a group id, with an active flag and creator and
    /// amender ids and dates. Each setter assigns its field and then calls OnPropertyChanged with
    /// the property's name. Json.NET attributes give the snake_case keys used on the wire.
    /// </summary>
    public class Pathway_Group : NotifyChangedProperty
    {
        private int _id;
        private int _pathway_Id;
        private int _group_Id;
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
        [JsonProperty("pathway_id")]
        public int Pathway_Id { 
            get { return _pathway_Id; }
            set { _pathway_Id = value; OnPropertyChanged("Pathway_Id"); }
        }
        /// <summary>
        /// Both link ids are non-nullable ints, so a record built without them holds 0 for each
        /// rather than null.
        /// </summary>
        [JsonProperty("group_id")]
        public int Group_Id { 
            get { return _group_Id; }
            set { _group_Id = value; OnPropertyChanged("Group_Id"); }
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
        /// <summary>
        /// Amend_Date is a plain DateTime, so a record that was never amended shows
        /// DateTime.MinValue unless a value is supplied.
        /// </summary>
        [JsonProperty("amend_date")]
        public DateTime Amend_Date { 
            get { return _amend_Date; }
            set { _amend_Date = value; OnPropertyChanged("Amend_Date"); }
        }
        #endregion
    }
}
