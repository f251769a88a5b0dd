namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Course completion figures of one site, as the site stats page lists them.
    /// </summary>
    public class MIRIVOMobileSiteHierarchyStatsQueryResult
    {
        public double CompletePercentage { get; set; }
        public double FailPercentage { get; set; }
        public double NotStartedPercentage { get; set; }
        public double PartCompletePercentage { get; set; }
        public string Sitename { get; set; }
        public int TotalCourses { get; set; }
    }
}
