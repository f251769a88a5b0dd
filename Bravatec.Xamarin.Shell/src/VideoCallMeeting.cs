using System;
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    // This is the VideoCallMeeting Modal
    public class VideoCallMeeting
    {
        /// <summary>
        /// Nothing here keeps Start_Date at or before End_Date.
        /// </summary>
        public DateTime Start_Date
        {
            get; set;
        }

        /// <summary>
        /// End date time of the meeting
        /// </summary>

        public DateTime End_Date
        {
            get; set;
        }

        /// <summary>
        /// Nullable, so a meeting may carry no id.
        /// </summary>
        public int? Id
        {
            get; set;
        }

        public string Title
        {
            get; set;
        }

        /// <summary>
        /// Not initialised here, so it is null until a caller assigns a list.
        /// </summary>
        public List<int> l_Attendees
        {
            get; set;
        }
    }
}
