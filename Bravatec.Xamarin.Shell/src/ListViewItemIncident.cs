/*
 * Adds display text, colours and a fixed zero Spacing to an incident record, so one list row can
 * show one incident.
 */
using Xamarin.Forms;

using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class ListViewItemIncident : Incidents
    {
        public string TitleText { get; set; }
        public string IncidentDateText { get; set; }
        public string ReportedText { get; set; }
        public Color TextColour { get; set; }
        public Color BackgroundColour { get; set; }
        public GridLength Spacing { get { return new GridLength(0); } }
        public Color DividerColour { get; set; }
    }
}
