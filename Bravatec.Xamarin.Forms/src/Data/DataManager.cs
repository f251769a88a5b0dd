using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// The signed-in session: who is signed in (a multi-site user or a single user), the session
    /// id the legacy calls carry, the brand's options and the API client.
    /// </summary>
    public class DataManager
    {
        /// <summary>Activity codes recorded by RecordActivity (37: search text changed).</summary>
        public enum Activity
        {
            EventSearchedOn = 37
        }

        protected Options _options;

        public string SessionId { get; set; }
        public MultiUserExtended MultiUser { get; set; }
        public Single SingleUser { get; set; }
        public long? User_Id { get; set; }
        public DataAccess DataAccess { get; set; }

        /// <summary>The installed app's version.</summary>
        public string AppVersion => DependencyService.Get<Classes.Interfaces.IDeviceInfo>()?.GetCurrentVersion();

        public Options Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public DataManager(string sessionId, Options options, MultiUserExtended multiUser, Single singleUser, long? User_Id, DataAccess dataAccess = null)
        {
            SessionId = sessionId;
            _options = options;
            MultiUser = multiUser;
            SingleUser = singleUser;
            this.User_Id = User_Id;
            DataAccess = dataAccess ?? new DataAccess();
        }

        /// <summary>
        /// Records what the user did (an activity code and a description) against the session, in
        /// the background; a failure to record is not reported.
        /// </summary>
        public void RecordActivity(int activityId, string detail)
        {
            DataAccess.CallProcedure(SessionId, "RecordActivity", new List<Param>
            {
                new Param("MultiUserId", MultiUser?.MultiUserId),
                new Param("ActivityId", activityId),
                new Param("Detail", detail)
            }, null);
        }

        /// <summary>
        /// Tells the user that a call failed; without a title the call name follows a generic
        /// message.
        /// </summary>
        public void APIFaultMessage(string call, string title = null)
        {
            Device.BeginInvokeOnMainThread(() => Application.Current?.MainPage?.DisplayAlert(title ?? "Oops...", title != null ? call : $"Something went wrong... {call}", "OK"));
        }

        /// <summary>Tells the user that their data could not be loaded.</summary>
        public void GenericFaultHandling(Exception ex)
        {
            Device.BeginInvokeOnMainThread(() => Application.Current?.MainPage?.DisplayAlert("Oops...",
                ex.Message == "Session has expired." ? "Oops, it appears your session expired." : "We had an error whilst getting your data, please go back and try again!", "Close"));
        }
    }
}
