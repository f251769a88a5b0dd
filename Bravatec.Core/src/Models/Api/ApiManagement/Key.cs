using System;

using Bravatec.Core.Models.Api;
using Bravatec.Core.Enums.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ApiManagement
{
    /// <summary>
    /// A <see cref="Key"/> object represents keys registered with the api
    /// </summary>
    /// <remarks>
    /// The <see cref="ApiKey"/> property is not returned when calling the /api-management/keys endpoint
    /// </remarks>
    public class Key : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// Id, Description, LastViewed and ApiKey have no null handling, so nulls are written as
        /// explicit JSON nulls.
        /// </summary>
        private long? _id;
        /// <summary>
        /// The unique id of the key
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        private string _description;
        /// <summary>
        /// The name of the key
        /// </summary>
        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set 
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        private DateTime? _lastviewed;
        /// <summary>
        /// The date the key was last viewed
        /// </summary>
        [JsonProperty("lastviewed")]
        public DateTime? LastViewed
        {
            get { return _lastviewed; }
            set 
            {
                _lastviewed = value;
                OnPropertyChanged("LastViewed");
            }
        }

        /// <summary>
        /// This is sent whenever it is set. The class remarks say the keys listing endpoint does
        /// not return it, so it may read back as null.
        /// </summary>
        private string _apikey;
        /// <summary>
        /// The value of the key
        /// </summary>
        [JsonProperty("apikey")]
        public string ApiKey
        {
            get { return _apikey; }
            set 
            {
                _apikey = value;
                OnPropertyChanged("ApiKey");
            }
        }

        /// <summary>
        /// This is a non-nullable field, so a missing "encrypted" key reads back as the type's
        /// default value.
        /// </summary>
        private EncryptionType _encrypted;
        /// <summary>
        /// The encryption type of the key
        /// </summary>
        [JsonProperty("encrypted")]
        public EncryptionType Encrypted
        {
            get { return _encrypted; }
            set 
            {
                _encrypted = value;
                OnPropertyChanged("Encrypted");
            }
        }
    }
}
