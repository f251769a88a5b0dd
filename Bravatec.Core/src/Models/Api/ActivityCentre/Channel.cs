using System;

using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    /// <summary>
    /// A notification delivery channel. Id, IconId and CreateDate are written even when null.
    /// </summary>
    public class Channel : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;
        /// <summary>
        /// The unqiue integer representation of the channel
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

        private string _name;
        /// <summary>
        /// The name of the channel
        /// </summary>
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private long? _iconid;
        /// <summary>
        /// The unqiue integer representation of the icon of the channel
        /// </summary>
        [JsonProperty("iconid")]
        public long? IconId
        {
            get { return _iconid; }
            set 
            {
                _iconid = value;
                OnPropertyChanged("IconId");
            }
        }

        private DateTime? _createdate;
        /// <summary>
        /// The date time the Channel was created
        /// </summary>
        [JsonProperty("createdate")]
        public DateTime? CreateDate
        {
            get { return _createdate; }
            set 
            {
                _createdate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// Public and Active are nullable, so they are left out when unset. A false value is still
        /// written.
        /// </summary>
        private bool? _public;
        /// <summary>
        /// A boolean representation about whether the Channel is public
        /// </summary>
        [JsonProperty("public", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Public
        {
            get { return _public; }
            set 
            {
                _public = value;
                OnPropertyChanged("Public");
            }
        }

        private bool? _active;
        /// <summary>
        /// A boolean representation about whether the Channel Is Active
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set 
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
