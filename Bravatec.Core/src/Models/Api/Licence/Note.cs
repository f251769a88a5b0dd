/*
 * Holds one note on an activity, with its text, active flag and who created it and when, as a
 * bindable, JSON-mapped object listed in Activity.Notes. Each setter stores the value and then
 * passes the property name to OnPropertyChanged. Members at their type default are omitted from
 * serialized JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Note : NotifyChangedProperty, IItem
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
        private string _value;
        [JsonProperty("value", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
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
        /// <summary>
        /// The keys mix case: createById and createDate are camel case while createdby is all lower
        /// case, and the id key reads "createById" rather than "createdById".
        /// </summary>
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
        /// <summary>
        /// Nullable here, unlike the non-nullable Activity.CreateDate, so an unset date is null
        /// rather than DateTime.MinValue, and it is omitted either way.
        /// </summary>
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
        private string _createdBy;
        [JsonProperty("createdby", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string CreatedBy
        {
            get { return _createdBy; }
            set
            {
                _createdBy = value;
                OnPropertyChanged("CreatedBy");
            }
        }
        #endregion
    }
}
