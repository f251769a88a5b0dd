/*
 * Describes a user group with its id, description, active flag and member count, plus a nullable
 * public flag and nullable public and active id values, under camelCase JSON keys. Each setter
 * writes its field and then calls OnPropertyChanged with the property name.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class UserGroup : NotifyChangedProperty
    {
        private long _id;
        private string _description;
        /// <summary>
        /// Active is a non-nullable bool, while Active_Id is a separate nullable int. The class
        /// keeps them apart and never derives one from the other.
        /// </summary>
        private bool _active;
        /// <summary>
        /// MemberCount is whatever the JSON supplies, and nothing here counts members or updates
        /// it.
        /// </summary>
        private int _memberCount;
        /// <summary>
        /// Public and Public_Id are nullable, so a null or missing key leaves null rather than
        /// false or 0.
        /// </summary>
        private bool? _public;
        private int? _public_Id;
        private int? _active_Id;

        [JsonProperty("id")]
        public long Id
        {
            get => _id; set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description; set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("active")]
        public bool Active
        {
            get => _active; set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        [JsonProperty("memberCount")]
        public int MemberCount
        {
            get => _memberCount; set
            {
                _memberCount = value;
                OnPropertyChanged("MemberCount");
            }
        }

        [JsonProperty("public")]
        public bool? Public
        {
            get => _public; set
            {
                _public = value;
                OnPropertyChanged("Public");
            }
        }

        [JsonProperty("public_Id")]
        public int? Public_Id
        {
            get => _public_Id; set
            {
                _public_Id = value;
                OnPropertyChanged("Public_Id");
            }
        }

        [JsonProperty("active_Id")]
        public int? Active_Id
        {
            get => _active_Id; set
            {
                _active_Id = value;
                OnPropertyChanged("Active_Id");
            }
        }
    }
}
