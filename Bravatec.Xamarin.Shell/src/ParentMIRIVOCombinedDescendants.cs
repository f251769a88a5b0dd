using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One member of the user's team with the status of each of their courses.
    /// </summary>
    public class ParentMIRIVOCombinedDescendants
    {
        public string Division { get; set; }
        public List<ProductsUsed> l_MultiProducts { get; set; }
        public List<MIRIVOCombinedDescendantsQuery> l_ProductStatuses { get; set; } = new List<MIRIVOCombinedDescendantsQuery>();
        public int MultiUserId { get; set; }
        public string NameText { get; set; }
        public int NoOfFailedCourses { get; set; }
        public string Position { get; set; }
        public string Site { get; set; }
        public string Surname { get; set; }
    }
}
