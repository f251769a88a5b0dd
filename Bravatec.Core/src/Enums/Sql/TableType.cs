namespace Bravatec.Core.Enums.Sql
{
    /// <summary>
    /// Table an object belongs to; the names are the ones the app matches on.
    /// </summary>
    public enum TableType
    {
        Authorisations = 1,
        AuthorisationGroups,
        Appraisal,
        EventCourseNames,
        Event,
        Fund,
        Generic_Survey,
        Products,
        CustomCourses,
        Resources,
        Resource_Category,
        Sco,
        TrainingRecordDescriptions
    }
}
