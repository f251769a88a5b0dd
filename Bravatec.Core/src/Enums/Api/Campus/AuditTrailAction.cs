/*
 * Marks audit trail actions with the one-letter members C, U and D, numbered 0 to 2.
 */
namespace Bravatec.Core.Enums.Api.Campus
{
    public enum AuditTrailAction
    {
        C = 0, 
        U = 1, 
        D = 2
    }
}
