/*
 * Extends cms.MultiUser with two timestamps, AllocationViewed and AllocationUpdated, whose setters
 * call OnPropertyChanged. Both are non-nullable, so they read DateTime.MinValue until set and are
 * never null.
 */
using System;
using cms = Bravatec.Core.Models.Sql;

namespace Bravatec.Core.Models.Api.Pathway
{
    public class UserAllocationHistory : cms.MultiUser
    {
        private DateTime _allocationViewed;
        private DateTime _allocationUpdated;

        [Newtonsoft.Json.JsonProperty("allocationViewed")]
        public DateTime AllocationViewed { get { return _allocationViewed; } set { _allocationViewed = value; OnPropertyChanged("AllocationViewed"); } }

        [Newtonsoft.Json.JsonProperty("allocationUpdated")]
        public DateTime AllocationUpdated { get { return _allocationUpdated; } set { _allocationUpdated = value; OnPropertyChanged("AllocationUpdated"); } }
    }
}
