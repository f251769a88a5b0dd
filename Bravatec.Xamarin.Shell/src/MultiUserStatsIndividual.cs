using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    internal class Status
    {
        public string Title { get; set; }
        public float Value { get; set; }
        /// <summary>
        /// The colour the status is drawn in; global:: is needed because Xamarin would otherwise
        /// resolve to Bravatec.Xamarin here.
        /// </summary>
        public global::Xamarin.Forms.Color Colour { get; set; }
        public float Total { get; set; }
    }

    /// <summary>
    /// The lists have no initializers, so each stays null until assigned.
    /// </summary>
    internal class MultiUserStatsIndividual
    {
        public List<GenericLink> l_GroupedCourses { get; set; }
        public List<MIRIVOMultiUserStatsResult> l_QueryResult { get; set; }
        public List<MultiUserProds> l_UserValidProducts { get; set; }
    }

    public class MultiUserProds
    {
        public int ProductId { get; set; }
        public int CustomCourseId { get; set; }
        public string CurrentStatus { get; set; }
        public int PercentageComplete { get; set; }
    }
}
