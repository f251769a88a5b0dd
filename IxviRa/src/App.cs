/*
 * Starts the app at a login flow and keeps the session across backgrounding. Launch builds the
 * login or first-run page as a fresh navigation root and, once login succeeds, pushes the
 * signed-in shell modally. OnSleep records the time and blanks the stored push-notification ids.
 * OnResume then either rebuilds everything through Launch after a long absence or asks the shell's
 * data manager to act on push information. Launch is also stored in the menu's action table so the
 * menu can start the app again.
 */
using System;
using Xamarin.Forms;

namespace IxviRa
{
    public class App : Application
    {
        public App()
        {
            Launch();
        }

        /// <summary>
        /// Defaults to DateTime's minimum value, so a resume with no earlier sleep measures a span
        /// of many years and triggers a relaunch.
        /// </summary>
        DateTime dt_Sleep = new DateTime();

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Each push id is overwritten with an empty string, so ids stored before this sleep
            // are not kept for the next resume.
            dt_Sleep = DateTime.Now;
            //Clear push notification values as we don't want them to keep popping up?
            DependencyService
                .Get<Bravatec.Xamarin.Forms.ISettingsManager>()
                .Save("BravatecMobileConsolePushMessageIdToLaunch", "");

            DependencyService
                .Get<Bravatec.Xamarin.Forms.ISettingsManager>()
                .Save("BravatecMobileConsolePushNewsIdToLaunch", "");

            DependencyService
                .Get<Bravatec.Xamarin.Forms.ISettingsManager>()
                .Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");

            DependencyService
                .Get<Bravatec.Xamarin.Forms.ISettingsManager>()
                .Save("BravatecMobileConsolePushUserUploadIdApproved", "");
        }

        protected override void OnResume()
        {
            // Example: sleeping at 10:00 and resuming at 10:56 gives 56 minutes, over the limit,
            // so the login flow is rebuilt; resuming at exactly 10:55 is not over 55 and keeps the
            // session.
            TimeSpan ts_SinceSlept = DateTime.Now - dt_Sleep;

            //55mins without activity = timeout
            if (ts_SinceSlept.TotalMinutes > 55)
            {
                Launch();
            }
            else
            {
                // Signed in, the menu container is the main page (NavCtr takes MainPage's place
                // once pushed); any other page skips push handling.
                if (MainPage != null)
                {
                    var page = MainPage;

                    // The menu comes from whichever container type is the main page; for any other
                    // type it stays null and no push information is handled.
                    Bravatec.Xamarin.Forms.Menu.Menu menu = null;
                    if (page is NavContainer)
                        menu = (page as NavContainer).m_Menu;
                    else if (page is Bravatec.Xamarin.Shell.NavCtr)
                        menu = (page as Bravatec.Xamarin.Shell.NavCtr).m_Menu;

                    if (menu != null)
                        (Bravatec.Xamarin.Forms.Menu.Menu.DataManager as Bravatec.Xamarin.Shell.DataManager)
                            .HandlePushNotificationSuppliedInfo();
                }
            }
        }

        void Launch()
        {

            var settings = new Settings();

            var login = new Bravatec.Xamarin.Shell.Login(settings, null, null);

            login.LoginSuccessful += (object sender, Bravatec.Xamarin.Shell.LoginSuccessfulEventArgs e) =>
            {
                // BeginInvokeOnMainThread queues the modal push onto the UI thread; the new
                // DataManager carries the session id, options, user info and a new data access
                // object into the shell.
                Device.BeginInvokeOnMainThread(() => login.Navigation.PushModalAsync(new Bravatec.Xamarin.Shell.NavCtr(new Bravatec.Xamarin.Shell.DataManager(
                        e.SessionId,
                        e.options,
                        e.MultiUserInfo,
                        e.SingleUserInfo,
                        e.User_Id,
                        new Bravatec.Xamarin.Forms.DataAccess()
                    ))));
            };

            Page page = login;
            // With no saved account, the first page is the configured InitalPage type, built by
            // its parameterless constructor through Activator, or a Landing page wrapping the
            // login when none is set; otherwise the login page itself is shown.
            if (!Bravatec.Xamarin.Shell.Login.HasAccountSaved())
                page = settings.InitalPage == null ?
                    new Bravatec.Xamarin.Shell.Landing(login) : (Page)Activator.CreateInstance(settings.InitalPage);

            // Replacing MainPage drops any earlier navigation stack, which is how a timed-out
            // resume starts over.
            MainPage = new NavigationPage(page);
            (MainPage as NavigationPage).BarBackgroundColor = settings.NavBarBackground;
            (MainPage as NavigationPage).BarTextColor = settings.NavBarText;

            //we need to create our launch method to launch the exe again after logout
            if (settings.MenuData.Actions == null)
                settings.MenuData.Actions = new System.Collections.Generic.Dictionary<string, Action>();

            //is is possible that this dictionary already contains a launch action, if we have refreshed
            if (settings.MenuData.Actions.ContainsKey("launch") == false)
                settings.MenuData.Actions.Add("launch", new Action(this.Launch));

        }
    }
}
