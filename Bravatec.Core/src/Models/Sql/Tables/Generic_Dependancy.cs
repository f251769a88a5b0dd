/*
 * Holds one dependency row as a bindable model, pairing an object's id and configuration-table id
 * with a dependent configuration-table id, a type id and an integer value. Each setter stores the
 * value and then calls OnPropertyChanged with the property's name. Json.NET maps the properties to
 * camel-case keys that differ from the property names. The NullValueHandling setting on each
 * attribute decides whether a null is written out or skipped.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class Generic_Dependancy : NotifyChangedProperty
    {
        /// <summary>
        /// Id uses NullValueHandling.Include, so serializing a record with no id still writes "id":
        /// null. The Ignore properties below leave their key out of the output when null, and on
        /// reading they skip a JSON null and keep their current value.
        /// </summary>
        private int? _id;
        /// <summary>
        /// Unique identifier for this Action
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Include)]
        public int? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.OnPropertyChanged("Id");
            }
        }

        private int? _objectId;
        /// <summary>
        /// Object / record this refers to in the database
        /// </summary>
        [JsonProperty("objectId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Object_Id
        {
            get { return _objectId; }
            set
            {
                _objectId = value;
                this.OnPropertyChanged("Object_Id");
            }
        }

        /// <summary>
        /// The JSON key "tableId" and the field _tableId both feed
        /// Object_Generic_Configuration_Table_Id. Renaming the property leaves the wire name
        /// unchanged, but changing the key means JSON that uses the old key no longer binds to it.
        /// </summary>
        private int? _tableId;
        /// <summary>
        /// TypeText of the object
        /// </summary>
        [JsonProperty("tableId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Object_Generic_Configuration_Table_Id
        {
            get { return _tableId; }
            set
            {
                _tableId = value;
                this.OnPropertyChanged("Object_Generic_Configuration_Table_Id");
            }
        }

        private int? _dependencytableid;
        /// <summary>
        /// TypeText of the dependent object
        /// </summary>
        [JsonProperty("dependencytableid", NullValueHandling = NullValueHandling.Ignore)]
        public int? Dependency_Generic_Configuration_Table_Id
        {
            get { return _dependencytableid; }
            set
            {
                _dependencytableid = value;
                this.OnPropertyChanged("Dependency_Generic_Configuration_Table_Id");
            }
        }

        private int? _dependencytypeid;
        /// <summary>
        /// TypeText of dependency
        /// </summary>
        [JsonProperty("dependencytypeid", NullValueHandling = NullValueHandling.Ignore)]
        public int? Dependency_Type_Id
        {
            get { return _dependencytypeid; }
            set
            {
                _dependencytypeid = value;
                this.OnPropertyChanged("Dependency_Type_Id");
            }
        }


        /// <summary>
        /// Dependency_Value is an int?, so a JSON string such as "pass" cannot bind here; only a
        /// number, a numeric string or null will.
        /// </summary>
        private int? _dependencyvalue;
        /// <summary>
        /// TypeText Description of action
        /// </summary>
        [JsonProperty("dependencyvalue", NullValueHandling = NullValueHandling.Ignore)]
        public int? Dependency_Value
        {
            get { return _dependencyvalue; }
            set
            {
                _dependencyvalue = value;
                this.OnPropertyChanged("Dependency_Value");
            }
        }

        private int? _createId;
        /// <summary>
        /// Id of the person who created this record
        /// </summary>
        [JsonProperty("createId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Create_Id
        {
            get { return _createId; }
            set
            {
                _createId = value;
                this.OnPropertyChanged("Create_Id");
            }
        }

        /// <summary>
        /// Create_Date and Amend_Date are non-nullable DateTime values, so Include changes nothing
        /// on output because they are never null. A JSON null for either fails on reading, and a
        /// missing key leaves DateTime.MinValue.
        /// </summary>
        private DateTime _createDate;
        /// <summary>
        /// Date this record was created
        /// </summary>
        [JsonProperty("createDate", NullValueHandling = NullValueHandling.Include)]
        public DateTime Create_Date
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                this.OnPropertyChanged("Create_Date");
            }
        }

        private int? _amendId;
        /// <summary>
        /// Id of the person who last updated this record
        /// </summary>
        [JsonProperty("amendId", NullValueHandling = NullValueHandling.Ignore)]
        public int? Amend_Id
        {
            get { return _amendId; }
            set
            {
                _amendId = value;
                this.OnPropertyChanged("Amend_Id");
            }
        }

        private DateTime _amendDate;
        /// <summary>
        /// Date this record was last amended
        /// </summary>
        [JsonProperty("amendDate", NullValueHandling = NullValueHandling.Include)]
        public DateTime Amend_Date
        {
            get { return _amendDate; }
            set
            {
                _amendDate = value;
                this.OnPropertyChanged("Amend_Date");
            }
        }
    }
}
