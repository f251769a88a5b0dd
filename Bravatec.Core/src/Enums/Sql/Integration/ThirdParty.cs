/*
 * Declares the ThirdParty integration enum, which has no named members.
 */
namespace Bravatec.Core.Enums.Sql.Integration
{
    public enum ThirdParty
    {
    }
}
