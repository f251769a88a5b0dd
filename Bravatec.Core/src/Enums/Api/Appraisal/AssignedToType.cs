/*
 * Names who an appraisal item is assigned to, starting from Employee = 0.
 */
namespace Bravatec.Core.Enums.Api.Appraisal
{
    public enum AssignedToType
    {
        Employee = 0, 
        LineManager = 1, 
        SeniorManager = 2
    }
}
