/*
 * Request body pairing a list of User_Attribute rows from the Sql table models with a password
 * string, both mapped to lowercase JSON keys and raising a change notification on set.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.User
{
    public class UserAttributeRequest : NotifyChangedProperty
    {
        private List<Bravatec.Core.Models.Sql.Tables.User_Attribute> _attributes;
        /// <summary>
        /// The list holds the SQL table model type directly, so each element's JSON shape follows
        /// that class's own members.
        /// </summary>
        [JsonProperty("attributes")]
        public List<Bravatec.Core.Models.Sql.Tables.User_Attribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; OnPropertyChanged("Attributes"); }
        }
        private string _password;
        [JsonProperty("password")]
        public string Password
        {
            get { return _password; }
            set { _password = value; OnPropertyChanged("Password"); }
        }

    }
}
