/*
 * Declares ComplianceReporting as a BaseDataDriven subtype adding no members of its own.
 */
namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class ComplianceReporting : BaseDataDriven
    {
    }
}
