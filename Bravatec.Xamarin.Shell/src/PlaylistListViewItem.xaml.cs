/*
 * Wraps a media playlist with the display values (icon URL, colours, text size and font) that a
 * playlist list row can bind to; TitleText mirrors Title.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class PlaylistListViewItem: Bravatec.Core.Models.Api.Media.Playlist
    {
        public string IconUrl { get; set; }
        public string TitleText
        {
            get
            {
                return Title;
            }
        }
        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }
        public Color TextColour { get; set; }
        public double TextSize { get; set; }
        public string TextFont { get; set; }
    }
}
