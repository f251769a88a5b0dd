/*
 * Supplies the IxviRa brand's configuration by subclassing the shell Options and filling in its
 * properties in a single constructor: fonts, colours, images, page and section title maps, footer
 * tabs, menu icons and event settings. App.Launch creates one instance, passes it to the login
 * page and reads its nav bar colours for the root NavigationPage; after login the same object
 * reaches the menu as dataManager.Options. The order of assignments matters because later lines
 * read earlier ones: SecondaryTextSize is adjusted twice, l_FooterIcons reads the selected icons
 * set above it, BehindTileBackground copies MenuGridBG, and MenuData is built last from the
 * finished object.
 */
using System;
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Shell.Menu;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace IxviRa
{
    /// <summary>
    /// Brand configuration handed to the login page and later exposed to the menu as
    /// dataManager.Options.
    /// </summary>
    public class Settings : Bravatec.Xamarin.Shell.Options
    {
        /// <summary>
        /// Each value is assigned on top of the Options defaults, so any property not set here
        /// keeps whatever the base class gives it.
        /// </summary>
        public Settings()
        {
            ApplicationId = 11;
            VersionLabelText = "Version 2.3.8";
            LoginPageType = typeof(Settings);
            ApplicationKey = "YOUR_APPLICATION_KEY";
            ApplicationSecret = "YOUR_APPLICATION_SECRET";
            BrandingName = "IxviRa";

            // Non-iOS platforms lose two points here and all platforms lose one more further down,
            // e.g. a base of 14 gives 11 on Android and 13 on iOS.
            if (Device.RuntimePlatform != Device.iOS)
                SecondaryTextSize = SecondaryTextSize - 2;

            LandingResourceCategoryId = 30449;
            // Android and other platforms resolve a font as "file.ttf#FamilyName", while iOS uses
            // the registered family name.
            TextFamily = Device.RuntimePlatform == Device.iOS ? "OpenSans-Regular" : "OpenSans-Regular.ttf#OpenSans-Regular";
            // Bold and light follow the same platform split as the regular family, so a new font
            // file needs both forms added.
            TextFamilyBold = Device.RuntimePlatform == Device.iOS ? "OpenSans-Bold" : "OpenSans-Bold.ttf#OpenSans-Bold";
            TextFamilyLight = Device.RuntimePlatform == Device.iOS ? "OpenSans-Light" : "OpenSans-Light.ttf#OpenSans-Light";

            // Embedded resource names are the assembly's default namespace plus the folder path,
            // so moving or renaming a file under Images/Revamp changes the string that must be
            // used here.
            LoginLogoImageSource = ImageSource.FromResource("IxviRa.Images.Revamp.main_logo.png");
            LandingHeaderBanner = ImageSource.FromResource("IxviRa.Images.Revamp.image_header.png");
            LandingHeaderLogo = SvgImageSource.FromResource("IxviRa.Images.Revamp.menu_logo.svg");

            //button colour
            ButtonBackground = Color.FromHex("52BDFF");
            // Buttons, survey buttons, both primary colours and the nav bar below share one blue,
            // so changing the brand colour means changing each of these lines.
            SurveyButtonBackground = Color.FromHex("52BDFF");
            PrimaryAppColour = Color.FromHex("52BDFF");
            Primary = Color.FromHex("52BDFF");
            LoginPageBackground = Color.FromHex("FFFFFF");
            LoginPageBackgroundText = Color.Black;
            LandingPageLoginText = "Change. It's easier than you think.";
            SecondaryTextSize = SecondaryTextSize - 1;

            //nav bar backgrounds
            NavBarBackground = Color.FromHex("52BDFF");
            NavBarText = Color.White;

            CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/FenberenSliderMenuLogo.png";

            // FromFile loads by file name from the platform's bundled files, unlike the
            // FromResource images above, which come from the shared assembly.
            SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("nav_home_selected.svg");
            SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("nav_profile_selected.svg");
            SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("nav_courses_selected.svg");
            SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("nav_signin_selected.svg");
            SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("nav_features_selected.svg");
            SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("nav_stats_selected.svg");
            SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("nav_bookshelf_selected.svg");

            // Maps built-in page names to the brand's titles, e.g. Checklists appears as
            // Authorisations.
            PageTitles = new Dictionary<string, string>
            {
                {"Inbox", "Messages"},
                {"Checklists", "Authorisations"},
                {"Library", "Bookshelf" }
            };

            // The default string comparer makes these keys case-sensitive, so they must keep the
            // upper-case wording exactly as shown.
            UserTitles = new Dictionary<string, string>
            {
                {"MY CHECKLISTS", "My Authorisations" }
            };

            StaffTitles = new Dictionary<string, string>
            {
                {"STAFF CHECKLISTS", "Staff Authorisations" }
            };

            // Unselected icons are read from the base class, which this constructor never sets;
            // only the selected icons are set above.
            l_FooterIcons = new List<FooterIcons>
            {
                new FooterIcons
                {
                    // Five tabs are defined here and five keys in kvp_FooterItems below, in the
                    // same order.
                    FooterTerm = "Home",
                    LocalSource = SvgFooterHomeSelectedUrl,
                    UnselectedLocalSource = SvgFooterHomeUrl
                },
                new FooterIcons
                {
                    FooterTerm = "Courses",
                    LocalSource = SvgFooterCoursesSelectedUrl,
                    UnselectedLocalSource = SvgFooterCoursesUrl
                },
                new FooterIcons
                {
                    FooterTerm = "Library",
                    LocalSource = SvgFooterBookshelfSelectedUrl,
                    UnselectedLocalSource = SvgFooterBookshelfUrl
                },
                new FooterIcons
                {
                    FooterTerm = "Stats",
                    LocalSource = SvgFooterStatsSelectedUrl,
                    UnselectedLocalSource = SvgFooterStatsUrl
                },
                new FooterIcons
                {
                    FooterTerm = "Profile",
                    LocalSource = SvgFooterProfileSelectedUrl,
                    UnselectedLocalSource = SvgFooterProfileUrl
                }
             };

            // Keys must match the FooterTerm values above; each value is the label shown, so
            // Library shows as Bookshelf.
            kvp_FooterItems = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("Home", "Home"),
                    new KeyValuePair<string, string>("Courses", "Courses"),
                    new KeyValuePair<string, string>("Library", "Bookshelf"),
                    new KeyValuePair<string, string>("Stats", "Stats"),
                    new KeyValuePair<string, string>("Profile", "Profile")
                };

            ShowStatsDocumentButton = false;

            MenuAppraisals = ImageSource.FromResource("IxviRa.Images.Revamp.icon_appraisals.png");
            MenuAuthorisations = ImageSource.FromResource("IxviRa.Images.Revamp.icon_authorisations.png");
            MenuBookshelf = ImageSource.FromResource("IxviRa.Images.Revamp.icon_bookshelf.png");
            MenuCerts = ImageSource.FromResource("IxviRa.Images.Revamp.icon_certificates.png");
            MenuCourses = ImageSource.FromResource("IxviRa.Images.Revamp.icon_courses.png");
            MenuEvents = ImageSource.FromResource("IxviRa.Images.Revamp.icon_events.png");
            MenuMessages = ImageSource.FromResource("IxviRa.Images.Revamp.icon_messages.png");
            MenuNews = ImageSource.FromResource("IxviRa.Images.Revamp.icon_news.png");
            MenuSocial = ImageSource.FromResource("IxviRa.Images.Revamp.icon_sociallearning.png");
            MenuStats = ImageSource.FromResource("IxviRa.Images.Revamp.icon_stats.png");
            MenuSurvey = ImageSource.FromResource("IxviRa.Images.Revamp.icon_surveys.png");
            // Quiz reuses the courses icon and Training reuses the surveys icon.
            MenuQuiz = ImageSource.FromResource("IxviRa.Images.Revamp.icon_courses.png");
            MenuVideos = ImageSource.FromResource("IxviRa.Images.Revamp.icon_videos.png");
            MenuUserProfile = ImageSource.FromResource("IxviRa.Images.Revamp.icon_profile.png");
            MenuTraining = ImageSource.FromResource("IxviRa.Images.Revamp.icon_surveys.png");
            MenuEventTrainer = ImageSource.FromResource("IxviRa.Images.Revamp.icon_trainer.png");

            // Both trainer day windows are 60, so the future and past ranges are the same length.
            EventsShowDate24hr = true;
            EventTrainerFutureDays = 60;
            EventTrainerPastDays = 60;

            // MenuGridBG is not assigned in this constructor, so this takes the value inherited
            // from Options; Color is a struct, so a later change to MenuGridBG would not carry
            // over to BehindTileBackground.
            BehindTileBackground = MenuGridBG;

            // Stats reads these two flags: ShowNavBarMenu for whether its navigation bar shows and
            // ShowNavbarButtons for whether its back button shows.
            ShowNavBarMenu = true;
            ShowNavbarButtons = true;


            // Created last so the menu sees every option set above; App.Launch later adds the
            // "launch" action to it.
            MenuData = new MainMenuV2(this, true);
        }
    }
}
