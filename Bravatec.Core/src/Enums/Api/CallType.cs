/*
 * Names HTTP methods as enum members, and GET = 0 is the default value.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum CallType
    {
        GET = 0,
        POST = 1,
        PATCH = 2,
        DELETE = 3,
        PUT = 4,
        OPTION = 5
    }
}
