/*
 * Fills the shell's shared options with this app's branding: colours, fonts, resource images,
 * footer items and icons, and finally the main menu data. CurrentPage reports the page at the top
 * of the application's navigation stack. The constructor passes that page to the menu selection,
 * so the chosen menu type can depend on where the app currently is. App's Launch creates one
 * instance per launch and hands it to the login page.
 */
using System;
using Bravatec.Xamarin.Shell;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Shell.Menu;
using FFImageLoading.Svg.Forms;

namespace PrireLin
{
    /// <summary>
    /// Branding and layout options for this app, passed to the Bravatec shell's login and menu.
    /// </summary>
    public class Settings : Bravatec.Xamarin.Shell.Options
    {
        /// <summary>
        /// Returns null when there is no main page or it has no navigation, the main page itself
        /// when its stack is empty, and otherwise the top page of its stack.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                var curr = Xamarin.Forms.Application.Current.MainPage;
                if (curr == null || curr.Navigation == null)
                    return null;
                else if (curr.Navigation.NavigationStack == null || curr.Navigation.NavigationStack.Count == 0)
                    return curr;
                else
                    return curr.Navigation.NavigationStack.LastOrDefault();
            }
        }

        public Settings()
        {
            ApplicationKey = "YOUR-APPLICATION-KEY";
            BrandingName = "Brunning & Price";
            ApplicationId = 0;
            PageTitles = new Dictionary<string, string>();

            LoginPageType = typeof(Settings);
            LoginPageBackground = Xamarin.Forms.Color.FromHex("FFFFFF");
            LoginLogoImageSource = ImageSource.FromResource("PrireLin.Images.logo.png");

            LandingHeaderBanner = ImageSource.FromResource("PrireLin.Images.public.png");
            LandingHeaderLogo = SvgImageSource.FromResource("PrireLin.Images.public.svg");

            ButtonText = Color.White;
            ButtonBackground = Color.FromHex("475F4E");

            PrimaryAppColour = Color.FromHex("475F4E");

            Primary = Color.FromHex("475F4E");
            Secondary = Color.FromHex("20083F");

            // iOS takes the font's registered name, while other platforms take the font file name
            // followed by a hash and the family name.
            CampusChannelFont = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "LibreBaskerville-Bold" : "LibreBaskerville-Bold.ttf#LibreBaskerville-Bold";
            CampusTileFont = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "LibreBaskerville-Regular" : "LibreBaskerville-Regular.ttf#LibreBaskerville-Regular";
            MenuBackgroundImage = ImageSource.FromResource("PrireLin.Images.campus.jpg");

            NavBarBackground = Color.FromHex("475F4E");
            NavBarText = Color.White;
            SideMenuHeaderBackground = Color.FromHex("FFFFFF");

            CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/AppLogo.png";
            SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("home2.svg");
            SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("profile2.svg");
            SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("courses2.svg");
            SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("signin2.svg");
            SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("features2.svg");
            SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("stats2.svg");
            SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("bookshelf2.svg");
            SvgFooterActivitySelectedUrl = SvgImageSource.FromFile("activity2.svg");

            // Each footer entry pairs a term with its display text; the icon list below uses the
            // same four terms in the same order.
            List<KeyValuePair<string, string>> items = new List<KeyValuePair<string, string>>();
            items.Add(new KeyValuePair<string, string>("Home", "Home"));
            items.Add(new KeyValuePair<string, string>("Search", "Search"));
            items.Add(new KeyValuePair<string, string>("Activity", "Activity"));
            items.Add(new KeyValuePair<string, string>("Profile", "Profile"));
            kvp_FooterItems = items;

            List<FooterIcons> icons = new List<FooterIcons>();
            // Home, Activity and Profile reuse the selected sources set above and read the
            // inherited unselected properties as they stand at this point, while Search loads both
            // of its files directly.
            icons.Add(new FooterIcons { FooterTerm = "Home", LocalSource = SvgFooterHomeSelectedUrl, UnselectedLocalSource = SvgFooterHomeUrl });
            icons.Add(new FooterIcons { FooterTerm = "Search", LocalSource = SvgImageSource.FromFile("search2.svg"), UnselectedLocalSource = SvgImageSource.FromFile("search1.svg") });
            icons.Add(new FooterIcons { FooterTerm = "Activity", LocalSource = SvgFooterActivitySelectedUrl, UnselectedLocalSource = SvgFooterActivityUrl });
            icons.Add(new FooterIcons { FooterTerm = "Profile", LocalSource = SvgFooterProfileSelectedUrl, UnselectedLocalSource = SvgFooterProfileUrl });
            l_FooterIcons = icons;

            MenuAppraisals = ImageSource.FromResource("PrireLin.Images.appraisals.png");
            MenuAuthorisations = ImageSource.FromResource("PrireLin.Images.auths.png");
            MenuBookshelf = ImageSource.FromResource("PrireLin.Images.bookshelf.png");
            MenuCerts = ImageSource.FromResource("PrireLin.Images.certificates.png");
            MenuCoffeeChats = ImageSource.FromResource("PrireLin.Images.coffeechats.png");
            MenuCourses = ImageSource.FromResource("PrireLin.Images.courses.png");
            MenuEvents = ImageSource.FromResource("PrireLin.Images.events.png");
            MenuMessages = ImageSource.FromResource("PrireLin.Images.messages.png");
            MenuNews = ImageSource.FromResource("PrireLin.Images.news.png");
            MenuCareerPathway = ImageSource.FromResource("PrireLin.Images.pathway.png");
            MenuUserProfile = ImageSource.FromResource("PrireLin.Images.profile.png");
            MenuQuiz = ImageSource.FromResource("PrireLin.Images.quiz.png");
            MenuSocial = ImageSource.FromResource("PrireLin.Images.sociallearning.png");
            MenuStats = ImageSource.FromResource("PrireLin.Images.stats.png");
            MenuSurvey = ImageSource.FromResource("PrireLin.Images.surveys.png");

            // The menu is built last, so every option assigned above is already set on this
            // instance when it is passed to the menu constructor.
            try
            {
                // When App's Launch creates this at first start, MainPage is not yet assigned, so
                // CurrentPage is null here; on a relaunch after a long sleep it is the top page of
                // the old stack.
                var menuType = SelectMainMenu(CurrentPage, this, true);
                // The chosen type must have a constructor that accepts these options and a bool,
                // since it is invoked with this instance and true.
                MenuData = (BaseMenuData)Activator.CreateInstance(menuType, new object[] { this, true });
            }
            catch (Exception)
            {
                // Any failure in selecting or constructing the menu type, including a type without
                // that constructor, falls back to MainMenuV2 with the same arguments.
                MenuData = new Bravatec.Xamarin.Shell.Menu.MainMenuV2(this, true);
            }
        }
    }
}
