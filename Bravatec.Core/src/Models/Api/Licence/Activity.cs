/*
 * Holds one activity entry of a licence as a bindable, JSON-mapped object. Each property pairs a
 * private field with a setter. The setter stores the value and then passes the property's own name
 * to OnPropertyChanged from NotifyChangedProperty on every assignment, even when the value is
 * unchanged. The JsonProperty attributes fix the wire names, and DefaultValueHandling.Ignore
 * leaves a member out of serialized JSON when it holds its type's default. The nested Note and
 * Status lists change only when a whole new list is assigned through their setters.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Activity : NotifyChangedProperty, IItem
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
        private int? _type_id;
        [JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Type_Id
        {
            get { return _type_id; }
            set
            {
                _type_id = value;
                OnPropertyChanged("Type_Id");
            }
        }
        /// <summary>
        /// The JSON key is "action" while the C# property is Name, and the field keeps the JSON
        /// spelling, so search for both names when tracing this value.
        /// </summary>
        private string _action;
        [JsonProperty("action", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _action; }
            set
            {
                _action = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Maps the singular JSON key "note" to a list. Adding or removing items in the current
        /// list does not run this setter, so no "Notes" change is raised; only assigning a new list
        /// does.
        /// </summary>
        private List<Note> _notes;
        [JsonProperty("note", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Note> Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }
        private long? _createById;
        [JsonProperty("createById", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? CreateById
        {
            get { return _createById; }
            set
            {
                _createById = value;
                OnPropertyChanged("CreateById");
            }
        }
        private string _createdBy;
        [JsonProperty("createdBy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                _createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }
        /// <summary>
        /// Non-nullable, so a date never received stays DateTime.MinValue; that is the type
        /// default, so Ignore then drops createDate from output.
        /// </summary>
        private DateTime _createDate;
        [JsonProperty("createDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }
        private DateTime? _actionDate;
        [JsonProperty("actionDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? ActionDate
        {
            get { return _actionDate; }
            set
            {
                _actionDate = value;
                OnPropertyChanged("ActionDate");
            }
        }
        /// <summary>
        /// A plain bool: false equals the default and is omitted when serializing, so only true is
        /// ever written for active.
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

        private List<Status> _statuslog;
        [JsonProperty("statuslog", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Status> StatusLog
        {
            get { return _statuslog; }
            set
            {
                _statuslog = value;
                OnPropertyChanged("StatusLog");
            }
        }
        #endregion
    }
}
