/*
 * Builds the app's branded settings and menu, then drives start-up and resume. App's constructor
 * calls Launch, which makes a fresh Settings and a login page, and shows either the login page or
 * a first page for users with no saved account. A successful login pushes a modal NavCtr built
 * around a new DataManager from the login event data. OnSleep records the time and clears saved
 * push keys; OnResume either relaunches or hands push info to the DataManager of the menu on the
 * front page. NavContainer wraps a Menu in a navigation page and tidies up pages as they are
 * popped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Shell.Menu;
using FFImageLoading.Svg.Forms;

namespace TeltaNor
{
    public class Settings : Bravatec.Xamarin.Shell.Options
    {
        /// <summary>
        /// Sets theme, text, images and footer data on the base options first, then builds the menu
        /// from this instance, so the order of the sections below matters.
        /// </summary>
        public Settings() : base()
        {
            ApplicationId = 16;
            Bravatec.Xamarin.Forms.Options.ApplicationKey = "YOUR-APPLICATION-KEY";
            VersionLabelText = "Version 2.0.7";
            LoginPageType = typeof(Settings);
                   
            BrandingId = 25;
            BrandingName = "Bribevik";

            SmallTextSize = 12;
            PrimaryTextSize = 13;
            SecondaryTextSize = 14;
            LargeTextSize = 16;
            MenuTextSize = 11;

            DarkGrey = Color.FromHex("494949");

            // Maps a page term to the title shown for it, so the Checklists page is titled
            // Authorisations.
            PageTitles = new Dictionary<string, string>()
            {
                {"Checklists", "Authorisations"},
                {"Inbox", "Messages"},
                {"Library", "Bookshelf"}
            };

            UserTitles = new Dictionary<string, string>()
            {
                { "MY CHECKLISTS", "My Authorisations"}
            };

            StaffTitles = new Dictionary<string, string>()
            {
                { "STAFF CHECKLISTS", "Staff Authorisations"}
            };

            LoginPageBackground = Color.FromHex("FFFFFF");
            LoginLogoImageSource = ImageSource.FromResource("TeltaNor.Images.Revamp.main_logo.png");
            LandingHeaderBanner = ImageSource.FromResource("TeltaNor.Images.Revamp.image_header.png");
            LandingHeaderLogo = SvgImageSource.FromResource("TeltaNor.Images.Revamp.public_image_logo.svg");

            ButtonBackground = Color.FromHex("ED9D06");

            PrimaryAppColour = Color.FromHex("ED9D06");
            Primary = Color.FromHex("ED9D06");
            // Color is a struct, so this copies whatever MenuGridBG holds at this moment; a later
            // change to MenuGridBG does not reach BehindTileBackground.
            BehindTileBackground = MenuGridBG;
            Secondary = Color.FromHex("4D4D4D");
            NavBarBackground = Color.FromHex("4D4D4D");
            NavBarText = Color.White;
            SideMenuHeaderBackground = Color.FromHex("FFFFFF");
            CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/AppSliderLogo.png";

            ActivityIndicatorColor = Color.Black;

            SvgFooterActivitySelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_activity_selected.svg");
            SvgFooterActivityUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_activity.svg");
            SvgFooterBookshelfSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_bookshelf_selected.svg");
            SvgFooterCoursesSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_courses_selected.svg");
            SvgFooterFeatureSelectedsUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_features_selected.svg");
            SvgFooterHomeSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_home_selected.svg");
            SvgFooterProfileSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_profile_selected.svg");
            SvgFooterSignInSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_signin_selected.svg");
            SvgFooterStatsSelectedUrl = FFImageLoading.Svg.Forms.SvgImageSource.FromFile("nav_stats_selected.svg");

            AlternativeColorTextDarkBG = Color.Black;

            LandingResourceCategoryId = 36516;

            // The Library entry is paired with Bookshelf, matching the PageTitles mapping above.
            kvp_FooterItems = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Home", "Home"),
                new KeyValuePair<string, string>("Courses", "Courses"),
                new KeyValuePair<string, string>("Library", "Bookshelf"),
                new KeyValuePair<string, string>("Stats", "Stats"),
                new KeyValuePair<string, string>("Activity", "Activity")
            };

            // Reads the selected SVG sources assigned just above, so this must stay after them;
            // the unselected sources other than Activity are whatever the base class holds at this
            // point.
            l_FooterIcons = new List<FooterIcons> {
                new FooterIcons { FooterTerm = "Home", UnselectedLocalSource = SvgFooterHomeUrl, LocalSource = SvgFooterHomeSelectedUrl },
                new FooterIcons { FooterTerm = "Courses", UnselectedLocalSource = SvgFooterCoursesUrl, LocalSource = SvgFooterCoursesSelectedUrl   },
                new FooterIcons { FooterTerm = "Library", UnselectedLocalSource = SvgFooterBookshelfUrl, LocalSource = SvgFooterBookshelfSelectedUrl   },
                new FooterIcons { FooterTerm = "Stats", UnselectedLocalSource = SvgFooterStatsUrl, LocalSource = SvgFooterStatsSelectedUrl   },
                new FooterIcons { FooterTerm = "Activity", UnselectedLocalSource = SvgFooterActivityUrl, LocalSource = SvgFooterActivitySelectedUrl   },
            };

            MenuAppraisals = ImageSource.FromResource("TeltaNor.Images.Revamp.Appraisals.png");
            MenuAuthorisations = ImageSource.FromResource("TeltaNor.Images.Revamp.authorisations.png");
            MenuBookshelf = ImageSource.FromResource("TeltaNor.Images.Revamp.bookshelf.png");
            MenuCerts = ImageSource.FromResource("TeltaNor.Images.Revamp.certificates.png");
            MenuCoffeeChats = ImageSource.FromResource("TeltaNor.Images.Revamp.coffeechats.png");
            MenuCourses = ImageSource.FromResource("TeltaNor.Images.Revamp.courses.png");
            MenuEvents = ImageSource.FromResource("TeltaNor.Images.Revamp.events.png");
            MenuMessages = ImageSource.FromResource("TeltaNor.Images.Revamp.messages.png");
            MenuNews = ImageSource.FromResource("TeltaNor.Images.Revamp.news.png");
            MenuCareerPathway = ImageSource.FromResource("TeltaNor.Images.Revamp.pathway.png");
            MenuUserProfile = ImageSource.FromResource("TeltaNor.Images.Revamp.profile.png");
            MenuQuiz = ImageSource.FromResource("TeltaNor.Images.Revamp.quiz.png");
            MenuSocial = ImageSource.FromResource("TeltaNor.Images.Revamp.sociallearning.png");
            MenuStats = ImageSource.FromResource("TeltaNor.Images.Revamp.stats.png");
            MenuSurvey = ImageSource.FromResource("TeltaNor.Images.Revamp.Surveys.png");

            // Created only after every asset and colour above is set, because it is handed this
            // partly built instance.
            MainMenuV2 menuData = new MainMenuV2(this, true);
            this.MenuData = menuData;

            // Clears every default tile and navigation item so that only the tiles added below
            // remain.
            menuData.Tiles.RemoveAll(r => true);

            menuData._menuNavigationItems.RemoveAll(r => true);

            // Each AddToSideBarPanel call gets menuData and returns a tile; the tiles are added in
            // this list order, with a blank entry before the Account, Help and Log Out items.
            menuData.Tiles.AddRange(
                new List<Bravatec.Xamarin.Forms.Menu.MenuTile> {
                    MainMenuV2.AddToSideBarPanel(menuData,"User Profile", MenuUserProfile, 438, null, true, SvgMenuUserProfile, ProfileDescription ),
                    MainMenuV2.AddToSideBarPanel(menuData, "News", MenuNews, 432, null, true, SvgMenuNews, NewsDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Library", MenuBookshelf, 431, null, true, SvgMenuBookshelf, BookshelfDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Stats", MenuStats, 429, null, true, SvgMenuStats, StatsDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Courses", MenuCourses, 427, null, true, SvgMenuCourses, CoursesDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Certificates", MenuCerts, 437, null, true, SvgMenuCerts, CertificatesDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Inbox", MenuMessages, 428, null, true, SvgMenuMessages, MessagesDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "Checklists", MenuAuthorisations, 436, null, true, SvgMenuAuthorisations, AuthorisationsDescription),
                    MainMenuV2.AddToSideBarPanel(menuData, "", "", null, null, false, null, ""),
                    MainMenuV2.AddToSideBarPanel(menuData, "Account", MenuAccounts, null, null, false, SvgMenuAccounts, ""),
                    MainMenuV2.AddToSideBarPanel(menuData, "Help", MenuVacancy, null, null, false, SvgMenuHelp, ""),
                    MainMenuV2.AddToSideBarPanel(menuData, "Log Out", MenuVacancy, null, null, false, SvgMenuLogOut, "")
                });
        }
    }

    public class NavContainer : Xamarin.Forms.NavigationPage
    {

        internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;

        /// <summary>
        /// The inner NavigationPage, not this instance, becomes the application's main page.
        /// </summary>
        public NavContainer(Bravatec.Xamarin.Shell.DataManager dataManager)
        {

            Bravatec.Xamarin.Shell.Options options = dataManager.Options;

            m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);
            NavigationPage MainPage = new NavigationPage(m_Menu);

            MainPage.BarBackgroundColor = options.NavBarBackground;
            MainPage.BarTextColor = options.NavBarText;

            Xamarin.Forms.Application.Current.MainPage = MainPage;
            GC.Collect();

            // Forces a garbage collection after each push, as the constructor does after
            // installing the page.
            MainPage.Pushed += (object sender, NavigationEventArgs e) => { GC.Collect(); };

            MainPage.Popped += (object sender, NavigationEventArgs e) =>
            {
                // A popped video player is disposed so its resources go when the user leaves it.
                if (e.Page is Bravatec.Xamarin.Shell.VideoPlayer)
                {
                    (e.Page as Bravatec.Xamarin.Shell.VideoPlayer).Dispose();
                }
                // Popped runs once the viewer has left the stack, so for a stack of Menu, Courses,
                // CourseViewer the search finds that Courses page and refreshes its products; with
                // no Courses page nothing is called.
                if (e.Page is Bravatec.Xamarin.Shell.CourseViewer)
                {
                    var coursesPage = MainPage.Navigation.NavigationStack.Where(w => w is Bravatec.Xamarin.Shell.Courses).Cast<Bravatec.Xamarin.Shell.Courses>().LastOrDefault();
                    if (coursesPage != null)
                    {
                        coursesPage.GetValidCombinedProducts();
                    }
                }

                GC.Collect();
            };
        }
    }

    public class App : Application
    {
        /// <summary>
        /// Stays DateTime.MinValue until the first OnSleep, so a resume with no sleep before it
        /// counts as a very long sleep and relaunches.
        /// </summary>
        DateTime dt_Sleep;
        public App()
        {
            Launch();
        }

        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
            // Recorded before the keys are cleared; OnResume measures time asleep from this value.
            dt_Sleep = DateTime.Now;

            // Clears four push-notification keys in the settings manager each time the app goes to
            // sleep.
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
        }

        protected override void OnResume()
        {
            // Example: a sleep at 10:00 and a resume at 10:56 give 56 minutes, which is over 55
            // and relaunches; exactly 55 minutes does not.
            TimeSpan timeAsleep = DateTime.Now - dt_Sleep;

            if (timeAsleep.TotalMinutes > 55)
            {
                // Relaunching replaces MainPage with a new login flow, discarding the current
                // navigation stack.
                Launch();
            }
            else if (MainPage != null)
            {
                // The main page is the one in front (NavCtr takes its place once pushed), and only
                // a NavContainer or NavCtr there carries a menu. Any other page leaves m_Menu null
                // and skips push handling.
                Page mainPage = MainPage;

                Bravatec.Xamarin.Forms.Menu.Menu m_Menu = null;

                if (mainPage is NavContainer)
                {
                    m_Menu = (mainPage as NavContainer).m_Menu;
                }
                else if (mainPage is Bravatec.Xamarin.Shell.NavCtr)
                {
                    m_Menu = (mainPage as Bravatec.Xamarin.Shell.NavCtr).m_Menu;
                }

                if (m_Menu != null)
                {
                    (Bravatec.Xamarin.Forms.Menu.Menu.DataManager as Bravatec.Xamarin.Shell.DataManager).HandlePushNotificationSuppliedInfo();
                }
            }
        }

        private void Launch()
        {

            Settings settings = new Settings();

            Bravatec.Xamarin.Shell.Login l = new Bravatec.Xamarin.Shell.Login(settings);
            // The push runs on the main thread and builds a new DataManager from the session, user
            // data and user id carried by the event, plus a new DataAccess.
            l.LoginSuccessful += (sender, e) => { Device.BeginInvokeOnMainThread(() => { l.Navigation.PushModalAsync(new Bravatec.Xamarin.Shell.NavCtr(new Bravatec.Xamarin.Shell.DataManager(e.SessionId, settings, e.MultiUserInfo, e.SingleUserInfo, e.User_Id, new Bravatec.Xamarin.Forms.DataAccess()))); }); };
            Page FirstPage = l;
            // With a saved account the login page is shown directly; otherwise InitalPage is
            // created through its parameterless constructor, or a Landing page wrapping the login
            // page is used when InitalPage is null.
            if (Bravatec.Xamarin.Shell.Login.HasAccountSaved() == false)
            {
                FirstPage = settings.InitalPage != null ? (Page)(Activator.CreateInstance(settings.InitalPage)) : new Bravatec.Xamarin.Shell.Landing(l);
            }

            // Wrapping the first page gives it a navigation bar coloured from the same settings
            // instance.
            MainPage = new Xamarin.Forms.NavigationPage(FirstPage);

            (MainPage as NavigationPage).BarBackgroundColor = settings.NavBarBackground;
            (MainPage as NavigationPage).BarTextColor = settings.NavBarText;



            // Ensures the Actions dictionary exists before it is looked up or written.
            if (settings.MenuData.Actions == null)
            {
                settings.MenuData.Actions = new Dictionary<string, Action>();
            }

            // Dictionary.Add throws on a duplicate key, so the action is added only when it is not
            // already present.
            if (settings.MenuData.Actions.ContainsKey("launch"))
            {
                return;
            }

            // Registers Launch under "launch" so code holding this menu data can restart the flow
            // with a fresh Settings.
            settings.MenuData.Actions.Add("launch", () => Launch());
        }
    }
}
