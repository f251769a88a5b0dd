/*
 * Footer entry: a term plus selected and unselected icons, held as local SVG sources and as
 * branding strings that default to empty.
 */
using FFImageLoading.Svg.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class FooterIcons
	{
        public string FooterTerm { get; set; }
        public SvgImageSource LocalSource { get; set; }
        public SvgImageSource UnselectedLocalSource { get; set; }
        public string BrandingSource { get; set; } = "";
        public string UnselectedBrandingSource { get; set; } = "";
    }
}
