/*
 * Runs the app's start-up and resume flow and holds its branding and navigation setup. App builds
 * a Login page and a Settings object, chooses the first page, and wires a successful sign-in to
 * open the signed-in container. OnSleep records the time in dt_Sleep and resets four
 * push-notification keys; OnResume reads that time and either rebuilds everything through Launch
 * or passes pending push information to the menu's data manager. Settings fills the inherited
 * options with colours, images, footer entries and menu data. NavContainer builds the menu from a
 * DataManager, puts it in a NavigationPage that becomes the main page, and cleans up pages as they
 * are pushed and popped.
 */
using System;
using Bravatec.Xamarin.Forms;
using System.Collections.Generic;
using Bravatec.Xamarin.Shell;
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;

namespace talbeto
{
	public class App : Application
	{
		/// <summary>
		/// Time of the last OnSleep, read by OnResume to measure how long the app was away; if
		/// OnResume ran with no earlier OnSleep, the default value would make the gap exceed 55
		/// minutes and force a relaunch.
		/// </summary>
		DateTime dt_Sleep;

		static ISettingsManager _settingsManager;
		/// <summary>
		/// Fetches the global settings manager on first call and reuses the cached instance on
		/// later calls.
		/// </summary>
		static ISettingsManager GetSettingsManager()
		{  
			return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>(DependencyFetchTarget.GlobalInstance));
		}

		/// <summary>
		/// Builds the first page at once through Launch, the same path OnResume takes after a long
		/// sleep.
		/// </summary>
		public App(Uri url = null)
		{
			Launch();
		}

		protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{
			// The sleep time must be recorded before anything else so OnResume can compute the
			// gap.
			dt_Sleep = DateTime.Now;

            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
			DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
		}

		protected override void OnResume()
		{
			// For example, a 56 minute sleep gives TotalMinutes 56, which is over 55, so Launch
			// rebuilds the login and main page; a sleep of exactly 55 minutes keeps the current
			// pages.
			TimeSpan ts_Sleep = DateTime.Now - dt_Sleep;

			if (ts_Sleep.TotalMinutes > 55)
			{
				Launch();
				return;
			}

			//MENU LOGIN
			Bravatec.Xamarin.Forms.Menu.Menu m = null;
			// The menu is looked for on the main page: the container pushed after sign-in (NavCtr)
			// takes MainPage's place.
			if (MainPage != null)
			{
				Page pg = MainPage;

				//CREATE PUSH NOTIFICAITONS ALERT IF REQUIRED
				if (pg is NavContainer) m = ((NavContainer)pg).m_Menu;
				else if (pg is Bravatec.Xamarin.Shell.NavCtr) m = ((Bravatec.Xamarin.Shell.NavCtr)pg).m_Menu;
			}
			// Push handling runs only when a menu was found; the cast to the Shell DataManager
			// throws InvalidCastException if the static DataManager is some other type.
			if (m != null)
			{
				((Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager).HandlePushNotificationSuppliedInfo();
			}
		}

		/// <summary>
		/// Creates fresh Settings and Login objects, hooks the sign-in event, picks the start page
		/// and replaces MainPage, so any earlier navigation stack is dropped.
		/// </summary>
		void Launch()
		{

			Settings settings = new Settings();

			Login l = new Login(settings);
			// On sign-in, a DataManager is built from the session values in the event arguments
			// and a new DataAccess, and NavCtr is pushed modally over the login page on the main
			// thread.
			l.LoginSuccessful += (sender, e) =>
			{
				//on login successfully, load the nav container
				Device.BeginInvokeOnMainThread(() =>
				{
					l.Navigation.PushModalAsync(new NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new DataAccess())));
				});
			};

			//attempt to auto login
			Page pg = l;
			// With a saved account the Login page itself is shown so it can sign in automatically;
			// otherwise the configured start page type is created, which needs a public
			// parameterless constructor and a Page type, or the Landing page wrapping the login is
			// shown.
			if (!Login.HasAccountSaved())
			{
				if (settings.InitalPage != null)
					pg = (Page)Activator.CreateInstance(settings.InitalPage);
				else
					pg = new Bravatec.Xamarin.Shell.Landing(l);
			}

			MainPage = new NavigationPage(pg);

			//set the background colour and text colours of the nav bar from settings
			((NavigationPage)MainPage).BarBackgroundColor = settings.NavBarBackground;
			((NavigationPage)MainPage).BarTextColor = settings.NavBarText;
		}
	}


	/// <summary>
	/// Everything is set in the constructor, so each new Settings carries the full branding and
	/// layout.
	/// </summary>
	public class Settings : Bravatec.Xamarin.Shell.Options
	{
		ISettingsManager _settingsManager;
		/// <summary>
		/// Fetched from the dependency service on first read and cached per Settings instance.
		/// </summary>
		public ISettingsManager SettingsManager
		{
			get
			{
				return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>(DependencyFetchTarget.GlobalInstance));
			}
		}

		public Settings() : base()
		{

			// This is a static value on the library's Options type, so every Settings construction
			// assigns it again for the whole app.
			Bravatec.Xamarin.Forms.Options.ApplicationKey = "YOUR_APPLICATION_KEY";

			//branding and app ids
			BrandingName = "TalbeTo";
			BrandingId = 788;
			ApplicationId = 1165;

			//setup the login form selection and generic configuration option
			LoginPageType = typeof(Settings);
			RegularGenericConfig = true;

			//Images
			LoginLogoImageSource = ImageSource.FromResource("talbeto.Images.main_logo.png");
			LandingHeaderBanner = ImageSource.FromResource("talbeto.Images.image_header.png");
			LandingHeaderLogo = SvgImageSource.FromResource("talbeto.Images.public_image_logo.svg");

			//set the login page colours
			DarkGrey = Color.FromHex("494949");
			LoginPageBackground = Color.FromHex("F0EEEB");

			//Colors
			ButtonBackground = Color.FromHex("018F4E");
			PrimaryAppColour = Color.FromHex("018F4E");
			Primary = Color.FromHex("018F4E");
			BehindTileBackground = MenuGridBG;
			CDNMenuContainerHeaderImage = "https://cdn-assets.example/genericforumicons/TalbeToLogo.png";


			//Menu Container SVG Icons
			SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("home_selected.svg");
			SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("profile_selected.svg");
			SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("courses_selected.svg");
			SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("signin_selected.svg");
			SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("features_selected.svg");
			SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("stats_selected.svg");
			SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("bookshelf_selected.svg");

			// Object initialisers read the selected icon properties at this point, so those icons
			// must be assigned above this list or the entries would keep the earlier values.
			l_FooterIcons = new List<FooterIcons>(){
				new FooterIcons(){ FooterTerm = "Home", UnselectedLocalSource = SvgFooterHomeUrl, LocalSource = SvgFooterHomeSelectedUrl },
				new FooterIcons(){ FooterTerm = "Courses", UnselectedLocalSource = SvgFooterCoursesUrl, LocalSource = SvgFooterCoursesSelectedUrl },
				new FooterIcons(){ FooterTerm = "Library", UnselectedLocalSource = SvgFooterBookshelfUrl, LocalSource = SvgFooterBookshelfSelectedUrl },
				new FooterIcons(){ FooterTerm = "Stats", UnselectedLocalSource = SvgFooterStatsUrl, LocalSource = SvgFooterStatsSelectedUrl },
				new FooterIcons(){ FooterTerm = "Profile", UnselectedLocalSource = SvgFooterProfileUrl, LocalSource = SvgFooterProfileSelectedUrl }
			};

			LandingResourceCategoryId = 31030;

			kvp_FooterItems = new List<KeyValuePair<string, string>> { 
				new KeyValuePair<string, string>("Home", "Home"),
				new KeyValuePair<string, string>("Courses", "Courses"),
				new KeyValuePair<string, string>("Library", "Library"),
				new KeyValuePair<string, string>("Stats", "Stats"),
				new KeyValuePair<string, string>("Profile", "Profile")
			};

			kvp_FooterItems = new List<KeyValuePair<string, string>> { 
				new KeyValuePair<string, string>("Home", "Home"),
				new KeyValuePair<string, string>("Courses", "Courses"),
				new KeyValuePair<string, string>("Library", "Library"),
				new KeyValuePair<string, string>("Stats", "Stats"),
				new KeyValuePair<string, string>("Profile", "Profile")
			};

			//Menu Icons and Header Logo
			MenuCourses = ImageSource.FromResource("talbeto.Images.icon_courses.png");
			MenuAppraisals = ImageSource.FromResource("talbeto.Images.icon_appraisals.png");
			MenuAuthorisations = ImageSource.FromResource("talbeto.Images.icon_authorisations.png");
			MenuCerts = ImageSource.FromResource("talbeto.Images.icon_certificates.png");
			MenuEvents = ImageSource.FromResource("talbeto.Images.icon_events.png");
			MenuMessages = ImageSource.FromResource("talbeto.Images.icon_messages.png");
			MenuSurvey = ImageSource.FromResource("talbeto.Images.icon_surveys.png");
			MenuNews = ImageSource.FromResource("talbeto.Images.icon_news.jpg");
			MenuBookshelf = ImageSource.FromResource("talbeto.Images.icon_bookshelf.jpg");
			MenuSocial = ImageSource.FromResource("talbeto.Images.icon_social_learning.jpg");
			MenuStats = ImageSource.FromResource("talbeto.Images.icon_stats.jpg");
			MenuHeaderLogo = ImageSource.FromResource("talbeto.Images.public_image_logo.png");
			MenuQuiz = ImageSource.FromResource("talbeto.Images.icon_quizbox.jpg");
			MenuUserProfile = ImageSource.FromResource("talbeto.Images.icon_messages.png");
			MenuVideos = ImageSource.FromResource("talbeto.Images.icon_appraisals.png");

			//quiz question user interface style
			QuizButtonBG = Primary;
			QuizSecondaryColor = Primary;

			//Extra Social Media Items
			kvp_ExtraSocialMediaItems = new List<KeyValuePair<ImageSource, string>> { 
						new KeyValuePair<ImageSource, string>(ImageSource.FromResource("talbeto.Images.icon_greyhound.jpg"), "Marlowe's"),
						new KeyValuePair<ImageSource, string>(ImageSource.FromResource("talbeto.Images.icon_boxcar.jpg"), "Boxcar")
					};

			//Menu Menu Grid Items
			MenuData = new Bravatec.Xamarin.Shell.Menu.MainMenuV2(this, true);
		}
	}

	/// <summary>
	/// Builds the signed-in menu and, from inside its own constructor, makes a new NavigationPage
	/// holding that menu the application's main page.
	/// </summary>
	public class NavContainer : NavigationPage
	{
		internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;
		public NavContainer(Bravatec.Xamarin.Shell.DataManager dataManager)
		{
			//get the options
			Bravatec.Xamarin.Shell.Options options = dataManager.Options;

			//create the container
			m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);

			//wrap it in a nav page to enable navigation dynamically
			NavigationPage nav = new NavigationPage(m_Menu);

			//set the background colour and text colours of the nav bar from settings
			nav.BarBackgroundColor = options.NavBarBackground;
			nav.BarTextColor = options.NavBarText;

			//create the new instance of nav page as the application main page
			Application.Current.MainPage = nav;

			// Forces a collection once the previous main page has been replaced.
			GC.Collect();

			//garbage collection on new windows
			nav.Pushed += (sender, e) =>
			{
				GC.Collect();
			};

			//clean up video player resources when navigating back to menu
			nav.Popped += (sender, e) =>
			{
				// Disposes a popped video player; when a course viewer is popped, the last Courses
				// page left in the stack, the one nearest the top, reloads its products. For
				// example, with a stack of menu, Courses and CourseViewer, popping the viewer
				// refreshes that Courses page.
				if (e.Page is VideoPlayer) ((VideoPlayer)e.Page).Dispose();
				if (e.Page is CourseViewer)
				{
					Courses crs = nav.Navigation.NavigationStack.Where(w => w is Courses).Cast<Courses>().LastOrDefault();

					if (crs != null) crs.GetValidCombinedProducts();
				}
				GC.Collect();
			};
		}
	}
}
