using Xamarin.Forms;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A user listed for picking, with the colours of its row.
    /// </summary>
    public class ListViewUser : MultiUserSummary
    {
        public Color BackgroundColour { get; set; }
        public Color SubjectTextColour { get; set; }
        public Color TextColour { get; set; }
    }
}
