/*
 * Course progress states, with Unknown as zero so an unset value reads Unknown.
 */
namespace Bravatec.Core.Enums.Api.Courses
{
    public enum Status
    {
        Unknown = 0,
        Not_Started = 1,
        In_Progress = 2,
        Complete = 3,
        Failed = 4,
        Locked = 5,
    }
}
