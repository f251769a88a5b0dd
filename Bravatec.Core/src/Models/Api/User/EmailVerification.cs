using Bravatec.Core.Models.Api;

using Newtonsoft.Json;


namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// <see cref="EmailVerification"/> is a object representation of an email verification
    /// </summary>
    public class EmailVerification : NotifyChangedProperty
    {
        /// <summary>
        /// DefaultValueHandling.Ignore leaves out a zero Id and MultiId. For example, a new
        /// verification with Id 0 sends only "value".
        /// </summary>
        private long _id;
        /// <summary>
        /// The id of the verification
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// A null Value is left out. An empty string is not the default, so it is still sent.
        /// </summary>
        private string _value;
        /// <summary>
        /// The value of the verification
        /// </summary>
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

        private long _multiId;
        /// <summary>
        /// The multi-id of the verification
        /// </summary>
        [JsonProperty("multiid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long MultiId
        {
            get { return _multiId; }
            set 
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }
    }
}
