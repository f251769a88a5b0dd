/*
 * Holds one inbox or sent-box message row as the API returns it; Active and HasRead are int flags
 * rather than bools, and Recipients is a single string.
 */
using System;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    /// <summary>
    /// A message in the user's inbox or sent box.
    /// </summary>
    public class GetMultiUserMessagesResult
    {
        public int Active { get; set; }
        public DateTime CreateDate { get; set; }
        public int CreateId { get; set; }
        public string Creator { get; set; }
        public int HasRead { get; set; }
        public string HtmlContent { get; set; }
        public int MessageId { get; set; }
        public string MessageLink { get; set; }
        public string MessageTitle { get; set; }
        public int MultiId { get; set; }
        public string Recipients { get; set; }
    }
}
