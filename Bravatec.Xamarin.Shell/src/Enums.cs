/*
 * Shared enumerations for the shell: video tabs, reaction kinds, resource handling, a load state,
 * file kinds, stats pages, entry kinds and event map positions. Except for SignOffAllowedComments,
 * their values follow declaration order from zero, so inserting a member shifts every later value.
 */
namespace Bravatec.Xamarin.Shell
{
    public enum VideoTab
    {
        Videos,
        Playlists
    }

    public enum ReactionType
    {
        Like,
        Dislike,
        Both
    }

    public enum ResourceHandlerType
    {
        Video,
        YouTube,
        Unsupported,
        Link,
        Regular,
        Undefined
    }

    public enum State
    {
        Unloaded,
        Attempting,
        Failed,
        Loaded
    }

    public enum FileType
    {
        Image,
        Video,
        Docs,
        Excel,
        Other,
        Url,
        Pdf,
        Html
    }

    public enum StatsPage
    {
        MyStats,
        Employees,
        DescStats,
        Timeline
    }

    public enum EntryType
    {
        Allocation,
        Comment,
        Evidence,
        Authorisation
    }


    public enum EventMapPosition
    {
        Top,
        Bottom
    }

    /// <summary>
    /// Allowcomments values of an authorisation: only the member may sign it off, or it is the
    /// group's final sign-off.
    /// </summary>
    public enum SignOffAllowedComments
    {
        /// <summary>
        /// The explicit values mean that casting a stored number gives a named member only for 4 or
        /// 99; any other number casts to an unnamed value.
        /// </summary>
        MemberOnly = 4,
        IsFinalSignOff = 99
    }
}
