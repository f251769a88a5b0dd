/*
 * Gives error categories explicit codes from 0 to 20 with no gaps, so each name maps to a fixed
 * number, and Unknown = 0 is what an uninitialised value reads as.
 */
namespace Bravatec.Core.Enums
{
    public enum ExceptionCode
    {
        Unknown = 0,
        Expired = 1,
        Incomplete = 2,
        Unconfigured = 3,
        Invalid = 4,
        InvalidCredentials = 5,
        Locked = 6,
        Inactive = 7,
        NotSupplied = 8,
        PolicyViolation = 9,
        Mismatch = 10,
        NotFound = 11,
        Forbidden = 12,
        Failure = 13,
        NoData = 14,
        OutOfRange = 15,
        HistoricCredentials = 16,
        Null = 17,
        SupportRequired = 18,
        Unsupported = 19,
        NotImplemeted = 20
    }
}
