/*
 * Describes one user group: its id, the Multiid value, a name, an expiry, public and active flags,
 * and a member count. Newtonsoft.Json binds these to the keys given in the attributes. Every
 * setter stores the value and then calls OnPropertyChanged with the property's name, with no
 * checks or derived values.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Cache
{
    public class User_Groups : NotifyChangedProperty
    {
        private int _user_Group_Id;
        [JsonProperty("user_group_id")]
        public int User_Group_Id
        {
            get => _user_Group_Id;
            set 
            { 
                _user_Group_Id = value; 
                OnPropertyChanged(nameof(User_Group_Id));
            }
        }

        private int _multiid;
        [JsonProperty("multiid")]
        public int Multiid
        {
            get => _multiid;
            set 
            { 
                _multiid = value; 
                OnPropertyChanged(nameof(Multiid));
            }
        }

        private string _user_Group_Name;
        [JsonProperty("user_group_name")]
        public string User_Group_Name
        {
            get => _user_Group_Name;
            set 
            { 
                _user_Group_Name = value;
                OnPropertyChanged(nameof(User_Group_Name));
            }
        }

        /// <summary>
        /// Non-nullable, so a group sent without an expiry gets DateTime.MinValue rather than null.
        /// Code reading it cannot tell "never expires" apart from "unset" by null.
        /// </summary>
        private DateTime _expiry;
        [JsonProperty("expiry")]
        public DateTime Expiry
        {
            get => _expiry;
            set 
            { 
                _expiry = value; 
                OnPropertyChanged(nameof(Expiry));
            }
        }

        private bool _public;
        /// <summary>
        /// Written out under the capitalised key Public, unlike the lowercase keys of every other
        /// member here.
        /// </summary>
        [JsonProperty("Public")]
        public bool Public
        {
            get => _public;
            set 
            { 
                _public = value; 
                OnPropertyChanged(nameof(Public));
            }
        }

        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set 
            { 
                _active = value; 
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Stored exactly as received. It is not counted from User_Group_Members rows by this
        /// class, so it can differ from the actual membership.
        /// </summary>
        private int _total_Users;
        [JsonProperty("total_users")]
        public int Total_Users
        {
            get => _total_Users;
            set 
            { 
                _total_Users = value; 
                OnPropertyChanged(nameof(Total_Users));
            }
        }

    }
}
