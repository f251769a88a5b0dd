using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A document listed with the colours of its row.
    /// </summary>
    public class ListViewItemDocument : Documents
    {
        public Color TextColour { get; set; }
        public Color BackgroundColour { get; set; }
    }
}
