/*
 * Holds display settings for one list entry (text, font, size, colours, icon and an integer id) as
 * plain settable properties without logic.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class courseslistview 
	{
		public string TitleText { get; set; }
		public Color TextColor { get; set; }
		public double TextSize { get; set; }
		public string TextFont { get; set; }
		public ImageSource IconUrl { get; set; }
		public Color BackgroundColour { get; set; }
		public Color DividerColour { get; set; }
		public int Id { get; set; }
	}
}
