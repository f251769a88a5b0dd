/*
 * Records one status entry, with type id, name, description, active flag and creation details. It
 * is a bindable, JSON-mapped object that Activity holds in its StatusLog list. Each setter stores
 * the value and then passes the property name to OnPropertyChanged. DefaultValueHandling.Ignore
 * leaves members at their type default out of serialized JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Status : NotifyChangedProperty, IItem
    {
        #region "Properties"
        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Non-nullable int, unlike Activity.Type_Id which is int?, so here a type id of 0 is
        /// omitted from output, whereas on Activity a 0 is written.
        /// </summary>
        private int _type_id;
        [JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Type_Id
        {
            get { return _type_id; }
            set
            {
                _type_id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        private string _name;

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _description;

        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// false equals the bool default and is not written.
        /// </summary>
        private bool _active;

        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        private DateTime? _createDate;
        [JsonProperty("createDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        /// <summary>
        /// The key createdById here differs by letters from the createById key on Activity and
        /// Note, so JSON carrying createById would not fill this property.
        /// </summary>
        private long? _createdById;

        [JsonProperty("createdById", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? CreatedById
        {
            get { return _createdById; }
            set
            {
                _createdById = value;
                OnPropertyChanged("CreatedById");
            }
        }
        #endregion
    }
}
