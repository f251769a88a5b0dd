/*
 * Runs the application lifecycle. Launch builds a new Settings and login page, or a landing or
 * configured first page when no account is saved, and makes a NavigationPage around it the main
 * page. A successful login pushes the signed-in shell modally, with a data manager built from the
 * event's session data. Sleep records the time and clears saved push ids. Resume relaunches after
 * more than 55 minutes and otherwise forwards pending push info. NavContainer installs the menu as
 * the main page and forces garbage collection as pages come and go.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System.Linq;
using Bravatec.Xamarin.Shell.Menu;
using Menu = Bravatec.Xamarin.Forms.Menu.Menu;


namespace welmenix
{
	public class App : Application
	{
		
		DateTime dt_Sleep;

		private static ISettingsManager _settingsManager;
		private static ISettingsManager GetSettingsManager()
		{
			return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());
		}

		/// <summary>
		/// Launch runs here, so MainPage is already set when construction finishes.
		/// </summary>
		public App (Uri url = null)
		{
			Launch ();
		}

		protected override void OnStart ()
		{
		}

		protected override void OnSleep ()
		{
			dt_Sleep = DateTime.Now;

			/* CLEARING OUT ADDITIONAL NOTIFICATION IDS */
			/* Clear popup notification upon going to sleep */
			DependencyService.Get<ISettingsManager> ().Save ("BravatecMobileConsolePushMessageIdToLaunch", "");
			DependencyService.Get<ISettingsManager> ().Save ("BravatecMobileConsolePushNewsIdToLaunch", "");
			DependencyService.Get<ISettingsManager> ().Save ("BravatecMobileConsolePushUserUploadIdSubmitted", "");
			DependencyService.Get<ISettingsManager> ().Save ("BravatecMobileConsolePushUserUploadIdApproved", "");
		}

		protected override void OnResume ()
		{
			var difference = DateTime.Now - dt_Sleep;

			// The test is strictly greater: a gap of exactly 55 minutes resumes in place, while 56
			// minutes rebuilds everything through Launch and discards the signed-in pages. Before
			// any sleep dt_Sleep is DateTime.MinValue, which also exceeds the limit.
			if (difference.TotalMinutes > 55)
			{
				Launch ();
			} else {
				// Only when the signed-in shell pushed on sign-in (NavCtr) has taken MainPage's place
				// are pending push ids handed on. Otherwise nothing happens on resume.
				if (this.MainPage != null) {

					Xamarin.Forms.Page p = this.MainPage;

					Menu menu = null;

					// Both container types expose m_Menu. menu only gates the call, which goes
					// through the static Menu.DataManager.
					if (p is NavContainer) {
						menu = (p as NavContainer).m_Menu;
					} else {
						if (p is Bravatec.Xamarin.Shell.NavCtr) {
							menu = (p as Bravatec.Xamarin.Shell.NavCtr).m_Menu;
						}
					}

					if (menu != null) {
						(Menu.DataManager as Bravatec.Xamarin.Shell.DataManager).HandlePushNotificationSuppliedInfo ();	
					}
				}
			}
		}

		private void Launch(){

			Settings options = new Settings();

			Login loginPage;

			loginPage = new Login (options, null, null);



			loginPage.LoginSuccessful += (object sender, LoginSuccessfulEventArgs e) => 
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
					{
						// Pushed modally from the login page on the UI thread, so the login page
						// stays beneath the signed-in shell.
						loginPage.Navigation.PushModalAsync(new NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, e.options, e.MultiUserInfo,e.SingleUserInfo, e.User_Id, new Bravatec.Xamarin.Forms.DataAccess())));
						return;
					}
		        );
			};

			Xamarin.Forms.Page page = loginPage;
			if (!Login.HasAccountSaved ()) {
				// When InitalPage is set, it must be a Page type with a public parameterless
				// constructor, because Activator.CreateInstance builds it. Otherwise Landing is
				// given the login page.
				page = options.InitalPage != null ? (Xamarin.Forms.Page)Activator.CreateInstance (options.InitalPage) : new Landing (loginPage);
			}

			MainPage = new NavigationPage (page);

			((NavigationPage)MainPage).BarBackgroundColor = options.NavBarBackground;
			((NavigationPage)MainPage).BarTextColor = options.NavBarText;
		}

	}

    public class NavContainer : NavigationPage
    {
        internal Menu m_Menu;

		public NavContainer(Bravatec.Xamarin.Shell.DataManager dataManager): base()
        {
            Bravatec.Xamarin.Shell.Options options = dataManager.Options;
			m_Menu = new Menu(options.MenuData, dataManager);
            NavigationPage p = new NavigationPage(m_Menu);
            p.BarBackgroundColor = options.NavBarBackground;
            p.BarTextColor = options.NavBarText;
            // The app's MainPage becomes this new NavigationPage around the menu, not the
            // NavContainer instance itself.
            Xamarin.Forms.Application.Current.MainPage = p;

            GC.Collect();

			p.Pushed += (object sender, NavigationEventArgs e) =>
			{
                GC.Collect();
            };

            p.Popped += (object sender, NavigationEventArgs e) =>
            {
                // Video player pages are disposed as soon as they are popped.
                if(e.Page is Bravatec.Xamarin.Shell.VideoPlayer)
                {
                    (e.Page as Bravatec.Xamarin.Shell.VideoPlayer).Dispose();
                }

                if (e.Page is Bravatec.Xamarin.Shell.CourseViewer)
                {
                    // NavigationStack runs from root to top, so LastOrDefault picks the Courses
                    // page nearest the top; with none present, nothing is refreshed.
                    Bravatec.Xamarin.Shell.Courses courses = p.Navigation.NavigationStack.Where(w => w is Bravatec.Xamarin.Shell.Courses).Cast<Bravatec.Xamarin.Shell.Courses>().LastOrDefault();
                    if (courses != null)
                    {
                        courses.GetValidCombinedProducts();
                    }
                }

                GC.Collect();
            };
        }
    }
}
