/*
 * Supplies a list row offering to send to every member of a named staff group, building its title
 * from TitleMyStaff. Colours and fonts are plain settable values.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewItemMyStaff
    {
        public string TitleMyStaff { get; set; }

        public string TitleText
        {
            // A null TitleMyStaff concatenates as empty, leaving only the fixed prefix.
            get { return ("Send to all of " + this.TitleMyStaff); }
        }

        public FormattedString TitleTextFormatted
        {
            get { return ((FormattedString)("Send to all of " + this.TitleMyStaff)); }
        }

        public string DescriptionText
        {
            get { return (""); }
        }

        public Color TextColour { get; set; }

        public Color BackgroundColour { get; set; }

        public string TitleTextFontFamily { get; set; }

        public double TitleTextFontSize { get; set; }
    }
}
