/*
 * Order validity states; zero, the default for an unset value, is Unknown.
 */
namespace Bravatec.Core.Enums.Api.Orders
{
    public enum Status
    {
        Unknown = 0,
        Valid = 1,
        PartiallyValid = 2,
        Expired = 3
    }
}
