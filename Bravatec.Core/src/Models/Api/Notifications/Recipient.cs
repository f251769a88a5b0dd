/*
 * Models one notification recipient: an address and an associated user. Each setter stores its
 * value and then raises OnPropertyChanged, and a null Address or User is left out of serialized
 * JSON.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Notifications
{
    public class Recipient : NotifyChangedProperty
    {
        private string _address;
        private IAssociation _user;

        [JsonProperty("address", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        /// <summary>
        /// An interface cannot be created directly, so reading a non-null "user" needs the
        /// serializer to resolve a concrete IAssociation.
        /// </summary>
        [JsonProperty("user", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IAssociation User
        {
            get { return _user; }
            set
            {
                _user = value;
                OnPropertyChanged("User");
            }
        }
    }
}
