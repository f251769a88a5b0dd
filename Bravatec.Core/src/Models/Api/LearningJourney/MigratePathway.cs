/*
 * Carries a pathway migration request: the pathway id, an optional group id and a list of journey
 * properties. Each setter raises OnPropertyChanged with the property name.
 */
using Bravatec.Core.Interfaces.Api.ContentHub;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.LearningJourney{
    public class MigratePathway : NotifyChangedProperty
    {

        #region "Variables"

        /// <summary>
        /// Not nullable, so a request without "pathwayid" leaves it at 0.
        /// </summary>
        private long _pathwayid;
        private long? _groupid = null;
        private List<Bravatec.Core.Models.Api.LearningJourney.Property> _journeyproperties;

        #endregion

        public MigratePathway() { }

        #region "Interface Methods"

        [JsonProperty("pathwayid")]
        public long PathwayId
        {
            get { return _pathwayid; }
            set { _pathwayid = value; OnPropertyChanged("PathwayId"); }
        }

        /// <summary>
        /// No null handling is set, so a missing group is written as "groupid": null and read back
        /// as null.
        /// </summary>
        [JsonProperty("groupid")]
        public long? GroupId
        {
            get { return _groupid; }
            set { _groupid = value; OnPropertyChanged("GroupId"); }
        }

        [JsonProperty("journeyproperties")]
        public List<Bravatec.Core.Models.Api.LearningJourney.Property> JourneyProperties
        {
            get { return _journeyproperties; }
            set { _journeyproperties = value; OnPropertyChanged("JourneyProperties"); }
        }

        #endregion

    }
}
