/*
 * Represents one contact entry of an applicant. It pairs numeric type and method ids with their
 * text forms and holds the contact value itself. Each setter stores the value and then passes the
 * property name to OnPropertyChanged. With DefaultValueHandling.Ignore, null, zero and false
 * members are left out of serialized JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class ContactDetail : NotifyChangedProperty, IItem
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
        /// Type_Id and Type are stored independently, as are Method_Id and Method, so setting one
        /// of a pair does not update the other. Both ids are plain ints, so an id of 0 is omitted
        /// from output.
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

        private string _type;
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private int _method_id;
        [JsonProperty("method_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Method_Id
        {
            get { return _method_id; }
            set
            {
                _method_id = value;
                OnPropertyChanged("Method_Id");
            }
        }

        private string _method;
        [JsonProperty("method", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Method
        {
            get { return _method; }
            set
            {
                _method = value;
                OnPropertyChanged("Method");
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

        /// <summary>
        /// false is the default for bool and is not written, so only an active entry carries the
        /// active key.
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

        /// <summary>
        /// An int, not a bool: any number is stored as given. A value of 0 is dropped from JSON,
        /// while 1 or any other non-zero number is written.
        /// </summary>
        private int _preferred;
        [JsonProperty("preferred", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Preferred
        {
            get { return _preferred; }
            set
            {
                _preferred = value;
                OnPropertyChanged("Preferred");
            }
        }
        #endregion
    }
}
