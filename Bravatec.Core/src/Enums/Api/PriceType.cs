/*
 * Holds two price kinds, and Standard = 0 is the default value.
 */
namespace Bravatec.Core.Enums.Api
{
    public enum PriceType
    {
        Standard = 0, 
        Discounted = 1
    }
}
