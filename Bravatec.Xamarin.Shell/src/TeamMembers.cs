/*
 * Holds the bindable state for one row of the team member list, as read by ListViewTeamMembers.
 * Almost every setter stores the value and then raises OnPropertyChanged with the property's name,
 * so bound labels, the picture, the switch and the rank column update when the value changes. The
 * model also carries a reference to a confirm button that the row's switch handler enables, and
 * delegates that other code can use for switching members and for warning when the team is full.
 */
using System;
using Xamarin.Forms;
using NotifyChangedProperty = Bravatec.Core.NotifyChangedProperty;

namespace Bravatec.Xamarin.Shell
{
	public class TeamMembers : NotifyChangedProperty //team Member Profiles(what exists in their MultiUser Table along with any other relative data)
    {
        /// <summary>
        /// The delegate is only stored and announced here, and nothing in this class calls it.
        /// </summary>
        private Func<Boolean> _switchTeamMemberFunc;
        public Func<Boolean> SwitchTeamMemberFunc { get { return _switchTeamMemberFunc; } set { _switchTeamMemberFunc = value; OnPropertyChanged("SwitchTeamMemberFunc"); } }
        private Action _warnSwitchTeamMembersAction;
        public Action WarnSwitchTeamMembersAction
        {
            get
            {
                // On the first read, a default action is created and cached in the field. It shows
                // a "6 players max." alert on the current main page. Creating it this way raises
                // no property change, and assigning a new action replaces it.
                return _warnSwitchTeamMembersAction ?? (_warnSwitchTeamMembersAction = async () => { await Application.Current.MainPage.DisplayAlert("Notice", "6 players max. in your team", "OK"); });
            }
            set { _warnSwitchTeamMembersAction = value; OnPropertyChanged("WarnSwitchTeamMembersAction"); }
        }

        private int _MultiUserId;
        public int MultiUserId { get { return _MultiUserId; } set { _MultiUserId = value; OnPropertyChanged("MultiUserId"); } }
        private string _FullName;
        public string FullName { get { return _FullName; } set { _FullName = value; OnPropertyChanged("FullName"); } }
        private string _UserPosition;
        public string UserPosition { get { return _UserPosition; } set { _UserPosition = value; OnPropertyChanged("UserPosition"); } }
        private string _UserPoints;
        public string UserPoints { get { return _UserPoints; } set { _UserPoints = value; OnPropertyChanged("UserPoints"); } }
        private ImageSource _ProfilePic;
        public ImageSource ProfilePic { get { return _ProfilePic; } set { _ProfilePic = value; OnPropertyChanged("ProfilePic"); } }
        /// <summary>
        /// The backing value is a public auto-property, so it can be set directly, bypassing
        /// ProfilePicUri.
        /// </summary>
        public string _profilePicUri { get; set; }
        /// <summary>
        /// Unlike the other properties, this setter raises no change notification, so views bound
        /// to ProfilePicUri do not refresh when it is set.
        /// </summary>
        public string ProfilePicUri { get { return _profilePicUri; } set { _profilePicUri = value; } }
        private bool _teamMember;
        /// <summary>
        /// The row's switch both shows this value and writes it back from its Toggled handler.
        /// </summary>
        public bool TeamMember { get { return _teamMember; } set { _teamMember = value;OnPropertyChanged("TeamMember"); } }
        private bool _staffList;
        public bool StaffList { get { return _staffList; } set { _staffList = value; OnPropertyChanged("StaffList"); } }
        private bool _staffListEnabled;
        public bool StaffListEnabled { get { return _staffListEnabled; } set { _staffListEnabled = value; OnPropertyChanged("StaffListEnabled"); } }
        private bool _showRank;
        public bool ShowRank { get { return _showRank; } set { _showRank = value; OnPropertyChanged("ShowRank"); } }
        private int _rankWidth;
        /// <summary>
        /// This is bound to the width of the rank column. Leaving it at 0 keeps that column
        /// collapsed.
        /// </summary>
        public int RankWidth { get { return _rankWidth; } set { _rankWidth = value; OnPropertyChanged("RankWidth"); } }
        private string _rankingOrder;
        public string RankingOrder { get { return _rankingOrder; } set { _rankingOrder = value; OnPropertyChanged("RankingOrder"); } }
        private Button _ConfirmSelection;
        /// <summary>
        /// The row's switch handler sets IsEnabled on this button whenever it is toggled, provided
        /// the button is not null.
        /// </summary>
        public Button ConfirmSelection { get { return _ConfirmSelection; } set { _ConfirmSelection = value; OnPropertyChanged("ConfirmSelection"); } }
        private double _NameSize;
        /// <summary>
        /// This is bound to the name label's font size.
        /// </summary>
        public double NameSize { get { return _NameSize; } set { _NameSize = value; OnPropertyChanged("NameSize"); } }
        private string _TitleFont;
        public string TitleFont { get { return _TitleFont; } set { _TitleFont = value; OnPropertyChanged("TitleFont"); } }
        private string _NormalFont;
        public string NormalFont { get { return _NormalFont; } set { _NormalFont = value; OnPropertyChanged("NormalFont"); } }
    }
}
