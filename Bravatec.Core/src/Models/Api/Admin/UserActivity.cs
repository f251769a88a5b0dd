/*
 * Records one user activity entry: when it happened, the action, a reference and value, an
 * optional correct flag, user and object identifiers with their type ids, an object description
 * and a version string. Unlike the camelCase models beside it, its JSON keys are PascalCase or
 * underscore names such as ActualActionDate and User_Id. Every setter writes its backing member
 * and calls OnPropertyChanged with the same name as the property.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class UserActivity : NotifyChangedProperty
    {
        /// <summary>
        /// _actionActionDate backs ActualActionDate. A missing ActualActionDate key leaves it at
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime _actionActionDate;
        private string _reference;
        private string _value;
        private bool? _correct;
        private long _user_Id;
        private int _user_Type_Id;
        private long _object_Id;
        private int _object_Type_Id;
        private string _object_Description;
        private int _id_Type_Id;
        private string _version;

        [JsonProperty("ActualActionDate")]
        public DateTime ActualActionDate
        {
            get => _actionActionDate; set
            {
                _actionActionDate = value;
                OnPropertyChanged("ActualActionDate");
            }
        }

        /// <summary>
        /// Unlike the other backing members, _action is a private auto-property rather than a
        /// field. Action reads and writes it, and Json.NET ignores it because it is private and has
        /// no attribute.
        /// </summary>
        private string _action { get; set; }

        [JsonProperty("Action")]
        public string Action
        {
            get => _action; set
            {
                _action = value;
                OnPropertyChanged("Action");
            }
        }

        [JsonProperty("Reference")]
        public string Reference
        {
            get => _reference; set
            {
                _reference = value;
                OnPropertyChanged("Reference");
            }
        }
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
        /// This is nullable, so a JSON null or a missing key leaves null, which is distinct from
        /// false.
        /// </summary>
        [JsonProperty("Correct")]
        public bool? Correct
        {
            get => _correct; set
            {
                _correct = value;
                OnPropertyChanged("Correct");
            }
        }
        /// <summary>
        /// User_Id and Object_Id are longs while the type ids are ints, so each id and its type id
        /// do not share a numeric type.
        /// </summary>
        [JsonProperty("User_Id")]
        public long User_Id
        {
            get => _user_Id; set
            {
                _user_Id = value;
                OnPropertyChanged("User_Id");
            }
        }

        [JsonProperty("User_Type_Id")]
        public int User_Type_Id
        {
            get => _user_Type_Id; set
            {
                _user_Type_Id = value;
                OnPropertyChanged("User_Type_Id");
            }
        }
        [JsonProperty("Object_Id")]
        public long Object_Id
        {
            get => _object_Id; set
            {
                _object_Id = value;
                OnPropertyChanged("Object_Id");
            }
        }
        [JsonProperty("Object_Type_Id")]
        public int Object_Type_Id
        {
            get => _object_Type_Id; set
            {
                _object_Type_Id = value;
                OnPropertyChanged("Object_Type_Id");
            }
        }
        [JsonProperty("Object_Description")]
        public string Object_Description
        {
            get => _object_Description; set
            {
                _object_Description = value;
                OnPropertyChanged("Object_Description");
            }
        }
        [JsonProperty("Id_Type_Id")]
        public int Id_Type_Id
        {
            get => _id_Type_Id; set
            {
                _id_Type_Id = value;
                OnPropertyChanged("Id_Type_Id");
            }
        }
        [JsonProperty("Version")]
        public string Version
        {
            get => _version; set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }
    }
}
