/*
 * Bundles a user journey: an optional id, its Configuration and a list of Progress entries. With
 * DefaultValueHandling.Ignore on each, a null id, configuration or list is left out of the written
 * JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.LearningJourney{

    public class UserJourney : NotifyChangedProperty
    {

        #region "Variables"

        private long? _id = null;
        private Configuration _configuration;
        private List<Progress> _progress;

        #endregion

        public UserJourney() {   }

        #region "Interface Methods"

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id 
        { 
            get { return _id; }  
            set { _id = value; OnPropertyChanged("Id"); } 
        }

        [JsonProperty("configuration", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Configuration Configuration 
        { 
            get { return _configuration; }  
            set { _configuration = value; OnPropertyChanged("Configuration"); } 
        }

        /// <summary>
        /// An empty list is still written as [], because only null counts as the default for a
        /// reference type.
        /// </summary>
        [JsonProperty("progress", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Progress> Progress 
        { 
            get { return _progress; }  
            set { _progress = value; OnPropertyChanged("Progress"); } 
        }

        #endregion
    }
}
