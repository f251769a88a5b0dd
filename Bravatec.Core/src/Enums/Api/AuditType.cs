/*
 * Names audit actions, with Unknown = 0 so that an unset value reads as Unknown.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum AuditType
    {
        Unknown = 0,
        Update = 1, 
        Delete = 2,
        Create = 3, 
        Move = 4
    }
}
