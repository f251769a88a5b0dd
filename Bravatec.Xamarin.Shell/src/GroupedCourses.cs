using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Courses grouped under a parent course (/v1/courses/GroupedCourses): the links between them and the grouped products.
    /// </summary>
    public class GroupedCourses
    {
        public List<GenericLink> l_Links { get; set; } = new List<GenericLink>();
        public List<ValidProduct> l_Products { get; set; } = new List<ValidProduct>();
    }
}
