/*
 * Models one journey in a report: an id, a summary and the users on it. Newtonsoft serializes
 * these, and each setter raises OnPropertyChanged after assignment.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Report.Journey
{
    public class Journey : NotifyChangedProperty
    {
        private long _id;
        private Summary _summary;
        private List<User> _users;

        /// <summary>
        /// Because of DefaultValueHandling.Ignore, Id is dropped from serialized output when 0, and
        /// Summary and Users when null.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("summary", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Summary Summary
        {
            get { return _summary; }
            set
            {
                _summary = value;
                OnPropertyChanged("Summary");
            }
        }

        /// <summary>
        /// Only assigning a new list notifies; mutating the current list raises nothing.
        /// </summary>
        [JsonProperty("users", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<User> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                OnPropertyChanged("Users");
            }
        }
    }
}
