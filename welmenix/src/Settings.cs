/*
 * Builds the app's branded configuration: the constructor fills inherited Options properties with
 * branding ids, text sizes, colours, label overrides, image sources, footer entries and side-menu
 * tiles. Some later assignments read values set earlier. The footer SVG properties must be set
 * before the footer icon list copies them, and the menu object must exist before tiles are built
 * against it. The tile lists are then emptied and refilled in one AddRange, which fixes the order
 * the tiles appear in. The settings manager is not touched during construction and is resolved
 * lazily through the Xamarin.Forms DependencyService.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using System.Collections.Generic;
using Bravatec.Xamarin.Shell.Menu;
using FFImageLoading.Svg.Forms;

namespace welmenix   
{
	/// <summary>
	/// Derives from the shell Options, so each property set below that is not declared here is
	/// inherited; App.Launch creates a new instance every time it runs.
	/// </summary>
	public class Settings : Bravatec.Xamarin.Shell.Options
	{
		private ISettingsManager _settingsManager;
		public ISettingsManager SettingsManager
		{
			get
			{
				// Resolved on first read and cached in _settingsManager; if DependencyService
				// returns null, the field stays null and the lookup is repeated on the next read.
				return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());
			}
		}

		public Settings () : base ()
		{
			// ApplicationKey is a static on the Forms Options class, so each construction of
			// Settings overwrites it for all code that reads it, not just for this instance.
			Bravatec.Xamarin.Forms.Options.ApplicationKey = "APPLICATION_KEY_PLACEHOLDER";

			BrandingName = "welmenix";  // Change to client name branding
			BrandingId = 1017;
			ApplicationId = 1184;
			LoginPageType = typeof (welmenix.Settings);
			RegularGenericConfig = true;

			// Fonts
			SmallTextSize = 12;
			PrimaryTextSize = 13;
			SecondaryTextSize = 14;
			LargeTextSize = 16;
			MenuTextSize = 11;
			// Colours
			DarkGrey = Color.FromHex ("494949");

		    // Label overrides keyed by the default name: a page called Checklists is titled
		    // Authorisations, Inbox becomes Messages and Library becomes Bookshelf.
		    PageTitles = new Dictionary<string, string>()
		    {
	            { "Checklists", "Authorisations" },
	            { "Inbox", "Messages" },
		        {"Library", "Bookshelf" }
            };

		    // These dictionaries use the default case-sensitive comparer, so an upper-case key
		    // matches only text with the same casing.
		    UserTitles = new Dictionary<string, string>()
		    {
		        {"MY CHECKLISTS", "My Authorisations" }
            };

		    StaffTitles = new Dictionary<string, string>()
		    {
		       {"STAFF CHECKLISTS", "Staff Authorisations" }
            };


            /* LANDING */
            //-----------------------------------
            LoginPageBackground = Color.FromHex("FFFFFF");

            // These are manifest resource names, so the files must be embedded resources under the
            // welmenix.Images prefix, or the image will not load.
            LoginLogoImageSource = ImageSource.FromResource("welmenix.Images.nav.png");
            LandingHeaderBanner = ImageSource.FromResource("welmenix.Images.public.png");
            // The banner above is a bitmap ImageSource, but the logo goes through SvgImageSource,
            // so this resource has to be an SVG file.
            LandingHeaderLogo = SvgImageSource.FromResource("welmenix.Images.public_white.svg");

            // Same red as PrimaryAppColour and Primary below; changing the brand colour means
            // editing all three.
            ButtonBackground = Color.FromHex ("D31419");

            //*********************** App Background Colours ***********************
            //Landing
            PrimaryAppColour = Color.FromHex("D31419");
            Primary = Color.FromHex("D31419");
            MenuGridBG = Color.White;
            // App.Launch and NavContainer read NavBarBackground and NavBarText to colour the
            // navigation bar.
            NavBarBackground = Color.White;
            NavBarText = Color.Black;
            SideMenuHeaderBackground = Color.FromHex("FFFFFF");
            CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/AppSliderLogo.png";
            //-----------------------------------
            //Svgs:
            SvgFooterActivitySelectedUrl = SvgImageSource.FromFile("activity2.svg");
            // These SVGs are loaded by file name rather than as embedded resources, each item
            // having a selected (2) and an unselected (1) file. They must be assigned before
            // l_FooterIcons is built, because that list reads these properties when it is created.
            SvgFooterActivityUrl = SvgImageSource.FromFile("activity1.svg");
            SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("bookshelf2.svg");
            SvgFooterBookshelfUrl = SvgImageSource.FromFile("bookshelf1.svg");
            SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("courses2.svg");
            SvgFooterCoursesUrl = SvgImageSource.FromFile("courses1.svg");
            SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("features2.svg");
            SvgFooterFeaturesUrl = SvgImageSource.FromFile("features1.svg");
            SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("home2.svg");
            SvgFooterHomeUrl = SvgImageSource.FromFile("home1.svg");
            SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("profile2.svg");
            SvgFooterProfileUrl = SvgImageSource.FromFile("profile1.svg");
            SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("signin2.svg");
            SvgFooterSignInUrl = SvgImageSource.FromFile("signin1.svg");
            SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("stats2.svg");
            SvgFooterStatsUrl = SvgImageSource.FromFile("stats1.svg");
            //-----------------------------------
            LandingResourceCategoryId = 36209;
            //---------------------
            //Footer:
            kvp_FooterItems = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("Home", "Home"),
                new KeyValuePair<string, string>("Courses", "Courses"),
                new KeyValuePair<string, string>("Library", "Bookshelf"),
                new KeyValuePair<string, string>("Stats", "Stats"),
                new KeyValuePair<string, string>("Activity", "Activity")
            };
            //---------------------
            l_FooterIcons = new List<FooterIcons>()
            {
                new FooterIcons(){
                    // Each FooterTerm repeats a key of kvp_FooterItems, in the same order, and
                    // pairs the selected and unselected SVG assigned earlier. Library is displayed
                    // there as Bookshelf but keeps its key here.
                    FooterTerm = "Home",
                    LocalSource = SvgFooterHomeSelectedUrl,
                    UnselectedLocalSource = SvgFooterHomeUrl
                },
                new FooterIcons(){
                    FooterTerm = "Courses",
                    LocalSource = SvgFooterCoursesSelectedUrl,
                    UnselectedLocalSource = SvgFooterCoursesUrl
                },
                new FooterIcons(){
                    FooterTerm = "Library",
                    LocalSource = SvgFooterBookshelfSelectedUrl,
                    UnselectedLocalSource = SvgFooterBookshelfUrl
                },
                new FooterIcons(){
                    FooterTerm = "Stats",
                    LocalSource = SvgFooterStatsSelectedUrl,
                    UnselectedLocalSource = SvgFooterStatsUrl
                },
                new FooterIcons(){
                    FooterTerm = "Activity",
                    LocalSource = SvgFooterActivitySelectedUrl,
                    UnselectedLocalSource = SvgFooterActivityUrl
                }
            };
            //********************** Menu Images **********************
            MenuAppraisals = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.appraisals.png");
            MenuAuthorisations = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.auths.png");
            MenuBookshelf = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.bookshelf.png");
            MenuCerts = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.certificates.png");
            MenuCoffeeChats = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.coffeechats.png");
            MenuCourses = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.courses.png");
            MenuEvents = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.events.png");
            MenuMessages = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.messages.png");
            MenuNews = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.news.png");
            MenuUserProfile = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.createuser.png");
            MenuStats = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.stats.png");
            MenuSurvey = Xamarin.Forms.ImageSource.FromResource ("welmenix.Images.surveys.png");

            kvp_ExtraSocialMediaItems = new List<KeyValuePair<ImageSource, string>>()
            {
                new KeyValuePair<ImageSource, string>(ImageSource.FromResource("welmenix.Images.facebook.png"), "Facebook "),
                new KeyValuePair<ImageSource, string>(ImageSource.FromResource("welmenix.Images.twitter.png"), "Twitter "),
                new KeyValuePair<ImageSource, string>(ImageSource.FromResource("welmenix.Images.linkedin.png"), "LinkedIn ")
            };

            // Main Menu Tile Creation:
            MainMenuV2 menuData = new MainMenuV2 (this, true);
			// MenuData is assigned before the tiles are rebuilt; the clearing and AddRange below
			// work on this same menuData object.
			MenuData = menuData;

			// Built before the clear below, with no id, no SVG and false as the last argument. The
			// local variable keeps it so it can be placed in the final list after the clear.
			MenuTile mt_Holidays = MainMenuV2.AddToSideBarPanel(menuData, "Holidays", ImageSource.FromResource("welmenix.Images.holidays.png"), default(int?), default(BooleanDelegate), true, default(SvgImageSource), "Click here to book your annual leave", false);
			// Replaces any click handlers with one that hands an external web address to the
			// operating system, queued on the UI thread whichever thread raised the click.
			mt_Holidays.ButtonClickEvents = new List<EventHandler>() { (sender, e) =>
				{
					Device.BeginInvokeOnMainThread(()=>{
						Device.OpenUri(new Uri("https://timeclock.example/open/login"));
					});
				}
			};


			// Empties both lists so the AddRange below sets their final contents and order.
			// Anything the constructor or the Holidays call had put in them is dropped, while
			// mt_Holidays survives through its variable.
			menuData.Tiles.RemoveAll (r => true);
			menuData._menuNavigationItems.RemoveAll (r => true);

			// The calls in this list run after the clear, so their tiles are the only ones left.
			// Content tiles pass an id, true, an SVG and a description. The blank-titled entry
			// passes empty strings and false, and Account, Help and Log Out pass no id and false.
			// MenuVacancy, MenuAccounts, the SvgMenu images and the descriptions are not assigned
			// in this constructor, and Help and Log Out share MenuVacancy.
			menuData.Tiles.AddRange (new List<MenuTile> { 
				MainMenuV2.AddToSideBarPanel(menuData, "News", MenuNews, 432, default(BooleanDelegate), true, SvgMenuNews, NewsDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "Inbox", MenuMessages, 428, default(BooleanDelegate), true, SvgMenuMessages, MessagesDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "Courses", MenuCourses, 427, default(BooleanDelegate), true, SvgMenuCourses, CoursesDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "Certificates", MenuCerts, 437, default(BooleanDelegate), true,  SvgMenuCerts, CertificatesDescription, true),
				mt_Holidays,
				MainMenuV2.AddToSideBarPanel(menuData, "Stats", MenuStats, 429, default(BooleanDelegate), true,  SvgMenuStats, StatsDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "Library", MenuBookshelf, 431, default(BooleanDelegate), true,  SvgMenuBookshelf, BookshelfDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "User Profile", MenuUserProfile,438, default(BooleanDelegate), true, SvgMenuUserProfile, ProfileDescription, true),
				MainMenuV2.AddToSideBarPanel(menuData, "", "", default(int?), default(BooleanDelegate), false),
				MainMenuV2.AddToSideBarPanel(menuData, "Account", MenuAccounts, default(int?), default(BooleanDelegate), false, SvgMenuAccounts),
				MainMenuV2.AddToSideBarPanel(menuData, "Help", MenuVacancy, default(int?), default(BooleanDelegate), false, SvgMenuHelp),
				MainMenuV2.AddToSideBarPanel(menuData, "Log Out", MenuVacancy, default(int?), default(BooleanDelegate), false, SvgMenuLogOut)
			});
		}
        
		

	}

}
