using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney
{
    /// <summary>
    /// Automated Allocation Rule Update 
    /// </summary>
    public class Automated_Allocation_Rule_Update : NotifyChangedProperty
    {
        /// <summary>
        /// JourneyId is a non-nullable long under DefaultValueHandling.Ignore. A JourneyId of 0 is
        /// therefore not written at all, rather than written as 0.
        /// </summary>
        private long _journeyid; // Backing Field

        /// <summary>
        /// The journey ID
        /// </summary>
        [JsonProperty("journeyid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long JourneyId
        {
            get { return _journeyid; }
            set
            {
                _journeyid = value; // Stores the new value in Backing Field
                OnPropertyChanged("JourneyId");
            }
        }

        /// <summary>
        /// A null Ids list is omitted from the JSON. An empty list is written as [].
        /// </summary>
        private List<long> _ids; // Backing Field

        /// <summary>
        /// The Automated Allocation Rule Ids
        /// </summary>
        [JsonProperty("ids", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<long> Ids
        {
            get { return _ids; }
            set
            {
                _ids = value; // Stores the new value in Backing Field
                OnPropertyChanged("Ids");
            }
        }
    }
}
