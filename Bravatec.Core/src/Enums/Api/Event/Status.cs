/*
 * Declares the Status enum for API events, with no named values.
 */
namespace Bravatec.Core.Enums.Api.Event
{
    public enum Status
    {
    }
}
