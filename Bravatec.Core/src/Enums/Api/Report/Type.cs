/*
 * Two enums, Module and Module_Lookup, both numbered from one, so zero names neither's member.
 */
namespace Bravatec.Core.Enums.Api.Report
{
    public enum Module
    {
        LearningJourneys = 1,
        ComplianceGroups = 2
    }

    public enum Module_Lookup
    {
        ControllerAction = 1,
        IconURL = 2,
        AlternativeName = 3,
        Visibility = 4
    }
}
