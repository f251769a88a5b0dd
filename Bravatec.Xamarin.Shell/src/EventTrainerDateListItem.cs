using Bravatec.Xamarin.Forms;
using System;
using Xamarin.Forms;
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// This class is a data item class specifically made for the event trainer dates ListView. It contains all data of the event
    /// and adds getters for the location, day and start time as well as the background, text and divider colours and fonts
    /// of the ListItem.
    /// </summary>
    public class EventTrainerDateListItem : Events_View
    {
        public string Location => EventLocation.ToString();

        /// <summary>
        /// Builds text such as "&lt;day&gt; 5 &lt;month&gt; 2024", with the day and month names
        /// passed through ShortenDayMonthText. Reading it throws when EventDate is null, but
        /// DrawDates only adds dated events.
        /// </summary>
        public string Day => HelperMethods.ShortenDayMonthText(EventDate.Value.DayOfWeek.ToString()) + " " + EventDate.Value.Day + " " + HelperMethods.ShortenDayMonthText(EventDate.Value.ToString("MMMM")) + " " + EventDate.Value.Year.ToString();
   
        /// <summary>
        /// Uses a 12-hour clock, so 14:30 in Leeds shows as "Leeds - 02:30 PM", with the AM/PM
        /// marker depending on the current culture.
        /// </summary>
        public string StartDate => Town + " - " + EventDate.Value.ToString("hh:mm tt");

        public DateTime? Date => EventDate;

        public ImageSource CurrentEventStatus { get; set; }

        public Color TextColour { get; set; }

        public Color BackgroundColour { get; set; }

        public string TextFontFamily { get; set; }

        public string TextFontFamilyBold { get; set; }

        public Color DividerColour { get; set; }

        /// <summary>
        /// Always a zero absolute length.
        /// </summary>
        public GridLength Spacing
        {
            get
            {
                return new GridLength(0, GridUnitType.Absolute);
            }
        }
    }
}
