using Bravatec.Core.Interfaces.Api.Notifications;
using Bravatec.Core.Enums.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Notifications
{
    /// <summary>
    /// Base Notification Contract
    /// </summary>
    public class Base : NotifyChangedProperty
    {
        /// <summary>
        /// Priority has no JsonProperty attribute, so it is written under its C# name and is always
        /// included, even at the enum's zero value.
        /// </summary>
        private Priority _priority; // Backing Field

        /// <summary>
        /// Priority
        /// </summary>
        public Priority Priority
        {
            get { return _priority; }
            set
            {
                _priority = value; // Stores the new value in Backing Field
                // The string passed to OnPropertyChanged must match the property name exactly, or
                // listeners bound to Priority are never notified.
                OnPropertyChanged("Priority");
            }
        }

        /// <summary>
        /// With DefaultValueHandling.Ignore, a null list is left out of the JSON. An empty list is
        /// still written as [].
        /// </summary>
        private List<Recipient> _to_addresses; // Backing Field

        /// <summary>
        /// Recipients to be mailed to
        /// </summary>
        [JsonProperty("to_addresses", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Recipient> To_Addresses
        {
            get { return _to_addresses; }
            set
            {
                _to_addresses = value; // Stores the new value in Backing Field
                OnPropertyChanged("To_Addresses");
            }
        }

        /// <summary>
        /// AdditionalInformation is typed as an interface and has no JsonProperty attribute.
        /// Json.NET can write it, but it cannot build it back from JSON unless a converter or
        /// type-name handling supplies the concrete type, such as Mail.
        /// </summary>
        private IRequestObject _additionalInformation; // Backing Field

        /// <summary>
        /// Additional Information
        /// </summary>
        public IRequestObject AdditionalInformation
        {
            get { return _additionalInformation; }
            set
            {
                _additionalInformation = value; // Stores the new value in Backing Field
                OnPropertyChanged("AdditionalInformation");
            }
        }

        /// <summary>
        /// A null SendTime is still written as null, because this property carries no null or
        /// default handling attribute.
        /// </summary>
        private DateTime? _sendTime; // Backing Field

        /// <summary>
        /// Send Time
        /// </summary>
        public DateTime? SendTime
        {
            get { return _sendTime; }
            set
            {
                _sendTime = value; // Stores the new value in Backing Field
                OnPropertyChanged("SendTime");
            }
        }


    }
}
