using Bravatec.Core.Interfaces.Api.Journey;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Dependsncy Object
    /// </summary>
    public class DependancyObject : Dependancy, IDependancyObject
    {
        /// <summary>
        /// Type_Id and Object_Id also have to satisfy IDependancyObject. A Type_Id of 0 is omitted
        /// from the JSON, while a nullable value that is null is the one omitted for Table_Id and
        /// Object_Id.
        /// </summary>
        private int _type_id; // Backing Field

        /// <summary>
        /// Type ID
        /// </summary>
        [JsonProperty("type_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Type_Id
        {
            get { return _type_id; }
            set
            {
                _type_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Type_Id");
            }
        }

        private int? _table_id; // Backing Field

        /// <summary>
        /// Table ID
        /// </summary>
        [JsonProperty("table_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Table_Id
        {
            get { return _table_id; }
            set
            {
                _table_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Table_Id");
            }
        }

        private long? _object_id; // Backing Field

        /// <summary>
        /// Object ID
        /// </summary>
        [JsonProperty("object_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Object_Id
        {
            get { return _object_id; }
            set
            {
                _object_id = value; // Stores the new value in Backing Field
                OnPropertyChanged("Object_Id");
            }
        }
    }
}
