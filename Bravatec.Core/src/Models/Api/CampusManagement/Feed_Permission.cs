/*
 * Feed permission entry holding a holder id and holder type, a name, a type, a permission string,
 * a lock flag and an optional activation/deactivation date pair. The id, holder and name/type keys
 * are written even when null, while the dates, the lock flag and the permission string are omitted
 * when null. It implements the IItem interface from Bravatec.Core.Interfaces.Api.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.CampusManagement
{
    public class Feed_Permission : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        /// <summary>
        /// The C# names drop the underscores of the JSON keys, so permission_holder_id and
        /// permission_holder_type bind to these properties only through their attributes; changing
        /// an attribute key breaks that binding.
        /// </summary>
        private long? _permission_holder_id;
        private string _permission_holder_type;
        private string _name;
        private string _type;
        /// <summary>
        /// Both dates are nullable, and a null date is skipped when serializing, so a record with
        /// neither date set sends neither key.
        /// </summary>
        private DateTime? _activation_Date;
        private DateTime? _Deactivation_Date;
        /// <summary>
        /// Locked has three states: null is left out of the JSON, while true and false are both
        /// written.
        /// </summary>
        private bool? _locked;
        private string _permission;
        #endregion
        #region Public Properties
        [JsonProperty("id")]
        public long? Id { get { return _id; } set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("permission_holder_id")]
        public long? PermissionHolderId { get { return _permission_holder_id; } set { _permission_holder_id = value; OnPropertyChanged(nameof(PermissionHolderId)); } }
        [JsonProperty("permission_holder_type")]
        public string PermissionHolderType { get { return _permission_holder_type; } set { _permission_holder_type = value; OnPropertyChanged(nameof(PermissionHolderType)); } }
        [JsonProperty("name")]
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged(nameof(Name)); } }
        [JsonProperty("type")]
        public string Type { get { return _type; } set { _type = value; OnPropertyChanged(nameof(Type)); } }
        [JsonProperty("activation_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Activation_Date { get { return _activation_Date; } set { _activation_Date = value; OnPropertyChanged(nameof(Activation_Date)); } }
        [JsonProperty("deactivation_date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? Deactivation_Date { get { return _Deactivation_Date; } set { _Deactivation_Date = value; OnPropertyChanged(nameof(Deactivation_Date)); } }
        [JsonProperty("locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Locked { get => _locked; set { _locked = value; OnPropertyChanged(nameof(Locked)); } }
        [JsonProperty("permission", NullValueHandling = NullValueHandling.Ignore)]
        public string Permission { get => _permission; set { _permission = value; OnPropertyChanged(nameof(Permission)); } }
        #endregion
    }
}
