/*
 * Holds a reference and value pair with an optional id for learning journey JSON. Id is null until
 * assigned and Ref is a string. Value is object, so Json.NET fills it with a long, double, string
 * or bool, or with a JObject or JArray, according to what it reads.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.LearningJourney{

    public class Base : NotifyChangedProperty
    {

        #region "Variables"

        private long? _id = null;
        private string _ref;
        private object _value;

        #endregion

        public Base() { } 

        #region "Interface Methods"

        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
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
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        #endregion

    }
}
