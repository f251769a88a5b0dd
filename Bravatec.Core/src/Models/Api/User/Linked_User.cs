using System;

using Bravatec.Core.Models.Api;
using Bravatec.Core.Models.Sql;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// A <see cref="Linked_User"/> object represents users linked to the apis authorizing user
    /// </summary>
    public class Linked_User : NotifyChangedProperty
    {
        /// <summary>
        /// Id and Type_Id are non-nullable, so NullValueHandling.Ignore never leaves them out.
        /// Missing keys read back as 0.
        /// </summary>
        private long _id;
        /// <summary>
        /// The unique id of the linked user
        /// </summary>
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private int _type_id;
        /// <summary>
        /// The unique type id of the linked user
        /// </summary>
        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)]
        public int Type_Id
        {
            get { return _type_id; }
            set 
            {
                _type_id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        /// <summary>
        /// This is a plain string here, whereas User.Position is an object. The two models cannot
        /// share one payload shape for "position".
        /// </summary>
        private string _position;
        /// <summary>
        /// The position of the linked user
        /// </summary>
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public string Position
        {
            get { return _position; }
            set 
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        private string _companyName;
        /// <summary>
        /// The company name of the company/site of the linked user
        /// </summary>
        [JsonProperty("companyName", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName
        {
            get { return _companyName; }
            set 
            {
                _companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// This is a nested object. It is left out when null, so readers must allow for no
        /// branding.
        /// </summary>
        private User_Branding _branding;
        /// <summary>
        /// The site branding of the users company
        /// </summary>
        [JsonProperty("branding", NullValueHandling = NullValueHandling.Ignore)]
        public User_Branding Branding
        {
            get { return _branding; }
            set 
            {
                _branding = value;
                OnPropertyChanged("Branding");
            }
        }

        private string _siteName;
        /// <summary>
        /// The name of the site the linked user belongs to
        /// </summary>
        [JsonProperty("siteName", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName
        {
            get { return _siteName; }
            set 
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }

        /// <summary>
        /// A null LastLogin is left out, so its absence means no recorded login.
        /// </summary>
        private DateTime? _lastLogin;
        /// <summary>
        /// The last login date of the linked user
        /// </summary>
        [JsonProperty("lastlogin", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? LastLogin
        {
            get { return _lastLogin; }
            set 
            {
                _lastLogin = value;
                OnPropertyChanged("LastLogin");
            }
        }

        private string _firstname;
        /// <summary>
        /// The first name of the linked user
        /// </summary>
        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname
        {
            get { return _firstname; }
            set 
            {
                _firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        private string _surname;
        /// <summary>
        /// The surname of the linked user
        /// </summary>
        [JsonProperty("surname", NullValueHandling = NullValueHandling.Ignore)]
        public string Surname
        {
            get { return _surname; }
            set 
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        /// <summary>
        /// Null is left out only if UserMessageAction is a reference or nullable type. A value type
        /// would always be written.
        /// </summary>
        private UserMessageAction _action;
        /// <summary>
        /// The action attached to the last login of the user
        /// </summary>
        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public UserMessageAction Action
        {
            get { return _action; }
            set 
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }
    }
}
