namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A trending course or custom course ("Course" or other CourseType).
    /// </summary>
    public class MIRIVOTrendingCourses
    {
        public string CourseType { get; set; }
        public int? ProductId { get; set; }
    }
}
