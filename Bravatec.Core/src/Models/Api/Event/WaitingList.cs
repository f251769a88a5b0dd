/*
 * Carries only a nullable id, which is left out of the JSON while null; setting it notifies
 * through OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Event
{
    public class WaitingList : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private long? _id;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
    }
}
