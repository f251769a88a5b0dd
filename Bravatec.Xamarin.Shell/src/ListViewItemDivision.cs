/*
 * Wraps an inherited division record with the title, description, colour and font properties a
 * list row binds to. The title comes from the inherited Description.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewItemDivision : Bravatec.Core.Models.Onboarding.ThirdParty.Division
    {
        public string TitleText
        {
            get { return (Description); }
        }

        public FormattedString TitleTextFormatted
        {
            get { return ((FormattedString)Description); }
        }

        /// <summary>
        /// Always empty, so division rows show no second line.
        /// </summary>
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
