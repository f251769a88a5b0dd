/*
 * Names three operations numbered 0 to 2, and Create is the default value.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum Operation
    {
        Create = 0,
        Update = 1,
        Delete = 2
    }
}
