/*
 * Represents a subscription to some target object, exchanged as JSON through Newtonsoft. Every
 * setter saves the value and then calls OnPropertyChanged with nameof the property. Apart from id
 * and permission, the JSON keys begin with an underscore, so serialized output uses names like
 * _to_object_id while the C# properties drop that underscore. The activation and deactivation
 * dates are nullable, so a subscription can lack either one.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Procedures.CampusManagement
{
    public class Feed_Subscription : NotifyChangedProperty
    {
        /// <summary>
        /// Setters do not compare old and new values, so assigning the same Id again still calls
        /// OnPropertyChanged.
        /// </summary>
        private long _Id;
        [JsonProperty("id")]
        public long Id
        {
            get => _Id;
            set
            {
                _Id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// The target is identified by an object id plus an object type id, both long, with a
        /// description string for each alongside.
        /// </summary>
        private long _To_Object_Id;
        [JsonProperty("_to_object_id")]
        public long To_Object_Id
        {
            get => _To_Object_Id;
            set
            {
                _To_Object_Id = value;
                OnPropertyChanged(nameof(To_Object_Id));
            }
        }

        private long _To_Object_Type_Id;
        [JsonProperty("_to_object_type_id")]
        public long To_Object_Type_Id
        {
            get => _To_Object_Type_Id;
            set
            {
                _To_Object_Type_Id = value;
                OnPropertyChanged(nameof(To_Object_Type_Id));
            }
        }

        private string _To_Object_Description;
        [JsonProperty("_to_object_description")]
        public string To_Object_Description
        {
            get => _To_Object_Description;
            set
            {
                _To_Object_Description = value;
                OnPropertyChanged(nameof(To_Object_Description));
            }
        }

        private string _To_Object_Type_Description;
        [JsonProperty("_to_object_type_description")]
        public string To_Object_Type_Description
        {
            get => _To_Object_Type_Description;
            set
            {
                _To_Object_Type_Description = value;
                OnPropertyChanged(nameof(To_Object_Type_Description));
            }
        }

        /// <summary>
        /// A missing Activation_Date or Deactivation_Date stays null. It does not fall back to
        /// DateTime.MinValue, as the non-nullable Activation_Date in Get_Feed would.
        /// </summary>
        private DateTime? _Activation_Date;
        [JsonProperty("_activation_date")]
        public DateTime? Activation_Date
        {
            get => _Activation_Date;
            set
            {
                _Activation_Date = value;
                OnPropertyChanged(nameof(Activation_Date));
            }
        }

        private DateTime? _Deactivation_Date;
        [JsonProperty("_deactivation_date")]
        public DateTime? Deactivation_Date
        {
            get => _Deactivation_Date;
            set
            {
                _Deactivation_Date = value;
                OnPropertyChanged(nameof(Deactivation_Date));
            }
        }

        /// <summary>
        /// Permission is a free string, and nothing here restricts its values.
        /// </summary>
        private string _Permission;
        [JsonProperty("permission")]
        public string Permission
        {
            get => _Permission;
            set
            {
                _Permission = value;
                OnPropertyChanged(nameof(Permission));
            }
        }
    }
}
