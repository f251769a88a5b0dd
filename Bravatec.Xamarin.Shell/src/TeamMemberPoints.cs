using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The users at the site with their quiz points, and which team each belongs to (/v1/quiz/TeamMemberPoints).
    /// </summary>
    public class TeamMemberPoints
    {
        public List<MultiUserSummaryProfile> l_Summary { get; set; } = new List<MultiUserSummaryProfile>();
        public List<GenericLeaguePointTable> l_PointsTallys { get; set; } = new List<GenericLeaguePointTable>();
        public List<GenericLink> l_TeamLinks { get; set; } = new List<GenericLink>();
    }
}
