/*
 * Names notification channels with fixed values 0, 4 and 5 that leave gaps between them.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum NotificationType
    {
        ActivityFeed = 0,
        SMS = 4,
        Email = 5
    }
}
