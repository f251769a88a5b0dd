using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.ModelView
{
    /// <summary>
    /// An appraisal's introduction note and the links to its sign-off process
    /// (/v1/appraisals/IntroductionAndSignOffProcess).
    /// </summary>
    public class IntroSignOffProcess
    {
        public GenericNotes gn_Note { get; set; }
        public List<GenericLink> l_Links { get; set; } = new List<GenericLink>();
    }
}
