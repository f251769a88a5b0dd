/*
 * Extends the event User with an attendance status and a list of additional information entries,
 * so attendee JSON carries every User key plus these two.
 */
using Bravatec.Core.Enums.Api.Event;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Event
{
    public class Attendee : User
    {
        private Status _status;
        private List<AdditionalInformation> _additionalInformation;

        /// <summary>
        /// StringEnumConverter writes the Status member name rather than its number, and Ignore
        /// drops it when it equals the enum's default value.
        /// </summary>
        [JsonConverter( typeof( StringEnumConverter ) )]
        [JsonProperty("status", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Status Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged( nameof( Status ) ); }
        }
        [JsonProperty("additionalinformation", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<AdditionalInformation> AdditionalInformation
        {
            get { return _additionalInformation; }
            set { _additionalInformation = value; OnPropertyChanged( nameof( AdditionalInformation ) ); }
        }
    }
}
