/*
 * Orders priority levels from Low = 0 up to Extreme = 3.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum Priority
    {
        Low = 0, 
        Medium = 1, 
        High = 2, 
        Extreme = 3
    }
}
