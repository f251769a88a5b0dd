using System.Collections.Generic;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A pathway step that opens an event's details in place of the Events page; EventDetails reads
    /// the user's bookings from it. No page of this version opens one.
    /// </summary>
    public class PathwayAction : MenuContainerPage
    {
        internal List<EventBooking> l_CurrentEventBooking = new List<EventBooking>();

        public PathwayAction() : base(false)
        {
        }
    }
}
