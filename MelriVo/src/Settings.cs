/*
 * Configures the app's shell options in the constructor. Identity, branding, page titles, colours,
 * images and footer icons are assigned first. A MainMenuV2 is then built from this instance and
 * stored as MenuData. The constructor then prunes sidebar navigation entries for four tile tokens
 * and adds custom tiles, each with a fresh handler list holding one click action: push a Bookshelf
 * or BenefitsMenu page, open a web address, or run a sign-on lookup. Handlers read
 * DataManagerShell and MenuData only when clicked, and OpenPathwayPage is the fallback for the
 * sign-on tile.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Shell.Menu;
using FFImageLoading.Svg.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Menu = Bravatec.Xamarin.Forms.Menu.Menu;

namespace MelriVo
{
    /// <summary>
    /// All configuration happens by setting inherited Options properties in the constructor, so the
    /// order of assignments matters wherever one value copies another.
    /// </summary>
    public class Settings : Bravatec.Xamarin.Shell.Options
    {
        /// <summary>
        /// Cached service instance, filled on the first read of SettingsManager.
        /// </summary>
        ISettingsManager _settingsManager;

        Bravatec.Xamarin.Shell.DataManager DataManagerShell
        {
            // Casts the static Menu.DataManager to the shell DataManager, which throws
            // InvalidCastException if it holds another type. Because it is read only inside click
            // handlers, that cast happens at click time, not during construction.
            get { return (Bravatec.Xamarin.Shell.DataManager)Menu.DataManager; }
        }

        // ========================================================================
        // = Properties
        // ========================================================================

        public ISettingsManager SettingsManager
        {
            // Resolves ISettingsManager through DependencyService on first access and caches it.
            // If resolution yields null, nothing is cached and the next access tries again.
            get { return _settingsManager == null ? _settingsManager = DependencyService.Get<ISettingsManager>() : _settingsManager; }
        }

        // ========================================================================

        public Settings() : base()
        {
            this.ApplicationId = 1167;
            Bravatec.Xamarin.Forms.Options.ApplicationKey = "YOUR_APPLICATION_KEY";
            this.VersionLabelText = "Version 1.0.1";
            this.LoginPageType = typeof(Settings);

            // = Branding
            this.BrandingName = "melrivo";
            this.RegularGenericConfig = true;
            this.BrandingId = 602;
            this.LandingResourceCategoryId = 30265;

            // Page title optional
            this.PageTitles = new Dictionary<string, string> {
                { "Vacancies", "Employee Benefits" },
                { "Quiz", "Quiz Box" },
                { "Library", "Bookshelf" },
                { "Inbox", "Messages" },
                { "Checklists", "Authorisations" },
            };

            // = Selected Color/Theme
            this.AppPageBackgroundColor = Color.FromHex("242424");            // settings
            this.PageBackground = Color.FromHex("242424");                    // settings
            this.LandingPageLoginTextColor = Color.FromHex("959595");         // settings
            this.MenuFooterColour = Color.FromHex("191919");                 // settings
            this.MenuTitlesSecondaryColor = Color.FromHex("7A7A7A");         // tiles in menu
            this.MenuTilesTitleColour = Color.White;                           // settings
            this.MenuTilesDescColour = Color.White;                            // settings
            this.MenuGridBG = Color.FromHex("191919");                        // settings (used in menu)
            // Copies the value assigned just above, so this line must stay after MenuGridBG is
            // set. Color is a struct, so a later change to MenuGridBG will not carry over here.
            this.BehindTileBackground = this.MenuGridBG;                    // settings
            this.DarkGrey = Color.FromHex("808080");                        // header text in courses list (day/month)

            // = Images
            this.LoginLogoImageSource = ImageSource.FromResource("MelriVo.Images.menu_logo.png");                                 // settings
            this.LandingHeaderBanner = ImageSource.FromResource("MelriVo.Images.image_header.jpg");                               // settings
            this.LandingHeaderLogo = SvgImageSource.FromResource("MelriVo.Images.public_logo.svg");    // settings
            
            this.ButtonBackground = Color.FromHex("959595");                                    // settings
            this.PrimaryAppColour = Color.FromHex("959595");                                    // settings
            this.Primary = Color.FromHex("959595");                                             // settings
            this.LoginPageBackground = Color.FromHex("FFFFFF");                                 // settings
            this.DarkText = Color.Black;                                                        // used in courses list
            this.FooterUnselectedColour = Color.White;                                          // gets used in creating main_page 
            // Takes Secondary as it stands at this point. Secondary is not assigned in this
            // constructor, so the inherited value is used.
            this.ActivityIndicatorColor = this.Secondary;
            this.AlternativeColorTextDarkBG = Color.White;
            this.AlternativeTextOnDarkBackground = Color.White;
            this.ShowConnectionPopUp = false;
            this.CDNMenuContainerHeaderImage = "https://az742161.vo.msecnd.net/genericforumicons/brand_logo.png";


            // = SVGS
            this.SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("nav_home_selected.svg");                // settings
            this.SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("nav_profile_selected.svg");          // settings
            this.SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("nav_courses_selected.svg");          // settings
            this.SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("nav_signin_selected.svg");            // settings
            this.SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("nav_features_selected.svg");       // settings
            this.SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("nav_stats_selected.svg");              // settings
            this.SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("nav_bookshelf_selected.svg");      // settings
            // Pairs each footer key with the label shown for it. The Library key is labelled
            // Bookshelf, matching the Library entry in PageTitles.
            this.kvp_FooterItems = new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string, string>("Home", "Home"),
                new KeyValuePair<string, string>("Courses", "Courses"),
                new KeyValuePair<string, string>("Library", "Bookshelf"),
                new KeyValuePair<string, string>("Stats", "Stats"),
                new KeyValuePair<string, string>("Profile", "Profile"),
            };

            // Each footer term gets the selected SVG assigned just above and an unselected SVG
            // from an inherited property not set here. The terms match the keys in
            // kvp_FooterItems, one icon entry per footer item.
            this.l_FooterIcons = new List<FooterIcons>() {

                new FooterIcons() { FooterTerm = "Home", LocalSource = this.SvgFooterHomeSelectedUrl, UnselectedLocalSource = this.SvgFooterHomeUrl },
                new FooterIcons(){ FooterTerm = "Courses", LocalSource = this.SvgFooterCoursesSelectedUrl, UnselectedLocalSource = this.SvgFooterCoursesUrl },
                new FooterIcons(){ FooterTerm = "Library", LocalSource = this.SvgFooterBookshelfSelectedUrl, UnselectedLocalSource = this.SvgFooterBookshelfUrl},
                new FooterIcons(){ FooterTerm = "Stats", LocalSource = this.SvgFooterStatsSelectedUrl, UnselectedLocalSource = this.SvgFooterStatsUrl },
                new FooterIcons() { FooterTerm = "Profile", LocalSource = this.SvgFooterProfileSelectedUrl, UnselectedLocalSource = this.SvgFooterProfileUrl }

            };


            this.MenuAppraisals = ImageSource.FromResource("MelriVo.Images.icon_appraisals.png");
            this.MenuAuthorisations = ImageSource.FromResource("MelriVo.Images.icon_authorisations.png");
            this.MenuBookshelf = ImageSource.FromResource("MelriVo.Images.icon_bookshelf.png");
            this.MenuCerts = ImageSource.FromResource("MelriVo.Images.icon_certificates.png");
            this.MenuCourses = ImageSource.FromResource("MelriVo.Images.icon_courses.png");
            this.MenuEvents = ImageSource.FromResource("MelriVo.Images.icon_events.png");
            this.MenuMessages = ImageSource.FromResource("MelriVo.Images.icon_messages.png");
            this.MenuNews = ImageSource.FromResource("MelriVo.Images.icon_news.png");
            this.MenuStats = ImageSource.FromResource("MelriVo.Images.icon_stats.png");
            this.MenuSurvey = ImageSource.FromResource("MelriVo.Images.icon_surveys.png");
            this.MenuUserProfile = ImageSource.FromResource("MelriVo.Images.icon_profile.png");

            this.MenuQuiz = ImageSource.FromResource("MelriVo.Images.icon_messages.png");
            this.MenuVideos = ImageSource.FromResource("MelriVo.Images.icon_events.png");


            // = Custom menu items - Building menus up for specific tiles
            this.ShowNavBarMenu = true;     // This is set to true to show the custom menu items (Library / Appraisal etc)
            this.ShowNavbarButtons = true;  // This is used to show the top right hand buttons in the nav bar - on next to set goals
            // Built only after the colours, images and footer lists above are assigned, so any of
            // these it reads from this instance already hold their final values here.
            var mainMenu = new MainMenuV2(this, true);
            this.MenuData = mainMenu;

            // The sidebar entry survives only when a hidden Events tile exists. If the Events tile
            // is visible or absent, FirstOrDefault returns null and the matching sidebar item is
            // removed; if there is no such item, nothing happens.
            if (mainMenu.Tiles.FirstOrDefault(f => f.Token == "Events" && !f.IsVisible) == null)
            {
                var sidebarItem = mainMenu._menuNavigationItems.FirstOrDefault(f => f.Token == "Events");
                if (sidebarItem != null)
                {
                    mainMenu._menuNavigationItems.Remove(sidebarItem);
                }
            }

            if (mainMenu.Tiles.FirstOrDefault(f => f.Token == "Certificates" && !f.IsVisible) == null)
            {
                var sidebarItem = mainMenu._menuNavigationItems.FirstOrDefault(f => f.Token == "Certificates");
                if (sidebarItem != null)
                {
                    mainMenu._menuNavigationItems.Remove(sidebarItem);
                }
            }

            if (mainMenu.Tiles.FirstOrDefault(f => f.Token == "Videos" && !f.IsVisible) == null)
            {
                var sidebarItem = mainMenu._menuNavigationItems.FirstOrDefault(f => f.Token == "Videos");
                if (sidebarItem != null)
                {
                    mainMenu._menuNavigationItems.Remove(sidebarItem);
                }
            }


            // Same rule applied to the User Profile token. The four pruning blocks are
            // independent, so their order does not affect the result.
            if (mainMenu.Tiles.FirstOrDefault(f => f.Token == "User Profile" && !f.IsVisible) == null)
            {
                var sidebarItem = mainMenu._menuNavigationItems.FirstOrDefault(f => f.Token == "User Profile");
                if (sidebarItem != null)
                {
                    mainMenu._menuNavigationItems.Remove(sidebarItem);
                }
            }


            // AddToSideBarPanel gets the menu, title, icon, two nulls, a true flag, an SVG and the
            // tile description, and returns the tile. Each tile is then appended to Tiles, so tile
            // order follows the order of these calls.
            var handbookTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Employee Handbook", ImageSource.FromResource("MelriVo.Images.handbook1.png"),
                    null, null, true, SvgMenuBookshelf, "Quick access to your staff handbook and life at MelriVo");
            mainMenu.Tiles.Add(handbookTile);
            // Replaces any handler list the tile came with, so the one handler added next is its
            // only click action.
            handbookTile.ButtonClickEvents = new List<EventHandler>();
            handbookTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                // FooterFocus is set before the push so it already holds this label when the
                // Bookshelf page is created. The Life at Work handler below does not set it.
                DataManagerShell.Options.FooterFocus = "Employee Handbook";
                Application.Current.MainPage.Navigation.PushAsync(new Bookshelf(DataManagerShell, 27080));
            }));

            var lifeAtWorkTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Life at Work", ImageSource.FromResource("MelriVo.Images.icon_appraisals.png"),
                   null, null, true, SvgMenuBookshelf, "Everything you need to know about working for MelriVo");
            mainMenu.Tiles.Add(lifeAtWorkTile);
            lifeAtWorkTile.ButtonClickEvents = new List<EventHandler>();
            lifeAtWorkTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                Application.Current.MainPage.Navigation.PushAsync(new BenefitsMenu(DataManagerShell, 0));
            }));

            // The newline splits the tile title over two lines, while the FooterFocus label in its
            // handler uses a space instead.
            var coronavirusTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Coronavirus\nGuidance", ImageSource.FromResource("MelriVo.Images.icon_courses.png"),
                   null, null, true, SvgMenuBookshelf, "Find all the latest MelriVo Coronavirus advice and guidance");
            mainMenu.Tiles.Add(coronavirusTile);
            coronavirusTile.ButtonClickEvents = new List<EventHandler>();
            coronavirusTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                DataManagerShell.Options.FooterFocus = "Coronavirus Guidance";
                Application.Current.MainPage.Navigation.PushAsync(new Bookshelf(DataManagerShell, 32645));
            }));

            var opportunitiesTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Current\nOpportunities", ImageSource.FromResource("MelriVo.Images.icon_events.png"),
                   null, null, true, SvgMenuBookshelf, "Check the current opportunities and vacancies at MelriVo");
            mainMenu.Tiles.Add(opportunitiesTile);
            opportunitiesTile.ButtonClickEvents = new List<EventHandler>();
            opportunitiesTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                // Opens the address outside the app rather than pushing a page, as the other web
                // tiles below also do.
                Device.OpenUri(new System.Uri("https://www.wearelanded.com/careers/melrivointernal.php"));
            }));

            var bookboonTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Bookboon", ImageSource.FromResource("MelriVo.Images.icon_bookboon.png"),
                   null, null, true, SvgMenuBookshelf, "An eLibrary including over 1000 short and effective eBooks to support you with your personal development needs");
            mainMenu.Tiles.Add(bookboonTile);
            bookboonTile.ButtonClickEvents = new List<EventHandler>();
            bookboonTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                Device.OpenUri(new System.Uri("https://melrivo.bookboon.net/?token=YOUR_BOOKBOON_TOKEN&utm_source=client-newsletter&utm_medium=intranet&utm_campaign=launch"));
            }));

            var cascadeTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Cascade", ImageSource.FromResource("MelriVo.Images.icon_profile.png"),
                  null, null, true, SvgMenuBookshelf, "View and amend yours and your teams Cascade records");
            mainMenu.Tiles.Add(cascadeTile);
            cascadeTile.ButtonClickEvents = new List<EventHandler>();
            cascadeTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                Device.OpenUri(new System.Uri(" https://melrivo.cascadecloud.co.uk/index.aspx"));
            }));

            var batonTile = MainMenuV2.AddToSideBarPanel(mainMenu, "The Baton", ImageSource.FromResource("MelriVo.Images.icon_messages.png"),
                   null, null, true, SvgMenuBookshelf, "Find news specific to Retail Operations and other helpful resources");
            mainMenu.Tiles.Add(batonTile);
            batonTile.ButtonClickEvents = new List<EventHandler>();
            batonTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                Device.OpenUri(new System.Uri("https://retail-news.example"));
            }));

            var chocolateTile = MainMenuV2.AddToSideBarPanel(mainMenu, "School of\nChocolate", ImageSource.FromResource("MelriVo.Images.icon_profile.png"),
                  null, null, true, null, "Everything you need for your journey to becoming a MelriVo Cocoa Expert");
            // Inserted at index 1 rather than appended, so this tile sits second, ahead of every
            // tile added before it except the first.
            mainMenu.Tiles.Insert(1, chocolateTile);
            chocolateTile.ButtonClickEvents = new List<EventHandler>();
            // The async lambda is wrapped in an EventHandler, so the click source does not wait
            // for it. Exceptions raised inside the try are caught below and never reach the
            // caller.
            chocolateTile.ButtonClickEvents.Add(new System.EventHandler(async (sender, e) =>
            {
                // Flow: look up a pathway link for the user. If one exists, request a sign-on
                // token and open the academy with it, falling back to the plain address on
                // failure. If none exists, or anything throws, OpenPathwayPage runs.
                try
                {
                    // Work out if the user has a pathway account
                    List<GenericLink> UserPathwayLink = (await Task.Run(async () =>
                    {
                        // The handler awaits Task.Run(...) until the API answers, and
                        // only Item2 of the returned tuple is kept. The user's MultiUserId goes
                        // into linkIds to ask whether a pathway link exists.
                        return await ((BaseMenuData)MenuData).DataManager.api.CallApiAsync<List<GenericLink>>($"/v1/misc/GenericLink?keyId=827&linkTableId=2&objectTableId=109&linkIds={((BaseMenuData)MenuData).DataManager.MultiUser.MultiUserId}", RequestMethod.GET);
                    })).Item2;

                    // A non-empty list means a pathway link exists, so sign-on is attempted. A
                    // null or empty list sends the user straight to the pathway page.
                    if (UserPathwayLink != null && UserPathwayLink.Count > 0)
                    {
                        // This one address is both the url argument of the sign-on request and the
                        // launch target afterwards.
                        var s_PathwayUrl = $"https://academy.example/";

                        (bool b_SSOUrlSuccess, Bravatec.Core.Models.Sql.LookupResult pathwayData) = await Task.Run(async () =>
                        {
                            // Returns a success flag and a LookupResult, which are deconstructed
                            // above. The result's Description is passed as the SSO value further
                            // down.
                            return await ((BaseMenuData)MenuData).DataManager.api.CallApiAsync<Bravatec.Core.Models.Sql.LookupResult>("/v1/account/user/sso?url=" + s_PathwayUrl);
                        });

                        // On a failed call or empty result, the base address opens without
                        // sign-on, and return stops the handler so the sign-on launch below never
                        // runs.
                        if (!b_SSOUrlSuccess || pathwayData == null)
                        {
                            // The launch is marshalled to the main thread because execution may
                            // resume after awaiting Task.Run.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(s_PathwayUrl));
                            });
                            return;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            var s_NativeUrl = $"cplapps{((BaseMenuData)MenuData).DataManager.Options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}";
                            Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(s_PathwayUrl + "/?ReturnToUrl=" + s_NativeUrl.Replace("/", "%2F").Replace(":", "%3A") + "&SSO=" + pathwayData.Description));
                        });

                    } else {
                        OpenPathwayPage();
                    }

                }
                catch
                {
                    // Any exception from the lookup, the casts or the sign-on request ends here
                    // and opens the pathway page instead.
                    OpenPathwayPage();
                }
            }));

            var personalGrowthTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Personal Growth", ImageSource.FromResource("MelriVo.Images.icon_courses.png"),
                  null, null, true, SvgMenuBookshelf, "Helpful resources to support your own personal development, including the Ingredients for Success");
            mainMenu.Tiles.Add(personalGrowthTile);
            personalGrowthTile.ButtonClickEvents = new List<EventHandler>();
            personalGrowthTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                try
                {
                    // PushAsync is not awaited, so only exceptions thrown synchronously, such as
                    // from the Bookshelf constructor, reach the catch.
                    Application.Current.MainPage.Navigation.PushAsync(new Bookshelf(DataManagerShell, 34318));
                }
                catch 
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                          // Shows a fixed message on the main thread. The caught exception itself
                          // is discarded.
                          Application.Current.MainPage.DisplayAlert("Personal Growth", "Can't load this page, try again later", "OK");
                    });
                }
            }));


            var retailTrustTile = MainMenuV2.AddToSideBarPanel(mainMenu, "Retail Trust", ImageSource.FromResource("MelriVo.Images.icon_retailtrust.png"),
                 null, null, true, SvgMenuBookshelf, "Resources include counselling and cognitive behavioural therapy for all employees and people in their care. All contact is 100% confidential");
            // Appended after every other tile, so it ends the tile list.
            mainMenu.Tiles.Add(retailTrustTile);
            retailTrustTile.ButtonClickEvents = new List<EventHandler>();
            retailTrustTile.ButtonClickEvents.Add(new System.EventHandler((sender, e) =>
            {
                Device.OpenUri(new System.Uri("https://www.retailtrust.org.uk/"));
            }));
        }
        /// <summary>
        /// Static fallback that opens the pathway page outside the app. It is used both when no
        /// pathway link is found and when the sign-on handler throws.
        /// </summary>
        internal static void OpenPathwayPage()
        {
            Device.OpenUri(new System.Uri("https://academy.example/Pathway.aspx"));
        }
    }
}
