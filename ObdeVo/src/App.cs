/*
 * Starts the app on a login or landing screen and, after a successful login, opens the signed-in
 * NavCtr modally. Launch builds a fresh Settings, picks the first page, styles the NavigationPage
 * with the bar colours from the settings, and registers itself as the menu's "launch" action so
 * the menu can restart the flow. OnSleep records when the app went to the background. OnResume
 * rebuilds everything after more than 55 minutes away; otherwise it hands pending push information
 * to the menu's DataManager.
 */
using System;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Xamarin.Forms;
using DataManager = Bravatec.Xamarin.Shell.DataManager;

namespace ObdeVo
{
	public class App : Application
	{
		/// <summary>
		/// Holds the time of the last OnSleep. Before any sleep it is DateTime.MinValue, so the
		/// elapsed time checked in OnResume is far above 55 minutes.
		/// </summary>
		private DateTime dt_Sleep;

		public App()
		{
			Launch();
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
			dt_Sleep=DateTime.Now;
			// Resets the four push-related settings each time the app goes to the background.
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch","");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch","");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted","");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved","");
		}

		protected override void OnResume()
		{
			// For example, asleep at 10:00 and resumed at 10:56 gives 56 minutes, so the login
			// flow is rebuilt and push handling is skipped.
			if((DateTime.Now-dt_Sleep).TotalMinutes>55.0)
			{
				Launch();
				return;
			}
			Bravatec.Xamarin.Forms.Menu.Menu m_Menu=null;
			// Only when the signed-in container is the main page (NavCtr takes MainPage's place
			// once pushed) is there a menu whose DataManager can handle push information.
			if(base.MainPage!=null)
			{
				Page page=base.MainPage;
				if(page is NavContainer)
				{
					m_Menu=((NavContainer)page).m_Menu;
				}
				else if(page is NavCtr)
				{
					m_Menu=((NavCtr)page).m_Menu;
				}
			}
			if(m_Menu!=null)
			{
				((DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager).HandlePushNotificationSuppliedInfo();
			}
		}

		private void Launch()
		{
			Settings options=new Settings();
			Login smartLogin=new Login(options);
			smartLogin.LoginSuccessful+=delegate(object sender,LoginSuccessfulEventArgs e)
			{
				Device.BeginInvokeOnMainThread(delegate
				{
					// The DataManager built here from the login session, options and user info is
					// what the signed-in pages share.
					smartLogin.Navigation.PushModalAsync(new NavCtr(new DataManager(e.SessionId,e.options,e.MultiUserInfo,e.SingleUserInfo,e.User_Id,new DataAccess())));
				});
			};
			Page page=smartLogin;
			if(!Login.HasAccountSaved())
			{
				// Without a saved account, a configured InitalPage type is created through its
				// parameterless constructor; when none is configured, a Landing page wraps the
				// login page.
				page=((options.InitalPage==null)?new Landing(smartLogin):((Page)Activator.CreateInstance(options.InitalPage)));
			}
			MainPage=new NavigationPage(page);
			((NavigationPage)MainPage).BarBackgroundColor=options.NavBarBackground;
			((NavigationPage)MainPage).BarTextColor=options.NavBarText;
			if(options.MenuData.Actions==null)
			{
				options.MenuData.Actions=new System.Collections.Generic.Dictionary<string,Action>();
			}
			// Dictionary.Add throws on a duplicate key, so the check keeps a repeated Launch from
			// failing.
			if(!options.MenuData.Actions.ContainsKey("launch"))
			{
				options.MenuData.Actions.Add("launch",Launch);
			}
		}
	}
}
