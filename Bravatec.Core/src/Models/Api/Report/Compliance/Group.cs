/*
 * Models one compliance report group: its id, a summary and the users belonging to it. Newtonsoft
 * serializes all three, and each raises OnPropertyChanged after being set.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class Group : NotifyChangedProperty
    {
        private long _id;
        private Summary _summary;
        private List<User> _users;

        /// <summary>
        /// DefaultValueHandling.Ignore drops the id from serialized output when it is 0, and drops
        /// Summary and Users when they are null.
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
        /// Replacing the list raises a notification; adding to or removing from the existing list
        /// does not.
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
