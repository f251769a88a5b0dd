/*
 * Membership kinds, with zero as Unknown, the value an unset field holds.
 */
namespace Bravatec.Core.Enums.ContentHub
{
    public enum MembershipType
    {
        Unknown = 0,
        Swimlane = 1,
        Tab = 2
    }
}
