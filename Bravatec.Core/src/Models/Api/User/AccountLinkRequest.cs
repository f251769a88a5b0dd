using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// A <see cref="AccountLinkRequest"/> object represents the a link request returned when switching a linked account
    /// </summary>
    public class AccountLinkRequest : NotifyChangedProperty
    {
        /// <summary>
        /// This is returned when switching a linked account. It has no null handling, so every
        /// field is written.
        /// </summary>
        private string _email;
        /// <summary>
        /// The email of the object
        /// </summary>
        [JsonProperty("email")]
        public string Email
        {
            get { return _email; }
            set 
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        private string _identifier;
        /// <summary>
        /// The identifier of the object
        /// </summary>
        [JsonProperty("identifier")]
        public string Identifier
        {
            get { return _identifier; }
            set 
            {
                _identifier = value;
                OnPropertyChanged("Identifier");
            }
        }

        private string _session_code;
        /// <summary>
        /// The session_code of the object
        /// </summary>
        [JsonProperty("session_code")]
        public string Session_Code
        {
            get { return _session_code; }
            set 
            {
                _session_code = value;
                OnPropertyChanged("Session_Code");
            }
        }

        /// <summary>
        /// User_Id is non-nullable, so a missing "user_id" key reads back as 0.
        /// </summary>
        private long _user_id;
        /// <summary>
        /// The user id of the object
        /// </summary>
        [JsonProperty("user_id")]
        public long User_Id
        {
            get { return _user_id; }
            set 
            {
                _user_id = value;
                OnPropertyChanged("User_Id");
            }
        }
    }
}
