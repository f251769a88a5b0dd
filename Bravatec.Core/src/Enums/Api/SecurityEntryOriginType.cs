/*
 * Names where a security entry came from, and Branding = 0 is the default.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum SecurityEntryOriginType
    {
        Branding = 0, 
        AzureDomain = 1, 
        UserAdded = 2
    }
}
