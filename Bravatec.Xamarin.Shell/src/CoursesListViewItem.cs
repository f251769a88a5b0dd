/*
 * Plain settable properties describing how one course row is drawn: title styling, icon,
 * background and divider colours, plus an Id; the constructor assigns nothing.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class CoursesListViewItem
    {

        public string TitleText { get; set; }
        public Color TextColor { get; set; }
        public double TextSize { get; set; }
        public string TextFont { get; set; }
        public ImageSource IconUrl { get; set; }
        public Color BackgroundColour { get; set; }
        public Color DividerColour { get; set; }
        public int Id { get; set; }

        public CoursesListViewItem()
        {

        }
    }
}
