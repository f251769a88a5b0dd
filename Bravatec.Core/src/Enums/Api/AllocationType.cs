/*
 * Names three allocation kinds numbered 1 to 3, so an unset value of 0 names none of them.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum AllocationType
    {
        OneOff = 1,
        Scheduled = 2,
        Recurring = 3
    }
}
