/*
 * Carries an appraisal configuration's assignment data for Newtonsoft JSON: a list of
 * AssignedConfigurationItem rows and three Int64 counts. Each setter stores the value and then
 * passes the property's name to OnPropertyChanged. There is no equality check, so assigning the
 * same value again still makes that call.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

using Bravatec.Core.Interfaces.Api;

using Api = Bravatec.Core.Models.Api;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class AssignedConfiguration: NotifyChangedProperty
    {
        private List<AssignedConfigurationItem> _configItem;
        
        [JsonProperty("configItem")]
        public List<AssignedConfigurationItem> ConfigItem
        {
            get { return _configItem; }
            set { _configItem = value; OnPropertyChanged("ConfigItem"); }
        }

        /// <summary>
        /// The three counts are kept exactly as received. Nothing here derives one from another or
        /// from ConfigItem.Count, so they can disagree.
        /// </summary>
        private Int64 _assignedCount;
        
        [JsonProperty("assignedCount")]
        public Int64 AssignedCount
        {
            get { return _assignedCount; }
            set { _assignedCount = value; OnPropertyChanged("AssignedCount"); }
        }

        private Int64 _unassignedCount;
        
        [JsonProperty("unassignedCount")]
        public Int64 UnassignedCount
        {
            get { return _unassignedCount; }
            set { _unassignedCount = value; OnPropertyChanged("UnassignedCount"); }
        }

        private Int64 _overallCount;
        
        [JsonProperty("overallCount")]
        public Int64 OverallCount
        {
            get { return _overallCount; }
            set { _overallCount = value; OnPropertyChanged("OverallCount"); }
        }

    }
}
