/*
 * Sets the app's branding, text sizes and colours, its menu tiles, sidebar entries and footer, and
 * the navigation actions those entries trigger. The constructor fills inherited option members,
 * builds a MainMenuV2 layout, empties its tiles and navigation items, and re-adds entries in
 * display order with their click handlers. Handlers lead to OpenBookshelf, OpenUrl, GoToChatTile
 * or GenerateLogicLogIntoPathway, and each first clears pages above the menu with EmptyPageStack.
 * GenerateLogicLogIntoPathway chains two asynchronous data calls to get an SSO key. It then opens
 * a browser URL or hosts a WebView whose Navigating handler watches for the app's return scheme.
 * FooterClick maps footer terms onto the same actions.
 */
using Bravatec.Xamarin.Shell;
using FFImageLoading.Svg.Forms;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Menu;
using Xamarin.Forms;

namespace NorleVo
{
    /// <summary>
    /// Derives from the shell Options type, so the constructor's assignments set inherited
    /// configuration members rather than fields of its own.
    /// </summary>
    public class Settings : Bravatec.Xamarin.Shell.Options
    {
        /// <summary>
        /// Backing field for SettingsManager; null until that property is first read.
        /// </summary>
        private ISettingsManager _settingsManager;

        /// <summary>
        /// Shared between GenerateLogicLogIntoPathway, which replaces it with a new WebView for
        /// each folder navigation, and Wv_Navigating, which reads the field and so acts on the most
        /// recently created view.
        /// </summary>
        private WebView wv_FolderPathway = new WebView();


        /// <summary>
        /// Shell DataManager of Options
        /// </summary>
        private Bravatec.Xamarin.Shell.DataManager DataManagerShell =>
            (Bravatec.Xamarin.Shell.DataManager)Bravatec.Xamarin.Forms.Menu.Menu.DataManager;

        /// <summary>
        /// Resolves ISettingsManager from DependencyService as the global instance on first read
        /// and caches it in _settingsManager, so later reads skip the lookup.
        /// </summary>
        public ISettingsManager SettingsManager => _settingsManager ??
                                                   (_settingsManager = DependencyService.Get<ISettingsManager>(DependencyFetchTarget.GlobalInstance));


        /// <summary>
        /// Assigns all option values, then builds the menu layout; tiles and navigation items are
        /// cleared before being re-added, so the add order below is the order of the entries.
        /// </summary>
        public Settings()
        {

            // Login and menu fields
            ApplicationId = 1168;

            // Set through the Forms-level Options type, while the chat and School to School
            // handlers read ApplicationKey through the Shell Options type.
            Bravatec.Xamarin.Forms.Options.ApplicationKey = "YOUR_APPLICATION_KEY";

            VersionLabelText = "Version 1.0.1";

            BrandingId = 876;

            // Points the login page type at this same settings class.
            LoginPageType = typeof(Settings);

            BrandingName = "norlevo";

            RegularGenericConfig = true;

            // Text sizes rise from small 12 through primary 13 and secondary 14 to large 16; the
            // menu size of 11 is below all of them.
            SmallTextSize = 12;

            PrimaryTextSize = 13;

            SecondaryTextSize = 14;

            LargeTextSize = 16;

            MenuTextSize = 11;

            LandingResourceCategoryId = 30313;


            LoginLogoImageSource = ImageSource.FromResource("NorleVo.Images.main_logo.png");

            LandingHeaderBanner = ImageSource.FromResource("NorleVo.Images.image_header.png");

            LandingHeaderLogo = SvgImageSource.FromResource("NorleVo.Images.menu_logo.svg");

            // Thickness takes left, top, right, bottom, so the landing logo gets 50 on each side,
            // 20 above and 80 below.
            LandingLogoMargin = new Thickness(50, 20, 50, 80);

            // Hex strings are six-digit RRGGBB, so these colours are fully opaque; the button,
            // primary and survey colours share one value.
            ButtonBackground = Color.FromHex("FFB33F");

            PrimaryAppColour = Color.FromHex("FFB33F");

            Primary = Color.FromHex("FFB33F");

            LoginPageBackground = Color.FromHex("FFFFFF");

            SurveyButtonBackground = Color.FromHex("FFB33F");

            PageBackground = Color.FromHex("F0F0F0");

            MenuGridBG = Color.White;

            NavBarBackground = Color.FromHex("1E5178");

            NavBarText = Color.White;

            CDNMenuContainerHeaderImage = "https://cdn.example/genericforumicons/NorleVoLogo.png";


            // Footer selected-state icons load by file name from platform assets, while tile and
            // sidebar images load from embedded resources named by the NorleVo.Images prefix.
            SvgFooterHomeSelectedUrl = SvgImageSource.FromFile("nav_home_selected.svg");

            SvgFooterProfileSelectedUrl = SvgImageSource.FromFile("nav_profile_selected.svg");

            SvgFooterCoursesSelectedUrl = SvgImageSource.FromFile("nav_courses_selected.svg");

            SvgFooterSignInSelectedUrl = SvgImageSource.FromFile("nav_signin_selected.svg");

            SvgFooterFeatureSelectedsUrl = SvgImageSource.FromFile("nav_features_selected.svg");

            SvgFooterStatsSelectedUrl = SvgImageSource.FromFile("nav_stats_selected.svg");

            SvgFooterBookshelfSelectedUrl = SvgImageSource.FromFile("nav_bookshelf_selected.svg");

            ShowNavBarMenu = true;

            ShowNavbarButtons = true;


            // Each feature carries a display name, a description and an embedded-resource image.
            kvp_Features = new List<Features>()
      {
        new Features()
          {Name = "Resource Bank",
              Description = "High quality teaching and learning resources made by teachers for teachers. Access videos, activity guides, tutorials and tech tips to enhance all areas of the curriculum.", 
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.resourcebank.png")
        },

        new Features()
        {Name = "Training Modules",
              Description = "In depth, anytime/anywhere training opportunities for teachers and TAs. These detailed courses explore individual concepts and skills to enrich creative teaching across school.",
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.trainingmodules.png")
        },
        new Features()
        {Name = "Subject Leader Toolkit",
              Description = "Everything a subject leader needs, all in one place. From skill progression to policy templates and subject audits to deep dive support. This has been referred to by OFSTED as 'gold dust'.",
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.webinars.png")
      },
        new Features()
        {Name = "Live Online Training",
              Description = "From home or school, join 1 of our many CPD webinars to experience live training from a consultant on a range of topics. Bespoke sessions can even be arranged - ideal for a staff meeting or INSET.",
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.subjectleaders.png")
      },
        new Features()
        {Name = "Ask a Consultant",
              Description = "Real time access to one of our knowledgeable and experienced consultants. This live chat feature is perfect for inspiration and support as and when needed.",
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.askaconsultant.png")
      },
        new Features()
        {Name = "School to School",
              Description = "Looking to share good practice with like minded colleagues? This forum allows all HOST teachers from around the world to collaborate and explore class-to-class opportunities.",
              img_Source = ImageSource.FromResource("NorleVo.Images.Tiles.schooltoschool.png")
      }
      };



            // MenuData holds this layout, so every later cast of MenuData to BaseMenuData in this
            // class works on the same object.
            MainMenuV2 layout = new MainMenuV2(this, true);

            MenuData = layout;


            // Keys are internal page tokens and values the titles shown, e.g. the "Bookshelf" page
            // is titled "Resource Bank".
            Dictionary<string, string> pageTitles = new Dictionary<string, string>();
            pageTitles.Add("Bookshelf", "Resource Bank");
            pageTitles.Add("Courses", "Training Modules");
            pageTitles.Add("Events", "Webinars & Events");
            pageTitles.Add("User Profile", "Profile");
            PageTitles = pageTitles;

            // Clearing both collections first means CreateTile's lookup by token can only find
            // navigation items added later in this constructor.
            layout.Tiles.Clear();

            layout._menuNavigationItems.Clear();



            // Key and value are the same string; these keys must match the FooterTerm values below
            // and the cases in FooterClick, and "Home" has no case there, so FooterClick does
            // nothing for it.
            kvp_FooterItems = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string,string>("Home","Home"),
                new KeyValuePair<string,string>("My Content","My Content"),
                new KeyValuePair<string,string>( "Resource Bank","Resource Bank"),
                new KeyValuePair<string,string>( "NorleVo","NorleVo"),
                new KeyValuePair<string,string>("Ask","Ask")
            };




            // Pairs each footer term with an unselected and a selected icon; the terms repeat the
            // footer item keys in the same order.
            l_FooterIcons = new List<FooterIcons>
            {
                new FooterIcons{FooterTerm = "Home",UnselectedLocalSource = SvgFooterHomeUrl, LocalSource = SvgFooterHomeSelectedUrl},
                new FooterIcons{FooterTerm = "My Content",UnselectedLocalSource = SvgFooterCoursesUrl, LocalSource = SvgFooterCoursesSelectedUrl},
                new FooterIcons{FooterTerm = "Resource Bank",UnselectedLocalSource = SvgFooterBookshelfUrl,  LocalSource = SvgFooterBookshelfUrl},
                new FooterIcons{FooterTerm = "NorleVo",UnselectedLocalSource =SvgImageSource.FromFile("stats.svg") ,  LocalSource = SvgFooterStatsSelectedUrl},
                new FooterIcons{FooterTerm = "Ask",UnselectedLocalSource = SvgImageSource.FromFile("profile.svg") , LocalSource = SvgFooterProfileSelectedUrl}
            };


            // Shown in both the grid and the sidebar, so CreateTile attaches the handler to both;
            // the token "Norlevo Latest" is also the label OpenUrl records.
            MenuTile hilatest = CreateTile(layout, "Norlevo Latest", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.hilatest.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.norlevo.svg"), new List<EventHandler>() { (sender, e) => { OpenUrl("https://www.training-news.example/latest/", "Norlevo Latest"); } });
            layout.Tiles.Add(hilatest);

            // Uses bookshelf id 30633, the same id FooterClick uses for "My Content", so both
            // routes open the same bookshelf.
            var mycontent = CreateTile(layout, "My Content", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.school.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.mycontent.svg"), new List<EventHandler>() { (sender, e) => { OpenBookshelf(30633, "My Content"); } });
            layout.Tiles.Add(mycontent);

            // Calls GenerateLogicLogIntoPathway with its default FolderId of 0, so the SSO login
            // URL opens in the browser instead of the in-app WebView.
            var subjectleaders = CreateTile(layout, "Subject Leaders", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.subjectleaders.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.subjectlead.svg"), new List<EventHandler>() { (sender, e) => { GenerateLogicLogIntoPathway(); } });
            layout.Tiles.Add(subjectleaders);

            // Passes id 0, the same value FooterClick passes for "Resource Bank".
            MenuTile bookshelf = CreateTile(layout, "Resource Bank", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.resourcebank.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.bookshelf.svg"), new List<EventHandler>() { (sender, e) => { OpenBookshelf(0, "Resource Bank"); } });
            layout.Tiles.Add(bookshelf);

            // Added straight through AddToSideBarPanel with no handlers; the two null arguments
            // stand where other calls pass a visibility predicate.
            layout.Tiles.AddRange(
             new List<MenuTile>
             {
                // Courses and Events
                 MainMenuV2.AddToSideBarPanel(layout, "Courses", ImageSource.FromResource("NorleVo.Images.Tiles.trainingmodules.png"), null, null, true,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.courses.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "Events", ImageSource.FromResource("NorleVo.Images.Tiles.webinars.png"),  null, null, true,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.events.svg")),
             });

            // Handled like the latest-news tile: activity recorded under this token, then the URL
            // opened in the browser.
            MenuTile links = CreateTile(layout, "Links & Host Partners", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.hostpartners.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.links.svg"), new List<EventHandler>() { (sender, e) => { OpenUrl("https://www.partner-links.example/links-and-partners/", "Links & Host Partners"); } });
            layout.Tiles.Add(links);

            // Visible in grid and sidebar; clicking ends in GoToChatTile, the same action as the
            // "Ask" footer item.
            MenuTile askUs = CreateTile(layout, "Ask a Consultant", true, true, ImageSource.FromResource("NorleVo.Images.Tiles.askaconsultant.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.ask.svg"), new List<EventHandler>() { (sender, e) => { string token = SettingsManager.DecryptToken(SettingsManager.Load("ApiAuthToken"), CrossDeviceInfo.Current.Id); string appKey = Bravatec.Xamarin.Shell.Options.ApplicationKey; string DeviceId = CrossDeviceInfo.Current.Id; string DeviceType = Device.RuntimePlatform; GoToChatTile(); } });
            layout.Tiles.Add(askUs);

            // Passes false for the sidebar flag, so CreateTile sets handlers only on the grid tile
            // and skips the navigation-item lookup; the next three tiles are built the same way.
            MenuTile featureResources = CreateTile(layout, "Featured Resources", true, false, ImageSource.FromResource("NorleVo.Images.Tiles.featured_resources.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.icon_featured_resources.svg"), new List<EventHandler>() { (sender, e) => { OpenBookshelf(30632, "Featured Resources"); } });
            layout.Tiles.Add(featureResources);

            MenuTile purchasedResources = CreateTile(layout, "Purchased Resources", true, false, ImageSource.FromResource("NorleVo.Images.Tiles.purchased_resources.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.icon_ourchased_resources.svg"), new List<EventHandler>() { (sender, e) => { OpenBookshelf(30625, "Purchased Resources"); } });
            layout.Tiles.Add(purchasedResources);

            // Decrypts the stored ApiAuthToken with the device id as second argument and opens an
            // outbound SSO URL in the browser, carrying token, device id and runtime platform as
            // query values.
            MenuTile schoolToSchool = CreateTile(layout, "School to School", true, false, ImageSource.FromResource("NorleVo.Images.Tiles.schooltoschool.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.icon_school_to_school.svg"), new List<EventHandler>() { (sender, e) => { string token = SettingsManager.DecryptToken(SettingsManager.Load("ApiAuthToken"), CrossDeviceInfo.Current.Id); string appKey = Bravatec.Xamarin.Shell.Options.ApplicationKey; string DeviceId = CrossDeviceInfo.Current.Id; string DeviceType = Device.RuntimePlatform; Device.OpenUri(new Uri($"https://account.sso-portal.example/saml/outbound.aspx?providerid=14893&Token={token}&DeviceId={DeviceId}&DeviceType={DeviceType}")); } });
            layout.Tiles.Add(schoolToSchool);

            MenuTile appOfTheWeek = CreateTile(layout, "App of the Week", true, false, ImageSource.FromResource("NorleVo.Images.Tiles.appoftheweek.png"), SvgImageSource.FromResource("NorleVo.Images.Sidebar.icon_app_of_the_week.svg"), new List<EventHandler>() { (sender, e) => { OpenBookshelf(30628, "App of the Week"); } });
            layout.Tiles.Add(appOfTheWeek);


            // Built directly rather than through CreateTile, with a predicate that returns
            // IsMultiUser from the menu data and a "." token argument.
            MenuTile aal = MainMenuV2.AddToSideBarPanel(layout, "Anytime Anywhere Learning", ImageSource.FromResource("NorleVo.Images.Tiles.aal.png"), null, () => { return ((BaseMenuData)MenuData).IsMultiUser(); }, true,
            SvgImageSource.FromResource("NorleVo.Images.Sidebar.icon_app_of_the_week.svg"), ".", false);
            // Handlers are set after creation because AddToSideBarPanel takes none; folder id
            // 10202 is non-zero, so GenerateLogicLogIntoPathway takes its WebView branch.
            aal.ButtonClickEvents = new List<EventHandler>() { (sender, e) => { GenerateLogicLogIntoPathway(10202); } };

            layout.Tiles.Add(aal);


            // Sidebar-only entries (grid flag false) with no handlers; the entry with empty token
            // and image sits between "User Profile" and "Account".
            layout.Tiles.AddRange(
             new List<MenuTile>
             {
                 MainMenuV2.AddToSideBarPanel(layout, "News", null, null, null, false,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.news.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "Messages", null, null, null, false,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.messages.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "Stats", null, null, null, false,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.stats.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "Certificates", null, null, null, false,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.certificates.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "User Profile", null, null, null, false,
                     SvgImageSource.FromResource("NorleVo.Images.Sidebar.profile.svg")),
                 MainMenuV2.AddToSideBarPanel(layout, "", "", null, null, false,
                     null),
                 MainMenuV2.AddToSideBarPanel(layout, "Account", null, null, null, false,
                     SvgMenuAccounts),
                 MainMenuV2.AddToSideBarPanel(layout, "Help", null, null, null, false,
                     SvgMenuHelp),
                 MainMenuV2.AddToSideBarPanel(layout, "Log Out", null, null, null, false,
                     SvgMenuLogOut)
             });

        }

        /// <summary>
        /// Calls the Get_Generic_Link procedure with three fixed ids and the current multi-user id,
        /// takes the last returned link's Object_Id as the key for SsoSet, and appends the returned
        /// string to a login URL. FolderId 0 opens that URL in the browser; any other value loads
        /// it in a pushed WebView page, which Wv_Navigating redirects and closes.
        /// </summary>
        private void GenerateLogicLogIntoPathway(int FolderId = 0)
        {
            ((BaseMenuData)MenuData).DataManager.DataAccess.CallProcedure(((BaseMenuData)MenuData).DataManager.SessionId, "Get_Generic_Link", new List<Param>
              {
                new Param("Object_Generic_Configuration_Table_Id", "int", 109, "Input"),
                new Param("Generic_Configuration_Key_Id", "int", 827, "Input"),
                new Param("Link_Generic_Configuration_Table_Id", "int", 2, "Input"),
                new Param("Link_Id", ((BaseMenuData)MenuData).DataManager.MultiUser.MultiUserId)
            }, ar =>
            {

                // Exceptions raised while reading the result send the user to the plain portal
                // through DirectToPathwayNoSSO.
                try
                {

                    List<GenericLink> linkList =
                      ((BaseMenuData)MenuData).DataManager.DataAccess.GetList<GenericLink>(ar, true);

                    // When the list is null or empty, the callback ends without opening anything.
                    if (linkList != null && linkList.Count > 0)
                    {
                        ((BaseMenuData)MenuData).DataManager.DataAccess.GetData("SsoSet", new List<Param>()
                        {
                            new Param("Session", ((BaseMenuData)MenuData).DataManager.SessionId),
                            new Param("Key", linkList.LastOrDefault().Object_Id),
                            new Param("Guid", "YOUR_SSO_GUID")
                        }, ssoResult =>
                        {

                            // A null SsoSet result falls back to the non-SSO portal and stops
                            // here.
                            StringResult ssoKeyResult =
                              ((BaseMenuData)MenuData).DataManager.DataAccess.GetObject<StringResult>(ssoResult);

                            if (ssoKeyResult == null)
                            {
                                DirectToPathwayNoSSO();
                                return;
                            }

                            string s_Url = $"https://toolkit.learning-portal.example/login.aspx?ReturnUrl=cplapps{DataManagerShell.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}&SSO=" + ssoKeyResult.Value;

                            if (FolderId == 0)
                            {
                                //Open Page
                                Device.BeginInvokeOnMainThread(() =>
                               {
                                   // Marshalled to the main thread because this runs inside a data
                                   // callback.
                                   Device.OpenUri(new Uri(s_Url));
                               });
                            }
                            else
                            {
                                // Replaces the shared field, so the handler attached below and
                                // Wv_Navigating both refer to this view.
                                wv_FolderPathway = new WebView
                                {
                                    Source = s_Url
                                };


                                // The page push runs on the main thread; the handler below is
                                // attached without waiting for it.
                                Device.BeginInvokeOnMainThread(async () =>
                                 {

                                     await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ContentPage
                                     {
                                         Content = wv_FolderPathway
                                     });




                                 });
                                // Removed again in Wv_Navigating once the return URL is seen.
                                wv_FolderPathway.Navigating += Wv_Navigating;
                            }

                        });

                    }
                }


                catch
                {
                    // Also the fallback for a failing procedure result.
                    DirectToPathwayNoSSO();
                }

            });
        }



        /// <summary>
        /// Watches the hosted WebView: landing on the portal's default page reloads it with folder
        /// 10202 and the app return URL, and navigating to the app's return scheme pops the page
        /// and detaches this handler.
        /// </summary>
        private void Wv_Navigating(object sender, WebNavigatingEventArgs e)
        {

            // Exact match on the lower-cased URL; the redirected URL has a query string, so it
            // does not match this test again.
            if (e.Url.ToLower() == "https://toolkit.learning-portal.example/default.aspx")
            {
                wv_FolderPathway.Source = $"https://toolkit.learning-portal.example/default.aspx?FolderId=10202&ReturnUrl=cplapps{DataManagerShell.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}";
            }

            if (e.Url.ToLower() == "cplapps" + DataManagerShell.Options.ApplicationId.ToString() + "://" + DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower())
            {
                // PopAsync is not awaited, so the handler is detached right after the pop starts.
                Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                wv_FolderPathway.Navigating -= Wv_Navigating;
            }

        }



        /// <summary>
        /// Opens the portal root in the browser, recording activity under the "Subject Leaders"
        /// token.
        /// </summary>
        private void DirectToPathwayNoSSO()
        {
            OpenUrl("https://toolkit.learning-portal.example", "Subject Leaders");
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; it clears pages above the menu and then
        /// pushes a page holding inline HTML that loads two external scripts for the chat widget.
        /// </summary>
        private async void GoToChatTile()
        {

            await EmptyPageStack();

            string chatPageHtml = "<html><body style=\"background-color:2c3544;\">" +
                            "<script src=\"https://code.jquery.com/jquery-2.1.4.min.js\"></script>" +
                            "<script src=\"https://code.tidio.co/YOUR_TIDIO_PUBLIC_KEY.js\"></script>" +
                            "<div>" +
                            "<h1 style=\"color:fff;font-size:20;font-family:defaultFont,Helvetica Neue,Helvetica,Arial,sans-serif !important;\">Welcome to Ask a Consultant</h1>" +
                            "<p style=\"color:#3f88f6;font-size:14;font-family:defaultFont,Helvetica Neue,Helvetica,Arial,sans-serif !important;\">Chat with us! Click the chat icon at the bottom of this page.</p>" +
                            "</div>" +
                            "</body></html>";


            // On iOS the CustomWKWebView is created before the main-thread call; elsewhere a
            // standard WebView is created inside it.
            if (Device.RuntimePlatform == "iOS")
            {
                CustomWKWebView wv = new CustomWKWebView
                {
                    Source = new HtmlWebViewSource
                    {
                        Html = chatPageHtml
                    }
                };

                Device.BeginInvokeOnMainThread(async () =>
                {

                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ContentPage
                    {
                        Content = wv
                    });

                });
            }
            else
            {

                Device.BeginInvokeOnMainThread(async () =>
                {

                    WebView wv = new WebView()
                    {

                        Source = new HtmlWebViewSource
                        {
                            Html = chatPageHtml
                        }
                    };

                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new ContentPage
                    {
                        Content = wv
                    });

                });
            }

        }

        /// <summary>
        /// Unmatched terms fall through the switch with no action.
        /// </summary>
        public override void FooterClick(string type)
        {
            switch (type)
            {


                // Uses the same bookshelf id and token as the "My Content" tile.
                case "My Content":
                    OpenBookshelf(30633, "My Content");
                    break;
                case "Resource Bank":
                    OpenBookshelf(0, type);
                    break;
                case "NorleVo":
                    OpenUrl("https://www.training-news.example/latest/", "NorleVo");
                    break;
                case "Ask":
                    GoToChatTile();
                    break;

            }
        }
        /// <summary>
        /// AddToSideBarPanel creates the tile and, it appears, a navigation item with the same
        /// token. Handlers go on the tile when it is shown in the grid and on the first navigation
        /// item whose Token matches when it is shown in the sidebar. With the sidebar flag set, an
        /// item with that token must exist, since FirstOrDefault returns null otherwise and the
        /// assignment throws; with duplicate tokens only the first gets handlers.
        /// </summary>
        public MenuTile CreateTile(MainMenuV2 layout, string Token, bool ShowMenutile, bool ShowSidebartile, ImageSource tileSource, SvgImageSource sidebarSource, List<EventHandler> ButtonClick)
        {

            MenuTile btnTile = MainMenuV2.AddToSideBarPanel(layout, Token, tileSource, null, null, ShowMenutile,
                sidebarSource, "", ShowSidebartile);

            if (ShowMenutile)
            {
                btnTile.ButtonClickEvents = ButtonClick;
            }

            if (ShowSidebartile)
            {
                // Both targets receive the same list instance.
                layout._menuNavigationItems.FirstOrDefault(t => t.Token == Token).ButtonClickEvents = ButtonClick;
            }

            return btnTile;
        }

        /// <summary>
        /// Declared async void; waits for pages above the menu to be cleared, records "Menu Button
        /// - " plus the token, sets FooterFocus to the token, then pushes a Bookshelf titled with
        /// the token.
        /// </summary>
        public async void OpenBookshelf(int id, string token)
        {

            await EmptyPageStack();

            DataManagerShell.RecordActivity(ApplicationId, "Menu Button - " + token);

            DataManagerShell.Options.FooterFocus = token;

            var bookshelf = new Bookshelf(DataManagerShell, id) { Title = token };

            // The push is not awaited, so the method returns as soon as it starts.
            Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(bookshelf);
        }

        /// <summary>
        /// Records activity, blanks FooterFocus and opens the URL in the browser, so no footer item
        /// matches the blank focus.
        /// </summary>
        public void OpenUrl(string s_Url, string token)
        {

            DataManagerShell.RecordActivity(ApplicationId, "Menu Button - " + token);

            DataManagerShell.Options.FooterFocus = "";

            // Page clearing and OpenUri are marshalled to the main thread so callers on data
            // callbacks can use it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Clearing runs before OpenUri within the same main-thread call.
                await EmptyPageStack();

                Device.OpenUri(new Uri(s_Url));
            });
        }

        /// <summary>
        /// Walks the navigation stack from the top down, removing pages until it reaches the first
        /// menu page, which stays; without a menu page every page in the stack is processed.
        /// </summary>
        private async Task EmptyPageStack()
        {
            var mainpage = Xamarin.Forms.Application.Current.MainPage;

            var navstack = Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack;


            // LINQ Reverse buffers a copy of the stack, so removing pages in the loop does not
            // disturb the enumeration.
            foreach (Page pg in navstack.Reverse())
            {
                if (pg is Bravatec.Xamarin.Forms.Menu.Menu)
                    break;

                // On iOS pages are removed directly without animation; other platforms pop them
                // one at a time, awaiting each.
                if (Device.RuntimePlatform == "iOS")
                    mainpage.Navigation.RemovePage(pg);

                else


                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
            }
            // Requests a blocking collection of all generations once the removal loop ends.
            GC.Collect();
        }

    }

}
