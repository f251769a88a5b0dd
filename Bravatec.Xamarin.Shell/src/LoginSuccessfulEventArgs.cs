/*
 * EventArgs subclass holding settable login results: a session id, multi-user or single-user
 * details, options and an optional user id.
 */
using System;
using Bravatec.Xamarin.Forms;


namespace Bravatec.Xamarin.Shell
{
    public class LoginSuccessfulEventArgs : EventArgs
    {
        public string SessionId { get; set; }
        public MultiUserExtended MultiUserInfo { get; set; }
        public Bravatec.Xamarin.Forms.Single SingleUserInfo { get; set; }

        public Options options { get; set; }
        public long? User_Id { get;  set; }
    }
}
