/*
 * Sets up the app's start and resume flow, the navigation shell shown after login, and the
 * branding settings shared by both. Launch builds a Settings object and a Login page, and wraps
 * the starting page in a NavigationPage; a successful login pushes a NavCtr built from the session
 * data. OnSleep records the time and blanks four push-related settings. OnResume either runs
 * Launch again after a long absence or hands stored push information to the shell DataManager when
 * a menu is present. NavContainer swaps in a menu-rooted NavigationPage and cleans up pages as
 * they are popped, while Settings fills in colours, images, footer entries and menu data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bravatec.Xamarin.Shell;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace JallaDor
{
	public class App : global::Xamarin.Forms.Application
	{
		/// <summary>
		/// Holds DateTime.MinValue until the first OnSleep, so a resume without an earlier sleep
		/// gives a huge time span and always triggers Launch.
		/// </summary>
		DateTime dt_Sleep;

		private static Bravatec.Xamarin.Forms.ISettingsManager _settingsManager;
		/// <summary>
		/// The service is looked up once and kept in the static field, so every later call reuses
		/// the same instance.
		/// </summary>
		private static Bravatec.Xamarin.Forms.ISettingsManager GetSettingsManager() => _settingsManager ?? (_settingsManager = DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>());

		public App(Uri url = null)
		{
			// The constructor sets MainPage through Launch, so a page exists before OnStart runs.
			this.Launch();
		}

		protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
			dt_Sleep = DateTime.Now;

			// Each push key is overwritten with an empty string on every sleep, so values saved
			// before the app went to the background don't carry into the next resume.
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
			DependencyService.Get<Bravatec.Xamarin.Forms.ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
		}

		protected override void OnResume()
		{
			// Example: the app sleeps at 10:00 and resumes at 10:56, giving 56 minutes, which is
			// over 55, so Launch rebuilds the login flow; a resume at 10:30 gives 30 minutes and
			// takes the menu path instead.
			var timeSpan = DateTime.Now - dt_Sleep;

			if (timeSpan.TotalMinutes > 55)
			{
				this.Launch();
			}
			else
			{
				// Push info is handled only when the main page is a NavContainer or NavCtr carrying
				// a menu (NavCtr takes MainPage's place once pushed); any other state skips it.
				Bravatec.Xamarin.Forms.Menu.Menu menu = null;

				if (MainPage != null)
				{
					if (MainPage is NavigationPage)
					{
						var modal = MainPage;

						if (modal is NavContainer)
						{
							menu = ((NavContainer)modal).m_Menu;
						}
						else if (modal is NavCtr)
						{
							menu = ((NavCtr)modal).m_Menu;
						}
					}
				}

				if (menu != null)
				{
					// The static menu DataManager is cast to the shell type; a different runtime
					// type would throw InvalidCastException here.
					Bravatec.Xamarin.Shell.DataManager dataManager = (Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager;

					dataManager.HandlePushNotificationSuppliedInfo();
				}
			}
		}
		
		private void Launch()
		{
			Settings options = new Settings();

			// Login gets the same Settings instance whose colours are applied to the navigation
			// bar below.
			var login = new Login(options, null, null);

			login.LoginSuccessful += (sender, e) =>
			{
				// Navigation is marshalled to the main thread, so the push works whichever thread
				// raises LoginSuccessful.
				Device.BeginInvokeOnMainThread(() =>
				{
					// The session id, options, user info and user id all come from the event
					// arguments and are passed into a new DataManager, which NavCtr is built on
					// and which is pushed modally over the login page.
					login.Navigation.PushModalAsync(new NavCtr(new DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new Bravatec.Xamarin.Forms.DataAccess())));
				});
			};

			Page startingPage = login;

			// Without a saved account, the user sees Landing, which wraps login, or an instance of
			// InitalPage; Activator needs that type to have a public parameterless constructor.
			if (!Login.HasAccountSaved())
			{
				startingPage = options.InitalPage == null ? new Landing(login) : (Page)Activator.CreateInstance(options.InitalPage);
			}

			// Bar colours are set after the NavigationPage is created, so they apply whichever
			// starting page was chosen.
			MainPage = new NavigationPage(startingPage);

			((NavigationPage)MainPage).BarBackgroundColor = options.NavBarBackground;
			((NavigationPage)MainPage).BarTextColor = options.NavBarText;
		}
	}

	public class NavContainer : NavigationPage
	{
		internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;
		public NavContainer(DataManager dataManager)
		{
			var options = dataManager.Options;
			// The menu is built from the options' MenuData and the same DataManager; OnResume
			// reads it back through m_Menu.
			m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);
			NavigationPage navigationPage = new NavigationPage(m_Menu)
			{
				BarBackgroundColor = options.NavBarBackground,
				BarTextColor = options.NavBarText
			};

			// The app's main page becomes this inner NavigationPage and not the NavContainer
			// itself.
			Xamarin.Forms.Application.Current.MainPage = navigationPage;

			// A collection is forced after the swap and again on every push and pop below.
			GC.Collect();

			navigationPage.Pushed += (sender, e) =>
			{
				GC.Collect();
			};

			navigationPage.Popped += (sender, e) =>
			{
				// A popped VideoPlayer is disposed at once, since it is no longer on the stack.
				if (e.Page is VideoPlayer)
				{
					((VideoPlayer)e.Page).Dispose();
				}

				if (e.Page is CourseViewer)
				{
					// LastOrDefault picks the Courses page nearest the top of the stack; when no
					// Courses page remains, nothing is refreshed.
					Courses courses = navigationPage.Navigation.NavigationStack.Where(w => w is Courses).Cast<Courses>().LastOrDefault();

					if (courses != null)
						courses.GetValidCombinedProducts();
				}

				GC.Collect();
			};
		}
	}

	public class Settings : Options
	{
		/// <summary>
		/// The static menu DataManager is cast to the shell type on every read.
		/// </summary>
		DataManager DataManagerShell
		{
			get
			{
				return (DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager;
			}
		}

		public Page CurrentPage
		{
			get
			{
				// Returns null while there is no main page or it has no Navigation.
				if ((Application.Current.MainPage == null) || (Application.Current.MainPage.Navigation == null))
				{
					return null;
				}
				else
				{
					// With an empty or null stack, the main page itself is treated as the current
					// page; otherwise the top of the stack is used.
					if (Application.Current.MainPage.Navigation.NavigationStack == null || Application.Current.MainPage.Navigation.NavigationStack.Count == 0)
					{
						return Application.Current.MainPage;
					}
					else
					{
						return Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
					}
				}
			}
		}

		public Settings()
		{
			this.ApplicationId = 1201;

			Options.ApplicationKey = "YOUR_APPLICATION_KEY";

			LoginPageType = typeof(Settings);

			this.BrandingName = "Gardevex";
			this.BrandingId = 1008;
			this.RegularGenericConfig = true;

			this.MenuTextSize = 11;

			this.DarkGrey = Xamarin.Forms.Color.FromHex("494949");

			this.LoginPageBackground = Xamarin.Forms.Color.FromHex("FFFFFF");
			this.LoginLogoImageSource = Xamarin.Forms.ImageSource.FromResource("JallaDor.Images.main_logo.png");

			this.LandingHeaderBanner = Xamarin.Forms.ImageSource.FromResource("JallaDor.Images.public_backgroundwhite.png");
			this.LandingHeaderLogo = FFImageLoading.Svg.Forms.SvgImageSource.FromResource("JallaDor.Images.thehub.svg");

			this.ButtonBackground = Xamarin.Forms.Color.FromHex("223844");
			this.PrimaryAppColour = Xamarin.Forms.Color.FromHex("223844");


			this.Primary = Xamarin.Forms.Color.FromHex("001F29");
			this.AltPrimary = Xamarin.Forms.Color.FromHex("333155");
			this.CampusAltPrimary = Xamarin.Forms.Color.FromHex("001F29");
			this.MenuGridBG = Xamarin.Forms.Color.FromHex("000000"); // This is the bg behind the icons

			this.MenuTilesTitleColour = Xamarin.Forms.Color.White;
			this.MenuTilesDescColour = Xamarin.Forms.Color.White;

			this.NavBarBackground = Xamarin.Forms.Color.White;
			this.NavBarText = this.DarkGrey;

			this.SideMenuHeaderBackground = Xamarin.Forms.Color.FromHex("FFFFFF");
			this.CDNMenuContainerHeaderImage = @"https://cdn.example/genericforumicons/BrandSliderLogo2.png";
			
			this.Secondary = Xamarin.Forms.Color.FromHex("457088");
			// These replace the nav bar colours assigned earlier in this constructor, so they are
			// the values Launch and NavContainer apply.
			this.NavBarBackground = Xamarin.Forms.Color.FromHex("001F29");
			this.NavBarText = Xamarin.Forms.Color.White;
			
			// Footer Nav
			SvgFooterActivitySelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("activity2.svg");
			SvgFooterActivityUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("activity1.svg");
			SvgFooterBookshelfSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("bookshelf_selected.svg");
			SvgFooterBookshelfUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("bookshelf.svg");
			SvgFooterCoursesSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("courses_selected.svg");
			SvgFooterCoursesUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("courses.svg");
			SvgFooterFeatureSelectedsUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("features_selected.svg");
			SvgFooterFeaturesUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("features.svg");
			SvgFooterHomeSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("home_selected.svg");
			SvgFooterHomeUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("home.svg");
			SvgFooterProfileSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("profile_selected.svg");
			SvgFooterProfileUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("profile.svg");
			SvgFooterSignInSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("signin_selected.svg");
			SvgFooterSignInUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("sign_in.svg");
			SvgFooterStatsSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("stats_selected.svg");
			SvgFooterStatsUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("stats.svg");

			// Keys and display text are identical here, and their order, Home, Search, Activity,
			// Profile, matches the icon list below.
			kvp_FooterItems = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
				{
					new System.Collections.Generic.KeyValuePair<string, string>("Home", "Home"),
					new System.Collections.Generic.KeyValuePair<string, string>("Search", "Search"),
					new System.Collections.Generic.KeyValuePair<string, string>("Activity", "Activity"),
					new System.Collections.Generic.KeyValuePair<string, string>("Profile", "Profile")
				};

			// Each FooterTerm matches a key above and pairs a selected image with an unselected
			// one; Search loads its two SVGs inline, since no properties are set for them.
			l_FooterIcons = new System.Collections.Generic.List<Bravatec.Xamarin.Shell.FooterIcons>()
				{
					new Bravatec.Xamarin.Shell.FooterIcons()
					{
						FooterTerm = "Home",
						LocalSource = SvgFooterHomeSelectedUrl,
						UnselectedLocalSource = SvgFooterHomeUrl,
					},
					new Bravatec.Xamarin.Shell.FooterIcons()
					{
						FooterTerm = "Search",
						LocalSource = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("search2.svg"),
						UnselectedLocalSource = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("search1.svg")
					},
					new Bravatec.Xamarin.Shell.FooterIcons()
					{
						FooterTerm = "Activity",
						LocalSource = SvgFooterActivitySelectedUrl,
						UnselectedLocalSource = SvgFooterActivityUrl
					},
					new Bravatec.Xamarin.Shell.FooterIcons()
					{
						FooterTerm = "Profile",
						LocalSource = SvgFooterProfileSelectedUrl,
						UnselectedLocalSource = SvgFooterProfileUrl
					},
				};

			this.NoEventsLabelText = "No Events Scheduled";

			try
			{
				// The menu is built from this fully populated Settings object, so this step must
				// stay last in the constructor.
				Bravatec.Xamarin.Shell.Menu.MainMenuV3 menu = new Bravatec.Xamarin.Shell.Menu.MainMenuV3(this, true);

				this.MenuData = menu;
			}
			catch (Exception e)
			{
				// If the menu constructor throws, the message is kept only in this local and
				// MenuData is left unassigned.
				var message = e.Message;
			}
		}
	}
}
