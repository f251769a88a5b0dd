/*
 * Holds one tracking record: an id, a parent id with an int parent type, and only a creator id and
 * date, with no amend fields. Each setter stores its value and then raises OnPropertyChanged with
 * the property's name. Json.NET attributes set the snake_case keys.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Pathway_Tracking : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Parent_Id and Parent_Type are both non-nullable ints, so a record built without them
        /// reads 0 for each.
        /// </summary>
        private int _parent_Id;
        private int _parent_Type;
        private int _create_Id;
        private DateTime _create_Date;
        #region Properties
        [JsonProperty("id")]
        public int Id { 
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }
        [JsonProperty("parent_id")]
        public int Parent_Id { 
            get { return _parent_Id; }
            set { _parent_Id = value; OnPropertyChanged("Parent_Id"); }
        }
        [JsonProperty("parent_type")]
        public int Parent_Type { 
            get { return _parent_Type; }
            set { _parent_Type = value; OnPropertyChanged("Parent_Type"); }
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
        #endregion
    }
}
