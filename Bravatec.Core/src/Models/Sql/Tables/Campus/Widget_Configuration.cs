/*
 * Holds one configuration entry for an object. The object is named by Object_Id and
 * Object_Table_Id, and the entry carries a path, a ref, a type id, an active flag and dates. All
 * members use DefaultValueHandling.Include, so defaults are always written to JSON. Each setter
 * stores the value and then calls OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    public class Widget_Configuration : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        private long _object_Id;
        [JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Object_Id
        {
            get => _object_Id;
            set
            {
                _object_Id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        /// <summary>
        /// A long here, whereas User_Reaction holds its object table id as an int. Values above the
        /// int range fit this class but not that one.
        /// </summary>
        private long _object_Table_Id;
        [JsonProperty("object_table_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Object_Table_Id
        {
            get => _object_Table_Id;
            set
            {
                _object_Table_Id = value;
                OnPropertyChanged(nameof(Object_Table_Id));
            }
        }

        /// <summary>
        /// Path and Ref are free strings with no format checks. When unset, they serialize as JSON
        /// null.
        /// </summary>
        private string _path;
        [JsonProperty("path", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        private string _ref;
        [JsonProperty("ref", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Ref
        {
            get => _ref;
            set
            {
                _ref = value;
                OnPropertyChanged(nameof(Ref));
            }
        }

        /// <summary>
        /// A long, defaulting to 0 when the type_id key is absent.
        /// </summary>
        private long _type_Id;
        [JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long Type_Id
        {
            get => _type_Id;
            set
            {
                _type_Id = value;
                OnPropertyChanged(nameof(Type_Id));
            }
        }

        /// <summary>
        /// Defaults to false, and the false is still written because of Include.
        /// </summary>
        private bool _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Both dates are non-nullable and read DateTime.MinValue until assigned.
        /// </summary>
        private DateTime _amend_Date;
        [JsonProperty("amend_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime Amend_Date
        {
            get => _amend_Date;
            set
            {
                _amend_Date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }

        private DateTime _create_Date;
        [JsonProperty("create_date", DefaultValueHandling = DefaultValueHandling.Include)]
        public DateTime Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }
    }
}
