/*
 * Sets up the application's first page and its lifecycle handling. A login page whose success
 * pushes the signed-in shell modally is wrapped in a navigation page. On sleep the time is
 * recorded and four saved push-notification settings are cleared. On resume, a long absence
 * rebuilds everything through Launch; otherwise pending push-notification info is handed to the
 * shared data manager. Launch is the single place the main page is built, used both at
 * construction and on a late resume.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Xamarin.Forms;

namespace ralsavel
{
	public class App : Xamarin.Forms.Application
    {
        static ISettingsManager _settingsManager;
        /// <summary>
        /// Resolves the settings manager from the dependency service on the first call and returns
        /// the same cached instance on every later call.
        /// </summary>
        static ISettingsManager GetSettingsManager()
        {
            if (_settingsManager == null)
            {
                _settingsManager = DependencyService.Get<ISettingsManager>();
            }
            return _settingsManager;
        }

        public App(System.Uri url = null)
		{
            Launch();
        }

        protected override void OnStart()
		{
            // Handle when your app starts
        }

        protected override void OnSleep()
		{
            // Handle when your app sleeps
            dt_Sleep = System.DateTime.Now;
            // Each of these four keys is overwritten with an empty string on every sleep, so
            // values saved under them before the app went to the background do not survive it.
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
        }

        /// <summary>
        /// Holds DateTime.MinValue until the first OnSleep, so a resume with no earlier sleep
        /// always exceeds the 55-minute limit and relaunches.
        /// </summary>
        System.DateTime dt_Sleep;

        protected override void OnResume()
		{
            // Handle when your app resumes
            if ((System.DateTime.Now - dt_Sleep).TotalMinutes > 55)
            {
                // Example: resuming 60 minutes after sleeping rebuilds the whole UI from the login
                // page and drops the old navigation, while resuming after 30 minutes falls through
                // to the branch below.
                Launch();
            }
            else if (this.MainPage != null)
            {
                // The signed-in menu container is the main page (NavCtr takes MainPage's place
                // once pushed).
                Bravatec.Xamarin.Forms.Menu.Menu menu = null;
                if (this.MainPage is NavigationPage)
                {
                    Page p = this.MainPage;
                    if (p is NavContainer) { menu = ((NavContainer)p).m_Menu; }
                    else if (p is NavCtr) { menu = ((NavCtr)p).m_Menu; }
                }
                // The menu stays null unless the main page is a NavContainer or NavCtr; the call
                // itself goes through the static data manager, so the menu only decides whether it
                // runs.
                if (menu != null)
                {
                    ((Bravatec.Xamarin.Shell.DataManager)(Bravatec.Xamarin.Forms.Menu.Menu.DataManager)).HandlePushNotificationSuppliedInfo();
                }
            }
        }

        void Launch()
		{
            var options = new Settings();
            var LoginPage = new Login(options);
            // The success handler runs the modal push on the main thread and builds a fresh data
            // manager from the session, option and user values carried by the event.
            LoginPage.LoginSuccessful += (sender, e) => Device.BeginInvokeOnMainThread(async () => await LoginPage.Navigation.PushModalAsync(new NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new Bravatec.Xamarin.Forms.DataAccess()))));
            Page p = LoginPage;
            if (!Login.HasAccountSaved())
			{
                // With no saved account the login page is not shown first: a Landing page wrapping
                // it is used, or, when the options name an initial page type, an instance made
                // through that type's parameterless constructor.
                p = options.InitalPage == null ? new Landing(LoginPage) : (Page)System.Activator.CreateInstance(options.InitalPage);
            }
            MainPage = new NavigationPage(p);
            (MainPage as NavigationPage).BarBackgroundColor = options.NavBarBackground;
            (MainPage as NavigationPage).BarTextColor = options.NavBarText;
        }
	}
}
