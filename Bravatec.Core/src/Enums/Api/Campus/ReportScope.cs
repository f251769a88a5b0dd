/*
 * Declares the ReportScope enum, which has no named members.
 */
namespace Bravatec.Core.Enums.Api.Campus
{
    public enum ReportScope
    {
    }
}
