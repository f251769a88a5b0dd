/*
 * Holds one row returned for course properties: a named string value attached to an object
 * identified by Object_Id and Object_Type_Id. Each setter stores the value and calls
 * OnPropertyChanged by name. Every key ignores nulls.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Admin {
    public class Get_Course_Properties : NotifyChangedProperty {
        /* ----------------------------------------------------------------------
        // Field = course_properties.id
        ---------------------------------------------------------------------- */
        private long _id;
        /// <summary>
        /// Id is a non-nullable long, so it is always written on output despite the null-ignoring
        /// setting. On input, that setting lets a JSON null pass without error and leaves the
        /// default 0.
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id {
            get { return _id; }
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = course_properties.object_id
        ---------------------------------------------------------------------- */
        private long _object_id;
        [JsonProperty("object_id", NullValueHandling = NullValueHandling.Ignore)]
        public long Object_Id {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged(nameof(Object_Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = course_properties.object_type_id
        ---------------------------------------------------------------------- */
        private int _object_type_id;
        /// <summary>
        /// Held as int, narrower than the long Object_Id beside it, so converting between the two
        /// needs care.
        /// </summary>
        [JsonProperty("object_type_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Object_Type_Id {
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged(nameof(Object_Type_Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = course_properties.name
        ---------------------------------------------------------------------- */
        private string _name;
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        /* ----------------------------------------------------------------------
        // Field = course_properties.value
        ---------------------------------------------------------------------- */
        private string _value;
        /// <summary>
        /// Value is kept as text whatever the property means, so callers convert it themselves. A
        /// JSON null leaves it null, since the field starts unset.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value {
            get { return _value; }
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }
    }

}
