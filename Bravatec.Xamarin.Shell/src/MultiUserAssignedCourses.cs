using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The courses assigned to a multi user (/v1/courses/MultiUserAssignedCourses), with the trending ones and the unlocking groups.
    /// </summary>
    public class MultiUserAssignedCourses
    {
        public List<ValidProduct> l_Products { get; set; } = new List<ValidProduct>();
        public List<MIRIVOTrendingCourses> l_TrendingCourses { get; set; } = new List<MIRIVOTrendingCourses>();
        public List<Generic_Configuration> l_UnlockingGroups { get; set; } = new List<Generic_Configuration>();
    }
}
