/*
 * Reacts to connectivity status strings by showing one of two alerts after a half-second delay,
 * reading its settings from the options of the most recent menu. HandleNetworkChange ignores a
 * repeat of the last status and returns early when there are no options, no main page or
 * navigation stack, or the pop-up is turned off. A 'no connection' status leads to an offline
 * warning and any other status to a re-login prompt, but neither appears while the top page is
 * Login or Landing. Two flags keep the alerts apart: while one is flagged as showing, the other is
 * not raised.
 */
using Bravatec.Xamarin.Shell.Menu;
using System;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class NetworkManager
    {
        /// <summary>
        /// Starts as 'wifi', so a first report of 'wifi' counts as a repeat and is ignored.
        /// </summary>
        string currentConnection = "wifi";
        bool _connetionChangedShowing = false;
        bool _attemptingLoginShowing = false;

        /// <summary>
        /// Evaluated on every access; it is null when there is no recent menu, and
        /// HandleNetworkChange then returns early.
        /// </summary>
        public Options _options => (Options)Forms.Menu.Menu.MostRecentMenu?.Options;

        public EventHandler<NetworkStatusChangeEventArgs> NetworkStatusChange;
        public void OnNetworkStatusChange(object sender, NetworkStatusChangeEventArgs args)
        {
            NetworkStatusChange?.Invoke(sender, args);
        }

       public void HandleNetworkChange(string status)
        {
            if(currentConnection == status || _options == null || Application.Current.MainPage == null || Application.Current.MainPage.Navigation == null || Application.Current.MainPage.Navigation.NavigationStack == null || !_options.ShowConnectionPopUp)
            {
                return;
            }
            // The status is stored before the delayed check, so the same status arriving during
            // the half-second wait is already treated as a repeat.
            currentConnection = status;
            // Every path returns false, so the timer fires once, and the top page is read when it
            // fires rather than when the status arrived.
            Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
            {
                Type CurrentPage = Application.Current.MainPage.Navigation.NavigationStack.Last().GetType();

                if (status == "no connection" && CurrentPage != typeof(Login) && CurrentPage != typeof(Landing) && !_attemptingLoginShowing)
                {
                    WarnUserOffline();
                    _connetionChangedShowing = true;
                    return false;
                }

                if (status != "no connection" && CurrentPage != typeof(Login) && CurrentPage != typeof(Landing) && !_connetionChangedShowing)
                {
                    _attemptingLoginShowing = true;
                    AttemptRelogin();
                    return false;
                }

                return false;
            });
        }

        void WarnUserOffline()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Application.Current.MainPage == null || Forms.Menu.Menu.DataManager == null)
                {
                    return;
                }

                // DisplayAlert returns true for the accept button, which is 'Cancel' here; either
                // answer clears the flag so a later re-login prompt can appear.
                var answer = await Application.Current.MainPage.DisplayAlert("Connection changed", "Note: The app will not function correctly with limited or no internet. Please check your connection.", "Cancel", "OK");
                if (answer)
                {
                    _connetionChangedShowing = false;
                }
                
                if (!answer)
                {
                    _connetionChangedShowing = false;
                }
            });
        }

        void AttemptRelogin()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Forms.Menu.Menu.DataManager == null)
                {
                    return;
                }

                // Only 'Attempt Re-Login' clears the flag and logs out; after 'Ignore' the flag
                // stays set, and offline warnings are not shown while it is set.
                var answer = await Application.Current.MainPage.DisplayAlert("Connection found", "An Internet connection has been found. Please attempt to re-login.", "Attempt Re-Login", "Ignore");
                if (answer)
                {
                    _attemptingLoginShowing = false;
                    // When the menu data is a BaseMenuData its own Logout is called; otherwise the
                    // static overload is given the options instead.
                    if (_options.MenuData is BaseMenuData)
                    {
                        ((BaseMenuData)_options.MenuData).Logout();
                        return;
                    }
                    BaseMenuData.Logout(_options, answer);
                }
            });
        }
    }
}
