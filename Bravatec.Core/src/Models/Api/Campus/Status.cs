/*
 * Models a status tree: a reference string, a decimal percentage and a Breakdown list of child
 * Status entries. Each child may hold its own breakdown, so the JSON can nest to any depth, and a
 * null or empty Breakdown ends a branch. Setters raise OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Campus{
    public class Status : NotifyChangedProperty
    {
        #region "Variables"

        private string _ref;
        private decimal _percentage;
        private List<Status> _breakdown;

        #endregion

        public Status() { }

        #region "Interface Methods"

        [JsonProperty("ref")]
        public string Ref
        {
            get { return _ref; }  
            set { _ref = value; OnPropertyChanged("Ref"); } 
        }

        [JsonProperty("percentage")]
        public decimal Percentage
        {
            get { return _percentage; }  
            set { _percentage = value; OnPropertyChanged("Percentage"); } 
        }

        [JsonProperty("breakdown")]
        public List<Status> Breakdown
        {
            get { return _breakdown; }  
            set { _breakdown = value; OnPropertyChanged("Breakdown"); } 
        }

        #endregion
    }
}
