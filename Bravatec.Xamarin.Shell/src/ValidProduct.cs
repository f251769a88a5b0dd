using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A course (ProductId) or custom course (CustomCourseId) the user may take, with its status, unlocking group and dependencies.
    /// </summary>
    public class ValidProduct
    {
        public string CurrentStatus { get; set; }
        public int CustomCourseId { get; set; }
        public List<int> DependencyCourseIds { get; set; }
        public List<int> DependencyCustomCourseIds { get; set; }
        public string GroupUnlockingName { get; set; }
        public int? GroupUnlockingOrder { get; set; }
        public int Order { get; set; }
        public bool ParentCourse { get; set; }
        public int ParentCourseId { get; set; }
        public int PercentageComplete { get; set; }
        public int ProductId { get; set; }
    }
}
