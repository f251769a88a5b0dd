using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Xamarin.Forms;
using DataManager = Bravatec.Xamarin.Shell.DataManager;

namespace MelriVo
{
    /// <summary>
    /// Opens on Landing (or Login when an account is saved) and starts again after more than 55
    /// minutes asleep.
    /// </summary>
    public class App : Application
    {
        DateTime dt_Sleep;

        public App()
        {
            Launch();
        }

        protected override void OnSleep()
        {
            dt_Sleep = DateTime.Now;
            // Push ids stored before the sleep are not acted on after resuming.
            foreach (var key in new[] { "BravatecMobileConsolePushMessageIdToLaunch", "BravatecMobileConsolePushNewsIdToLaunch", "BravatecMobileConsolePushUserUploadIdSubmitted", "BravatecMobileConsolePushUserUploadIdApproved" })
                DependencyService.Get<ISettingsManager>().Save(key, "");
        }

        protected override void OnResume()
        {
            if ((DateTime.Now - dt_Sleep).TotalMinutes > 55)
                Launch();
            // Signed in, the menu container (NavCtr) is the main page.
            else if (MainPage is NavCtr)
                ((DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager).HandlePushNotificationSuppliedInfo();
        }

        void Launch()
        {
            var settings = new Settings();
            var login = new Login(settings, null, null);
            login.LoginSuccessful += (sender, e) => Device.BeginInvokeOnMainThread(() =>
                login.Navigation.PushModalAsync(new NavCtr(new DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new DataAccess()))));

            Page page = Login.HasAccountSaved() ? login
                : settings.InitalPage == null ? new Landing(login) : (Page)Activator.CreateInstance(settings.InitalPage);
            MainPage = new NavigationPage(page) { BarBackgroundColor = settings.NavBarBackground, BarTextColor = settings.NavBarText };

            // On logout the menu runs a registered "launch" action in place of its own sign-out.
            settings.MenuData.Actions ??= new Dictionary<string, Action>();
            settings.MenuData.Actions.TryAdd("launch", Launch);
        }
    }
}
