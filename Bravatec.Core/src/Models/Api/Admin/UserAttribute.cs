/*
 * Describes one attribute attached to a user: a long id, a type, a label, a string value, and int
 * lookup and key ids. Each is read from a PascalCase JSON key. Each setter stores its value and
 * calls OnPropertyChanged with the matching property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class UserAttribute : NotifyChangedProperty
    {
        private long _id;
        private string _type;
        private string _label;
        private string _value;
        private int _lookupId;
        private int _keyId;

        [JsonProperty("Id")]
        public long Id
        {
            get => _id; set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("Type")]
        public string Type
        {
            get => _type; set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
        [JsonProperty("Label")]
        public string Label
        {
            get => _label; set
            {
                _label = value;
                OnPropertyChanged("Label");
            }
        }
        /// <summary>
        /// Value is held as a string whatever Type says, and this class does no conversion.
        /// </summary>
        [JsonProperty("Value")]
        public string Value
        {
            get => _value; set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// LookupId and KeyId are ints, so a missing key leaves 0 rather than null.
        /// </summary>
        [JsonProperty("LookupId")]
        public int LookupId
        {
            get => _lookupId; set
            {
                _lookupId = value;
                OnPropertyChanged("LookupId");
            }
        }
        [JsonProperty("KeyId")]
        public int KeyId
        {
            get => _keyId; set
            {
                _keyId = value;
                OnPropertyChanged("KeyId");
            }
        }
    }
}
