/*
 * Models a request variable as a ref, a name and an object value, with each setter raising
 * OnPropertyChanged. All three keys are always serialized, even when null. Value is object rather
 * than dynamic, so callers cast it before use.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus.Request
{
    public class Variable : Bravatec.Core.NotifyChangedProperty
    {
        #region Private Properties
        
        private string _ref;
        private string _name;
        private object _value;
        #endregion

        #region Public Properties
        [JsonProperty("ref")]
        public string Ref
        {
            get => _ref;
            set
            {
                _ref = value;
                OnPropertyChanged(nameof(Ref));
            }
        }
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        [JsonProperty("value")]
        public object Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }
        #endregion
    }
}
