/*
 * Starts the app at a login flow, rebuilds that flow after a long sleep, and clears stored
 * push-notification keys when suspending. Launch builds a fresh Settings and a Login page whose
 * success event pushes a NavCtr carrying a new DataManager, then picks the first page and wraps it
 * in a branded NavigationPage. OnSleep records the time and blanks four saved keys. OnResume
 * either relaunches or asks the menu's data manager to act on supplied push information.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell;

namespace Lanrivik
{
	public class App : Application
	{
		/// <summary>
		/// Set only in OnSleep; until then it holds DateTime.MinValue, so a resume with no prior
		/// sleep computes a huge gap and relaunches.
		/// </summary>
		DateTime dt_Sleep;

		public App()
		{
			// The root page of your application
			Launch();
		}

		protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{
			dt_Sleep = DateTime.Now;
			// Blanking these keys on each sleep means identifiers stored before suspension are not
			// acted on after resume unless saved again.
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
		}

		protected override void OnResume()
		{
			TimeSpan tsMinutesBetweenSleep = DateTime.Now - dt_Sleep;

			// Example: sleep at 10:00 and resume at 10:56 gives 56 minutes, above 55, so the whole
			// login flow is rebuilt; at exactly 55 minutes the current pages are kept.
			if (tsMinutesBetweenSleep.TotalMinutes > 55)
			{
				Launch();
			}
			else
			{
				// Push data is only handled when a menu container is the main page (NavCtr takes
				// MainPage's place once pushed).
				Bravatec.Xamarin.Forms.Menu.Menu foundMenu = null;

				if (MainPage != null)
				{
					Page mainPage = MainPage;

					if (mainPage is NavContainer)
						foundMenu = ((NavContainer)mainPage).m_Menu;
					else if (mainPage is NavCtr)
						foundMenu = ((NavCtr)mainPage).m_Menu;
				}

				// The found menu instance is only a presence check; the work goes through the
				// static Menu.DataManager, and the cast throws if that holds another type.
				if (foundMenu != null)
				{

					((Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager).HandlePushNotificationSuppliedInfo();
				}

			}

		}

        void Launch()
        {
            Settings settings = new Settings();

            Login loginPage = new Login(settings, null, null);
            loginPage.LoginSuccessful += (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Navigation is marshalled to the main thread; the new DataManager takes the
                    // session and user details carried by the event args.
                    loginPage.Navigation.PushModalAsync(new NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, settings, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new Bravatec.Xamarin.Forms.DataAccess())));
                });
            };

            Page startupPage = loginPage;
            if (!Login.HasAccountSaved())
            {
                // With no saved account, a configured InitalPage type is created through its
                // parameterless constructor; otherwise a Landing page wrapping loginPage is shown.
                startupPage = settings.InitalPage != null ? (Page)Activator.CreateInstance(settings.InitalPage) : new Landing(loginPage);
            }

            // Application Set Up
            MainPage = new NavigationPage(startupPage);
            ((NavigationPage)MainPage).BarBackgroundColor = settings.NavBarBackground;
            ((NavigationPage)MainPage).BarTextColor = settings.NavBarText;

            if (settings.MenuData.Actions == null)
                settings.MenuData.Actions = new System.Collections.Generic.Dictionary<string, Action>();
            // Checking first keeps Dictionary.Add from throwing when this Actions dictionary
            // already has a launch entry; the stored action lets the menu restart everything by
            // calling Launch again.
            if (settings.MenuData.Actions.ContainsKey("launch"))
                return;
            settings.MenuData.Actions.Add("launch", () => Launch());
        }
	}
}
