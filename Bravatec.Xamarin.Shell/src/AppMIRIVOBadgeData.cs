/*
 * Badge record built on the generic lookup row; badges form a tree through ParentBadge_Id and
 * ChildBadges, and titles and descriptions are each a single key/text pair.
 */
using System;
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
	public class AppMIRIVOBadgeData : Generic_Lookup
	{
		public string Criteria { get; set; }
        public bool EarntBadge { get; set; }
        public int ParentBadge_Id { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add children without a null check.
        /// </summary>
        public List<AppMIRIVOBadgeData> ChildBadges { get; set; } = new List<AppMIRIVOBadgeData>();
        public string BadgeName { get; set; }
        public KeyValuePair<int, string> BadgeTitles { get; set; }
        public KeyValuePair<int, string> BadgeDesc { get; set; }
        public Uri IconURL { get; set; }
    }
}
