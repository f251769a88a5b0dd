/*
 * Wraps an inherited user summary as a list row: the title joins first name and surname, and the
 * description combines position and site.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewItemUser : Bravatec.Xamarin.Forms.MultiUserSummary
    {
        /// <summary>
        /// Must be assigned before TitleTextFormatted is read, because that getter dereferences it
        /// for font settings.
        /// </summary>
        public DataManager dm { get; set; }

        public string TitleText
        {
            get { return (Firstname + " " + Surname); }
        }

        public FormattedString TitleTextFormatted
        {
            get 
            {
                FormattedString x = new FormattedString();
                // Both spans take their font family and size from dm.Options, not from
                // TitleTextFontFamily or TitleTextFontSize.
                x.Spans.Add(new Span { Text = Firstname + " ", FontFamily = dm.Options.TextFamily, FontSize = dm.Options.PrimaryTextSize });
                x.Spans.Add(new Span { Text = Surname, FontFamily = dm.Options.TextFamily, FontSize = dm.Options.PrimaryTextSize });
                return x;
            }
        }

        public string TitleTextFontFamily { get; set; }

        public double TitleTextFontSize { get; set; }

        public string DescriptionText
        {
            get 
            {
                string x = "";
                if (string.IsNullOrWhiteSpace(this.Position) == false) { x += this.Position; }
                if (string.IsNullOrWhiteSpace(this.SiteName) == false) 
                {
                    // " at " is added only after a position: "Manager" and "Depot" give "Manager
                    // at Depot", a site alone gives "Depot", and neither gives an empty string.
                    if (string.IsNullOrWhiteSpace(x) == false) { x += " at "; }
                    x += this.SiteName;
                }
                return x; 
            }
        }

        public Color TextColour { get; set; }

        public Color BackgroundColour { get; set; }
    }
}
