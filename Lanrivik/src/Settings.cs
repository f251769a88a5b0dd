/*
 * Supplies this app's configuration on top of Options: identifiers, version text, text sizes,
 * colours, embedded and file images, footer tabs, menu icons and finally the main menu data.
 * CurrentPage walks from Application.Current.MainPage to the top of its navigation stack, and the
 * constructor passes it to SelectMainMenu to choose the menu type. That type is created with this
 * Settings and true, and any exception there falls back to MainMenuV2.
 */
using System;
using System.Collections.Generic;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Shell.Menu;
using Xamarin.Forms;
using FFImageLoading.Svg.Forms;
using System.Linq;


namespace Lanrivik
{
	public class Settings : Options
	{
		/// <summary>
		/// When Settings is built in App.Launch, MainPage is still unset on first start, giving
		/// null, or is the earlier page tree on a relaunch.
		/// </summary>
		public Page CurrentPage
		{
			get
			{
				Page page = Application.Current.MainPage;

				if (page == null || page.Navigation == null)
				{
					return null;
				}

				// A null or empty stack falls back to the main page itself rather than null;
				// otherwise the last, topmost entry is returned.
				if (page.Navigation.NavigationStack == null || page.Navigation.NavigationStack.Count == 0)
				{
					return page;
				}

				return page.Navigation.NavigationStack.LastOrDefault();
			}
		}

		public Settings()
		{
				
			//App Configuration
			ApplicationId = 39;

            // ApplicationKey is static, so this assignment applies to every Options instance, not
            // just this one.
            Bravatec.Xamarin.Forms.Options.ApplicationKey = "YOUR_APPLICATION_KEY";
            VersionLabelText = "Version 1.0.2";
			LoginPageType = typeof(Settings);
			//Branding Name
			BrandingName = "Lanrivik";
            BrandingId = 91;

			//Text sizes
			SmallTextSize = 12;
			PrimaryTextSize = 13;
			SecondaryTextSize = 14;
			LargeTextSize = 16;

			//Text colours
			DarkerGrey = Color.FromHex("494949");

			LandingResourceCategoryId = 32847;


			//Login Page
			LoginLogoImageSource = ImageSource.FromResource("Lanrivik.Images.Revamp.main_logo.png");

			//Landing Page
			LandingHeaderBanner = ImageSource.FromResource("Lanrivik.Images.Revamp.image_header.png");
			// Embedded resource names must match the manifest names exactly; the footer icons
			// below are loaded with FromFile from platform files instead.
			LandingHeaderLogo = SvgImageSource.FromResource("Lanrivik.Images.Revamp.public_image_logo.svg");

			//Colours
            ButtonBackground = Color.FromHex("B75931");
			// Main Colour of App
            PrimaryAppColour = Color.FromHex("B75931");
            Primary = Color.FromHex("B75931");

			LoginPageBackground = Color.White;
            // MenuGridBG copies Primary, so it has to follow the Primary assignment; moving it
            // earlier would copy the previous value.
            MenuGridBG = Primary;
            MenuTilesTitleColour = Color.White;
            MenuTilesDescColour = Color.White;
			// Transparent menu background is turned on only when running on Android.
			MenuBGTransparent = Device.RuntimePlatform == Device.Android;


			//Images
			CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/LanrivikAppSliderLogo.png";

            //Footer Icons//
            SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("home_selected.svg");
			SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("profile_selected.svg");
			SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("courses_selected.svg");
			SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("signin_selected.svg");
			SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("features_selected.svg");
			SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("stats_selected.svg");
			SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("bookshelf_selected.svg");
			SvgFooterNewsSelectedUrl = SvgImageSource.FromFile("nav_news_selected.svg");
			SvgFooterNewsUrl = SvgImageSource.FromFile("nav_news.svg");

			//Change Footer Icons and Titles
			kvp_FooterItems = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("Home", "Home"),
				new KeyValuePair<string, string>("Courses", "Courses"),
				new KeyValuePair<string, string>("Library", "Library"),
				new KeyValuePair<string, string>("Stats", "Stats"),
				new KeyValuePair<string, string>("News", "News"),
			};
			// FooterTerm values repeat the five kvp_FooterItems keys in the same order. Home,
			// Courses, Library and Stats take their unselected icons from properties this
			// constructor leaves as Options has them; News uses SvgFooterNewsUrl set above.
			l_FooterIcons = new List<FooterIcons>()
			{
				new FooterIcons(){ FooterTerm = "Home", UnselectedLocalSource = SvgFooterHomeUrl, LocalSource = SvgFooterHomeSelectedUrl },
				new FooterIcons(){ FooterTerm = "Courses", UnselectedLocalSource = SvgFooterCoursesUrl, LocalSource = SvgFooterCoursesSelectedUrl },
				new FooterIcons(){ FooterTerm = "Library", UnselectedLocalSource = SvgFooterBookshelfUrl, LocalSource = SvgFooterBookshelfSelectedUrl},
				new FooterIcons(){ FooterTerm = "Stats", UnselectedLocalSource = SvgFooterStatsUrl, LocalSource = SvgFooterStatsSelectedUrl },
				new FooterIcons(){ FooterTerm = "News", UnselectedLocalSource = SvgFooterNewsUrl, LocalSource = SvgFooterNewsSelectedUrl}
			};

			// Each pair holds an embedded icon and the label shown beside it.
			kvp_ExtraSocialMediaItems = new List<KeyValuePair<ImageSource, string>>()
			{
                new KeyValuePair<ImageSource, string>(ImageSource.FromResource("Lanrivik.Images.Revamp.CompCentre.png"), "Compliance Centre"),
                     new KeyValuePair<ImageSource, string>(ImageSource.FromResource("Lanrivik.Images.Revamp.iDraught.png"), "iDraught"),
			};

			//Menu

			MenuAppraisals = ImageSource.FromResource("Lanrivik.Images.Revamp.Appraisals.png");
			MenuAuthorisations = ImageSource.FromResource("Lanrivik.Images.Revamp.authorisations.png");
			MenuBookshelf = ImageSource.FromResource("Lanrivik.Images.Revamp.bookshelf.png");
			MenuCerts = ImageSource.FromResource("Lanrivik.Images.Revamp.certificates.png");
			MenuCoffeeChats = ImageSource.FromResource("Lanrivik.Images.Revamp.coffeechats.png");
			MenuCourses = ImageSource.FromResource("Lanrivik.Images.Revamp.courses.png");
			MenuEvents = ImageSource.FromResource("Lanrivik.Images.Revamp.events.png");
			MenuMessages = ImageSource.FromResource("Lanrivik.Images.Revamp.messages.png");
			MenuNews = ImageSource.FromResource("Lanrivik.Images.Revamp.news.png");
			MenuCareerPathway = ImageSource.FromResource("Lanrivik.Images.Revamp.pathway.png");
			MenuUserProfile = ImageSource.FromResource("Lanrivik.Images.Revamp.profile.png");
			MenuQuiz = ImageSource.FromResource("Lanrivik.Images.Revamp.quiz.png");
			MenuSocial = ImageSource.FromResource("Lanrivik.Images.Revamp.sociallearning.png");
			MenuStats = ImageSource.FromResource("Lanrivik.Images.Revamp.stats.png");
			MenuSurvey = ImageSource.FromResource("Lanrivik.Images.Revamp.Surveys.png");

			BaseMenuData menuData;
			try
			{
                // SelectMainMenu may receive a null CurrentPage; the returned type needs a
                // constructor accepting this Settings and a bool, since exactly those two
                // arguments are passed, and the result must cast to BaseMenuData.
                menuData = (BaseMenuData)Activator.CreateInstance(SelectMainMenu(CurrentPage, this, true), new object[] { this, true });
			}
			catch (Exception)
			{
				//safe mode
				menuData = new MainMenuV2(this, true);
			}

			// Menu data is built after every image and colour is assigned, so a menu reading them
			// from this instance finds them set.
			MenuData = menuData;
		}
	}

}
