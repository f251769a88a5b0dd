/*
 * Visibility levels numbered from one; an unset value, zero, names none of them.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum Visibility
    {
        Mandatory = 1,
        NonMandatory = 2,
        Hidden = 3
    }
}
