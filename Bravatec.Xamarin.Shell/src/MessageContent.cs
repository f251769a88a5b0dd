/*
 * Carries one message as plain settable properties: a title, a body, and recipient sets by user,
 * position, site, division and role, each held in one string.
 */
namespace Bravatec.Xamarin.Shell
{
    public class MessageContent
    {
        public long MultiuserId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string ToMultiUserIds { get; set; }
        public string ToPositionIds { get; set; }
        public string ToSiteIds { get; set; }
        public string ToDivisionIds { get; set; }
        public string ToRoleIds { get; set; }
        public byte SendToAllDescendants { get; set; }
        /// <summary>
        /// Nullable, so it can hold no id at all.
        /// </summary>
        public int? MessageId { get; set; }
    }
}
