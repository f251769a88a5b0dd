/*
 * Supplies the app's branding and layout options by assigning them in the constructor of an
 * options subclass. These cover page and section titles, colours, logo and banner images, footer
 * icons, feature tiles and the main menu data. The menu type is chosen from the page currently on
 * top of the application's navigation, and MainMenuV2 is used when that choice throws.
 * NavContainer builds the signed-in menu page from a data manager's options and installs it as the
 * application's main page. It then reacts to pages leaving that stack by disposing video players
 * and refreshing the course list under a closed course viewer.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell;
using System.Linq;

namespace ralsavel
{
	public class Settings : Bravatec.Xamarin.Shell.Options
	{
        /// <summary>
        /// Returns the top page of the main page's navigation stack. When that stack is empty it
        /// returns the main page itself, and it returns null when there is no main page or it has
        /// no navigation.
        /// </summary>
        public Page CurrentPage
        {
            get
            {
                Page p = Xamarin.Forms.Application.Current.MainPage;
                if (p == null || p.Navigation == null)
                    return null;
                if (p.Navigation.NavigationStack == null || p.Navigation.NavigationStack.Count == 0)
                    return p;
                return p.Navigation.NavigationStack.LastOrDefault();
            }
        }

        /// <summary>
        /// The base constructor runs first, so each assignment here replaces whatever value it gave
        /// the same property.
        /// </summary>
        public Settings() : base()
		{
			Bravatec.Xamarin.Forms.Options.ApplicationKey = "00000000-0000-0000-0000-000000000000";
			this.BrandingName = "Example Dining";
			this.ApplicationId = 1194;
			// Each entry maps a built-in section key to the title shown for it, so for example the
			// Checklists section is labelled Sign Offs.
			this.PageTitles = new Dictionary<string, string>(){
				{ "Courses","My e-Courses" },
				{ "Stats","My Success" },
				{ "Checklists","Sign Offs" },
				{ "Events","Training Calendar" },
				{ "Certificates","e-Course Certificates" }
			};
			this.StatsTitles = new Dictionary<string, string>(){
				{"My Stats", "My Success" }
			};
			this.UserTitles = new Dictionary<string, string>(){
				{"MY CHECKLISTS", "My Sign Offs" }
			};
			this.StaffTitles = new Dictionary<string, string>(){
				{"STAFF CHECKLISTS", "Staff Sign Offs" }
			};
			this.LoginPageType = typeof(Settings);
			this.LoginPageBackground = Xamarin.Forms.Color.FromHex("FFFFFF");
			this.LoginLogoImageSource = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.nav.png");
			this.LandingHeaderBanner = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.public.png");
			this.LandingHeaderLogo = SvgImageSource.FromResource("ralsavel.Images.public.svg");
            this.ButtonText = Xamarin.Forms.Color.White;
            this.ButtonBackground = Xamarin.Forms.Color.FromHex("E49325");
			this.PrimaryAppColour = Xamarin.Forms.Color.FromHex("E49325");
            this.Primary = Xamarin.Forms.Color.FromHex("E49325");
            this.Secondary = Xamarin.Forms.Color.FromHex("7598A2");
            this.CertsTitle = "Certificates";
			this.MenuBackgroundImage = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.public.png");
            this.NavBarBackground = Xamarin.Forms.Color.FromHex("9CD7CE");
            this.NavBarText = Xamarin.Forms.Color.White;
            this.SideMenuHeaderBackground = Xamarin.Forms.Color.FromHex("FFFFFF");
			this.CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/SliderLogo.png";
			// The footer icon list built further down reads these properties, so they have to be
			// assigned before that list is created.
			this.SvgFooterHomeUrl = SvgImageSource.FromFile("home1.svg");
			this.SvgFooterProfileUrl = SvgImageSource.FromFile("profile1.svg");
			this.SvgFooterCoursesUrl = SvgImageSource.FromFile("courses1.svg");
			this.SvgFooterSignInUrl = SvgImageSource.FromFile("signin1.svg");
			this.SvgFooterFeaturesUrl = SvgImageSource.FromFile("features1.svg");
			this.SvgFooterStatsUrl = SvgImageSource.FromFile("stats1.svg");
			this.SvgFooterBookshelfUrl = SvgImageSource.FromFile("bookshelf1.svg");
			this.SvgFooterActivityUrl = SvgImageSource.FromFile("activity1.svg");
			this.SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("home2.svg");
			this.SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("profile2.svg");
			this.SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("courses2.svg");
			this.SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("signin2.svg");
			this.SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("features2.svg");
			this.SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("stats2.svg");
			this.SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("bookshelf2.svg");
			this.SvgFooterActivitySelectedUrl = SvgImageSource.FromFile("activity2.svg");
			this.ShowCampusTileGradient = false;

			// Each tile's Description is read from its description property once, at this point,
			// so it keeps whatever value that property holds now; assigning the property later
			// does not change the tile.
			this.kvp_Features = new List<Bravatec.Xamarin.Forms.Features>()
			{
				{ new Bravatec.Xamarin.Forms.Features(){ Name="e-Courses", Description=this.CoursesDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_courses.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Library", Description=this.BookshelfDescription, img_Source= Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_library.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="My Success", Description=this.StatsDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_mysuccess.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Sign Offs", Description=this.AuthorisationsDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_signoffs.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Training Calendar", Description=this.EventsDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_trainingcalendar.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Inbox", Description=this.MessagesDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_inbox.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Surveys", Description=this.SurveysDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_surveys.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="Coffee Chats", Description=this.CoffeeChatsDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_coffeechats.jpg") } },
				{ new Bravatec.Xamarin.Forms.Features(){ Name="e-Course Certificates", Description=this.CertificatesDescription, img_Source = Xamarin.Forms.ImageSource.FromResource("ralsavel.Images.tile_ecerts.jpg") } }
            };

			// Footer keys and icon FooterTerm values are paired by name: Home, Search, Activity
			// and Profile each appear in both lists, so a new footer item needs an icon with the
			// same term.
			this.kvp_FooterItems = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
			this.kvp_FooterItems.Add(new System.Collections.Generic.KeyValuePair<string, string>("Home", "Home"));
			this.kvp_FooterItems.Add(new System.Collections.Generic.KeyValuePair<string, string>("Search", "Search"));
			this.kvp_FooterItems.Add(new System.Collections.Generic.KeyValuePair<string, string>("Activity", "Activity"));
			this.kvp_FooterItems.Add(new System.Collections.Generic.KeyValuePair<string, string>("Profile", "Profile"));
			this.l_FooterIcons = new System.Collections.Generic.List<FooterIcons>();
            this.l_FooterIcons.Add(new FooterIcons() { FooterTerm = "Home", LocalSource = SvgFooterHomeSelectedUrl, UnselectedLocalSource = SvgFooterHomeUrl });
            // No Search footer properties are set in this constructor, so its selected and
            // unselected icons load straight from files.
            this.l_FooterIcons.Add(new FooterIcons() { FooterTerm = "Search", LocalSource = SvgImageSource.FromFile("search2.svg"), UnselectedLocalSource = SvgImageSource.FromFile("search1.svg")  });
			this.l_FooterIcons.Add(new FooterIcons() { FooterTerm = "Activity", LocalSource = SvgFooterActivitySelectedUrl, UnselectedLocalSource = SvgFooterActivityUrl });
			this.l_FooterIcons.Add(new FooterIcons() { FooterTerm = "Profile", LocalSource = SvgFooterProfileSelectedUrl, UnselectedLocalSource = SvgFooterProfileUrl});

			try
			{
				// When Launch builds the first Settings, the application may have no main page
				// yet, so CurrentPage can be null here.
				Type t = this.SelectMainMenu(this.CurrentPage, this, true);
				if (t == typeof(Bravatec.Xamarin.Shell.Menu.MainMenuV3))
				{
					this.MenuData = new Bravatec.Xamarin.Shell.Menu.MainMenuV3(this, true);
				}
				else
				{
					// Any other type is created through a constructor taking this options object
					// and true. A missing constructor, a failed cast or an exception inside
					// SelectMainMenu all land in the catch below.
					this.MenuData = (Bravatec.Xamarin.Shell.Menu.BaseMenuData)Activator.CreateInstance(t, this, true);
				}
			}
			catch (Exception)
			{
				// A failure anywhere in the menu choice above is swallowed, and MainMenuV2 is
				// built with the same arguments instead.
				this.MenuData = new Bravatec.Xamarin.Shell.Menu.MainMenuV2(this, true);
			}
		}
	}

    public class NavContainer : NavigationPage
    {
        /// <summary>
        /// Internal so that App.OnResume can reach the menu when deciding whether to pass on
        /// push-notification info.
        /// </summary>
        internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;
        public NavContainer(DataManager dataManager) : base()
        {
            Bravatec.Xamarin.Shell.Options options = dataManager.Options;
            m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);
            NavigationPage mainPage = new NavigationPage(m_Menu) { BarBackgroundColor = options.NavBarBackground, BarTextColor = options.NavBarText };
            // The new NavigationPage holding the menu, not this NavContainer, becomes the
            // application's main page and replaces whatever page was there.
            Xamarin.Forms.Application.Current.MainPage = mainPage;
            // A full garbage collection is forced right after the old main page is replaced, and
            // again after every push and pop on the new stack.
            System.GC.Collect();

            mainPage.Pushed += (sender, e) =>
            {
                System.GC.Collect();
            };
            mainPage.Popped += (sender, e) =>
            {
                // A popped video player is disposed as soon as it leaves the stack.
                if (e.Page is VideoPlayer)
                {
                    ((VideoPlayer)e.Page).Dispose();
                }
                if (e.Page is CourseViewer)
                {
                    // When a course viewer closes, the top-most Courses page left on the stack
                    // refreshes its products. For example, the stack Menu, Courses, CourseViewer
                    // becomes Menu, Courses and that Courses page is refreshed, while a stack with
                    // no Courses page skips the call.
                    Courses c = (from w in mainPage.Navigation.NavigationStack where w is Courses select (w as Courses)).LastOrDefault();
                    if (c != null) { c.GetValidCombinedProducts(); }
                }
                System.GC.Collect();
            };
        }

    }
}
