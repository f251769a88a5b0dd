using System;

using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.User
{
    /// <summary>
    /// A <see cref="Request"/> object represents the request meta data
    /// </summary>
    public class Request : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// A null Id is left out, which lets a new request be posted without an id.
        /// </summary>
        private long? _id;
        /// <summary>
        /// A unique integer representation of the request
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set 
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// A Type of 0 is left out of the JSON, and a missing key reads back as 0.
        /// </summary>
        private int _type;
        /// <summary>
        /// The type of request that has been submitted
        /// </summary>
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Type
        {
            get { return _type; }
            set 
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }
    }
}
