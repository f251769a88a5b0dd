/*
 * Models one row of module restriction data keyed by snake_case JSON names, and implements IItem
 * alongside NotifyChangedProperty. Id and Object_Id are nullable longs, while Module_Id and
 * Object_Type_Id are not nullable. Each setter writes its field and then calls OnPropertyChanged
 * with a fixed string.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin.Report
{
    //Module_Id, Object_Id, Object_Type_Name, Object_Type_Id, Inclusion_Behavior
    public class Module_Restrictions : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// This is nullable, so an id key that is null or missing in the JSON leaves null instead
        /// of 0.
        /// </summary>
        private long? _id;
        /// <summary>
        /// Module_Id and Object_Type_Id are not nullable, so a missing key gives 0, while Object_Id
        /// can stay null.
        /// </summary>
        private long _module_id;
        private long? _object_id;
        private string _object_type_name;
        private long _object_type_id;
        private bool _inclusion_behavior;

        [JsonProperty("id")]
        public long? Id { get => _id; set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("module_id")]
        public long Module_Id { get => _module_id;
            set
            {
                _module_id = value;
                OnPropertyChanged("ModuleId");
            }
        }

        [JsonProperty("object_id")]
        public long? Object_Id { get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged("ObjectId");
            }
        }

        [JsonProperty("object_type_name")]
        public string Object_Type_Name { get => _object_type_name;
            set
            {
                _object_type_name = value;
                OnPropertyChanged("ObjectTypeName");
            }
        }

        [JsonProperty("object_type_id")]
        public long Object_Type_Id { get => _object_type_id; 
            set
            {
                _object_type_id = value;
                OnPropertyChanged("ObjectTypeId");
            }
        }

        [JsonProperty("inclusion_behavior")]
        public bool Inclusion_Behavior { get => _inclusion_behavior; 
            set
            {
                _inclusion_behavior = value;
                OnPropertyChanged("InclusionBehavior");
            }
        }
    }
}
