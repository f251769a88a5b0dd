
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Plain record with the same member names as TeamMembers, holding no change notification, so
    /// nothing is raised when its fields are set.
    /// </summary>
    public class Team_Members//team Member Profiles(what exists in their MultiUser Table along with any other relative data)
    {
        /// <summary>
        /// Identifies the member row; the list cell binds it to ClassId on both the row grid and
        /// its switch.
        /// </summary>
        public int MultiUserId { get; set; }
        public string FullName { get; set; }
        public string UserPosition { get; set; }
        public string UserPoints { get; set; }
        public string ProfilePicUri { get; set; }
        public bool TeamMember { get; set; }
        public bool StaffList { get; set; }
    }
}
