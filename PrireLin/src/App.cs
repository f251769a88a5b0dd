/*
 * Starts the app on a login or landing page inside a navigation page, and pushes the session's
 * navigation container modally once login succeeds. Sleeping records the time and blanks four
 * push-notification settings. Resuming more than 55 minutes later rebuilds everything through
 * Launch, while a shorter gap keeps the session and lets the menu's data manager act on push
 * notification data.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace PrireLin
{
	public class App : Application
	{
		private DateTime dt_Sleep;
		private static ISettingsManager _settingsManager;

		private static ISettingsManager GetSettingsManager()
		{
			return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());
		}
			
		public App(Uri url = null)
		{
			Launch();
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
			dt_Sleep = System.DateTime.Now;

			// Each sleep overwrites these four keys with empty strings, so any value read after
			// resuming must have been written after this point.
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
		}

		protected override void OnResume()
		{
			TimeSpan ts = DateTime.Now - dt_Sleep;
			// For example, sleeping at 10:00 and resuming at 10:30 gives 30 minutes and keeps the
			// session, while resuming at 11:00 gives 60 and relaunches.
			if (ts.TotalMinutes > 55)
			{
				Launch();   
			}
			else
			{
				Bravatec.Xamarin.Forms.Menu.Menu menu = null;

				if (this.MainPage != null)
				{
					// After login the menu container is the main page (NavCtr takes MainPage's
					// place once pushed). Any other page has no menu and nothing to handle.
					if (this.MainPage is NavigationPage)
					{
						Page p = this.MainPage;
						if (p is NavContainer)
						{
							menu = ((NavContainer)p).m_Menu;
						}
						else if (p is NavCtr)
						{
							menu = ((Bravatec.Xamarin.Shell.NavCtr)p).m_Menu;
						}
					}
				}


				// Push data is handled only when a menu was found in the main page; otherwise
				// resuming does nothing more.
				if (menu != null)
				{
					((Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager).HandlePushNotificationSuppliedInfo();
				}    

			}
		}

		private void Launch()
		{ 
			var settings = new Settings();


			var login = new Login(settings);
			login.LoginSuccessful += (object sender, LoginSuccessfulEventArgs e) =>
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// The push is marshalled to the UI thread, and the data manager is built from
					// the session values carried in the event arguments.
					login.Navigation.PushModalAsync(new NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new DataAccess())));
				});
			};

			Page landinglogin = login;
			if (!Login.HasAccountSaved())
			{
				// A custom initial page type needs a public parameterless constructor, because
				// Activator.CreateInstance is called with no arguments.
				landinglogin = settings.InitalPage != null ? (Page)Activator.CreateInstance(settings.InitalPage) : new Landing(login);
			}
			// Replacing MainPage drops the previous page stack, which is how a relaunch after a
			// long sleep discards the old session's pages.
			MainPage = new NavigationPage(landinglogin);
			((NavigationPage)MainPage).BarBackgroundColor = settings.NavBarBackground;
			((NavigationPage)MainPage).BarTextColor = settings.NavBarText;
		}
	}

	public class NavContainer : NavigationPage
	{
		internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;

		public NavContainer(Bravatec.Xamarin.Shell.DataManager dataManager)
		{
			var settings = dataManager.Options;
			m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(settings.MenuData, dataManager);
			NavigationPage ctr = new NavigationPage(m_Menu);
			ctr.BarBackgroundColor = settings.NavBarBackground;
			ctr.BarTextColor = settings.NavBarText;
			Application.Current.MainPage = ctr;

			GC.Collect();

			ctr.Pushed += (sender, e) =>
			{
				GC.Collect();
			};

			ctr.Popped += (sender, e) =>
			{
				if (e.Page is VideoPlayer)
				{
					((VideoPlayer)e.Page).Dispose();
				}

				if (e.Page is CourseViewer)
				{
					// Leaving a course viewer refreshes the most recent Courses page on the shown
					// ctr's stack, if there is one.
					var courses = ctr.Navigation.NavigationStack.Where(w => w is Courses).Cast<Courses>().LastOrDefault();
					if (courses != null) { courses.GetValidCombinedProducts(); }
				}

				GC.Collect();
			};
		}
	}
}
