/*
 * Holds one integration row that ties an object, given by object_id and object_type_id, to a
 * third_party_id; all three are long values bound to snake_case JSON keys, and each setter calls
 * OnPropertyChanged with its property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus
{
    public class Integrations : NotifyChangedProperty
    {
        private long _object_id;
        [JsonProperty("object_id")]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        private long _object_type_id;
        [JsonProperty("object_type_id")]
        public long Object_Type_Id
        {
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }

        private long _third_party_id;
        [JsonProperty("third_party_id")]
        public long Third_Party_Id
        {
            get { return _third_party_id; }
            set { _third_party_id = value; OnPropertyChanged("Third_Party_Id"); }
        }
    }
}
