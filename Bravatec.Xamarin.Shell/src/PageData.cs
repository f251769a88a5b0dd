/*
 * Holds the data shapes a page loads. PageData groups lists of positions, team member profiles and
 * league point tallies, while QuizTeamName is a flat record that ties a name to a user, a parent
 * and configuration ids.
 */
using Bravatec.Xamarin.Forms;
using System.Collections.Generic;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;

namespace Bravatec.Xamarin.Shell
{
	public class PageData
	{
        public List<Position> l_AllPositions { get; set; }
        public List<MultiUserProfile> l_Team { get; set; }
        public List<GenericLeaguePointTable> l_PointsTallys { get; set; }
    }

    public class QuizTeamName
    {
        public int Id { get; set; }
        public int Parent_Id { get; set; }
        public int MultiUserId { get; set; }
        public int Generic_Configuration_Key_Id { get; set; }
        public int Generic_Configuration_Table_Id { get; set; }
        public string Name { get; set; }
    }
}
