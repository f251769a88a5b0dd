/*
 * Describes a data source exchanged as JSON. It holds an id, a type and a list of nested Property
 * entries, and each entry carries a type, a reference and a value of any shape. Every setter
 * stores the value and then calls OnPropertyChanged with the property's name, so listeners hear
 * about every assignment, even one that repeats the current value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Bravatec.Core.Models.Api.Campus
{
    public class DataSource : NotifyChangedProperty
    {
        #region "Variables"

        private string _id;
        private string _type;
        private List<Property> _properties;
        #endregion

        public DataSource() { }

        #region "Interface Methods"

        [JsonProperty("id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        [JsonProperty("type")]
        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        [JsonProperty("properties")]
        public List<Property> Properties
        {
            get { return _properties; }
            set { _properties = value; OnPropertyChanged("Properties"); }
        }

        /// <summary>
        /// A single entry of Properties: Type and Ref are plain strings, and Value holds whatever
        /// the "value" key carried.
        /// </summary>
        public class Property : NotifyChangedProperty
        {
            #region "Variables"

            private string _type;
            private string _ref;
            private object _value;

            #endregion

            #region "Interface Methods"

            [JsonProperty("type")]
            public string Type
            {
                get { return _type; }
                set { _type = value; OnPropertyChanged("Type"); }
            }

            [JsonProperty("ref")]
            public string Ref
            {
                get { return _ref; }    
                set { _ref = value; OnPropertyChanged("Ref"); }
            }

            [JsonProperty("value")]
            public object Value
            {
                // Typed as object, so Json.NET fills it with the type it reads: 5 becomes a long,
                // 2.5 a double and a nested object a JObject, which callers must check before
                // casting.
                get { return _value; }
                set { _value = value; OnPropertyChanged("Value"); }
            }
            #endregion
        }

        #endregion
    }
}
