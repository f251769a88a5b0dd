/*
 * Turns an inherited site view into a list row whose title is SiteName. The description is always
 * empty, and colours and fonts are settable.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewItemSite : Bravatec.Xamarin.Forms.Site_View
    {
        public string TitleText
        {
            // Reads SiteName on every access, so a changed value shows on the next read.
            get { return (SiteName); }
        }

        public FormattedString TitleTextFormatted
        {
            get { return ((FormattedString)SiteName); }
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
