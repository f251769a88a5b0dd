/*
 * Names media kinds in lowercase, numbered from 1, so 0 matches no member.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum MediaType
    {
        banner = 1,
        thumbnail = 2
    }
}
