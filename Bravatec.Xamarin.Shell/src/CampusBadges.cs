/*
 * Internal containers for campus badge data: CampusData bundles the campus badges, all badges,
 * badge title configuration, and badge name and description links, while CampusBadges is a plain
 * id and description pair.
 */
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
        internal class CampusData
    {
        public List<CampusBadges> l_MIRIVOBadgeData { get; set; }
        public List<Bravatec.Xamarin.Forms.MIRIVOBadgeData> l_AllBadges { get; set; }
        public List<Bravatec.Xamarin.Forms.Generic_Configuration> l_BadgeTitles { get; set; }
        public List<Bravatec.Xamarin.Forms.GenericLink> l_BadgeNames { get; set; }
        public List<Bravatec.Xamarin.Forms.GenericLink> l_BadgeDescriptions { get; set; }

    }

    internal class CampusBadges
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
