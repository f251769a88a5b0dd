/*
 * Names how a security entry is treated, and Prompt = 0 is the default.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum SecurityEntryType
    {
        Prompt = 0, 
        Whitelisted = 1, 
        Blacklisted = 2
    }
}
