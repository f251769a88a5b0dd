/*
 * Groups the lists and records that shell screens use together: team and user points, quiz
 * guidelines and documents, survey sections, sites, the current survey assignment with its
 * questions and answers, and team profiles. The container classes are plain auto-property bags
 * with no behaviour. Only PointsTotal has logic: each of its property setters raises a change
 * notification so bound views refresh. The alias pins Generic_SurveyAnswer to the class declared
 * in Bravatec.Xamarin.Forms, and LatestStatus uses that class for its answers list.
 */
using System.Collections.Generic;

using Bravatec.Core;
using Bravatec.Core.Models.Sql.Tables;
using Generic_SurveyAnswer = Bravatec.Xamarin.Forms.Generic_SurveyAnswer;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class RankingPoints
    {
        public List<PointsTotal> l_TeamPoints { get; set; }
        public List<GenericLink> l_HistoricLinks { get; set; }
    }

    public class Quiz_Guidelines
    {
        public GenericNotes gn_Current { get; set; }
        public List<Documents> l_Documents { get; set; }
        public List<string> l_AzureUrls { get; set; }
    }

    public class UserGroupQuizzes
    {
        public List<Generic_SurveySection> l_IndividualSurveySections { get; set; }

        public List<int> ActiveSurveyIds { get; set; }
    }

    public class SiteDetails
    {
        public List<Multi> l_Multi { get; set; }
        public List<Site_View> l_Sites { get; set; }
    }

    public class LatestStatus
    {
        public Generic_SurveyAssign currentAssign { get; set; }
        public List<Generic_SurveySection> l_CurrentSections { get; set; }
        public List<Generic_SurveyQuestion> l_CurrentQuestions { get; set; }
        public List<Generic_SurveyAnswer> l_CurrentAnswers { get; set; }
    }

    public class QuizTeams
    {
        public List<Generic_Configuration> l_Teams { get; set; }
        public Generic_Configuration gc_TeamProfile { get; set; }
        public List<GenericLink> l_TeamMembers { get; set; }
        public Generic_Configuration gc_YourTeam { get; set; }
        public string profilePic { get; set; }
    }

    public class IndividualPointBrekadown
    {
        public int TotalPoints { get; set; }
        public List<PointsTotal> l_UserPoints { get; set; }
        public List<GenericLeaguePointTable> l_UserBreakdown { get; set; }
    }

    /// <summary>
    /// Each setter stores the value, then calls OnPropertyChanged with the property's own name.
    /// That string must match the property name exactly, or listeners miss the update.
    /// </summary>
    public class PointsTotal : NotifyChangedProperty
    {
        /// <summary>
        /// These two are public fields rather than properties, so assigning them raises no change
        /// notification.
        /// </summary>
        public int? Generic_Configuration_Table_Id;
        public string PointsType;

        private int _parentId;
        private int i_TotalPoints;
        private double i_AvgPoints;
        private string i_RankOrder;
        private string _siteName;
        private string _firstName;
        private string _surname;
        private string _profilePic;
        public int Parent_Id
        {
            get { return _parentId; }
            set { _parentId = value; OnPropertyChanged("Parent_Id"); }
        }
        public int Total_Points
        {
            get { return i_TotalPoints; }
            set { i_TotalPoints = value; OnPropertyChanged("Total_Points"); }
        }
        public double AvgPoints
        {
            get { return i_AvgPoints; }
            set { i_AvgPoints = value; OnPropertyChanged("AvgPoints"); }
        }

        public string RankOrder
        {
            get { return i_RankOrder; }
            set { i_RankOrder = value; OnPropertyChanged("RankOrder"); }
        }

        public string Site_Name
        {
            get { return _siteName; }
            set { _siteName = value; OnPropertyChanged("Site_Name"); }
        }

        public string Firstname
        {
            get { return _firstName; }
            // FullName has no setter, so both name setters announce it as well. Without the second
            // call, a label bound to the full name would keep the old text.
            set { _firstName = value; OnPropertyChanged("Firstname"); OnPropertyChanged("FullName"); }
        }

        public string Surname
        {
            get { return _surname; }
            set { _surname = value; OnPropertyChanged("Surname"); OnPropertyChanged("FullName"); }
        }

        /// <summary>
        /// A null half concatenates as empty text: Firstname "Ann" with Surname null gives "Ann "
        /// with a trailing space.
        /// </summary>
        public string FullName { get { return Firstname + " " + Surname; } }

        public string ProfilePic
        {
            get { return _profilePic; }
            set { _profilePic = value; OnPropertyChanged("ProfilePic"); }
        }


    }
}
