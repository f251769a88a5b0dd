/*
 * Builds the tile-based main menu: a grid of tiles, a horizontal strip of recent company news
 * above them, a footer bar of navigation icons and, optionally, a sidebar list of the same tiles.
 * The constructor creates the tiles, and each tile registers its sidebar entry as it is built. It
 * also wires handlers: when the menu finishes rendering, the news is fetched and then drawn on the
 * main thread, and each time it appears the activity feed is fetched on a worker thread. The
 * footer is generated on demand through a delegate and kept in a static grid, so
 * ToggleHighlightedFooters can later restyle it. Instance state such as the options, the last
 * fetched news list and the tap guards is shared by these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Bravatec.Xamarin.Forms;
using System.Globalization;
using Xamarin.Essentials;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell.Menu
{
    /// <summary>This is the main menu that allows users to navigate to the different pieces of the app. 
    /// It contains automatic features that will pull in user details and companies terms and conditions if 
    /// they are needed.</summary>
    public class MainMenuV2 : BaseMenuData
    {
        #region Properties

        /// <summary>
        /// Backing field for SettingsManager. The footer tap handler reads this field directly
        /// rather than the property, so its offline check only runs once something has read
        /// SettingsManager and filled the field.
        /// </summary>
        private ISettingsManager _settingsManager;

        /// <summary>
        /// Resolved through DependencyService on first read and cached in the field afterwards, so
        /// later reads skip the lookup.
        /// </summary>
        public ISettingsManager SettingsManager => _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());

        /// <summary>
        /// Tile header container: row 0 holds the news title label and row 1 first holds a spinner,
        /// which is later replaced by the news scroll view or by an error label.
        /// </summary>
        private Grid companyNews;
        /// <summary>
        /// Options passed to the constructor, kept so instance methods and the static sidebar
        /// helper (via layout.o_options) can read fonts, colours and the footer focus.
        /// </summary>
        private Options o_options;

        /// <summary>
        /// One recognizer is shared by every social-media frame; the handler tells the frames apart
        /// by the sender's ClassId.
        /// </summary>
        private TapGestureRecognizer tap_SocialMedia;
        /// <summary>
        /// One recognizer is shared by every news card; each card's ClassId carries its NewsId,
        /// which the handler parses.
        /// </summary>
        private TapGestureRecognizer tap_NewsItem;
        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Records whether the footer showed the Activity dot while the footer focus was Home. A
        /// Home tap compares it with DataManager.b_ShowActivityBubble to decide whether to open the
        /// modal NavCtr page.
        /// </summary>
        private bool ActivityBubbleShowing;
        private bool FenberenSocialsAdded;
        private int i_Page;
        private int i_Page_Size;
        /// <summary>
        /// The Menu page passed in the render-complete event arguments, stored when rendering
        /// finishes.
        /// </summary>
        private Bravatec.Xamarin.Forms.Menu.Menu _currentMenu;
        /// <summary>
        /// Double-tap guard for news cards: set on the first tap and cleared by a one-shot 250 ms
        /// timer, so taps in that window are ignored.
        /// </summary>
        private bool b_sp;
        /// <summary>
        /// While false, LinkedIn links show a warning dialog and open only if the user picks
        /// Continue.
        /// </summary>
        private bool LinkedInAuthorisation;
        /// <summary>
        /// The most recent news list returned by the API. GetNewsCompleted assigns it, and
        /// Tap_NewsItem_Tapped looks up the tapped NewsId in it.
        /// </summary>
        private List<NewsWithReadFlag> l_CompanyNews;

        /// <summary>Gets the current overlay controller.</summary>
        /// <value>The overlay controller.</value>
        public ILoadingOverlayControl OverlayController => _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        /// <summary>
        /// Static, so it holds the footer grid built most recently by any instance;
        /// ToggleHighlightedFooters works on it and needs GenerateFooter to have run first.
        /// </summary>
        public static Grid footerGrid;
        #endregion

        /// <summary>
        /// The tile menu: the tiles the brand adds, a strip of the latest company news above them,
        /// the footer of the signed-in pages and, when sidebar is set, the sidebar of the tiles'
        /// navigation entries.
        /// </summary>
        public MainMenuV2(Options options, bool sidebar = true) : base(options)
        {
            // Stored before any tile is built, because AddNavigationBarButton reads
            // layout.o_options while the Tiles list is being created below.
            o_options = options;
            Margin = new Thickness(0);
            Padding = new Thickness(0);
            ColumnSpacing = 5;
            RowSpacing = 1;
            // The page background colour is always applied; a menu background image, when
            // configured, is set in addition.
            BackgroundColor = options.AppPageBackgroundColor;
            if (options.MenuBackgroundImage != null)
            {
                BackgroundImage = options.MenuBackgroundImage;
            }

            // Column count comes from the current page width: under 350 gives 1 column, over 900
            // gives 3, otherwise 2 (for example, 400 gives 2). If MainPage is null, both lifted
            // comparisons are false, so the result is 2.
            int columns = Application.Current.MainPage?.Width < 350 ? 1 : Application.Current.MainPage?.Width > 900 ? 3 : 2;
            // Each column gets an equal star width, so tiles share the row evenly whatever the
            // column count.
            Columns = new ColumnDefinitionCollection();
            for (var i = 0; i < columns; i++)
            {
                Columns.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            // Every tile row is auto-sized, so row height follows the tallest tile content
            // (MenuGridHeight in CreateTileContent).
            RowTemplate = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
            // Registers Logout under the key "login" in the menu's action table.
            Actions = new Dictionary<string, Action> { { "login", Logout } };
            // The standard tiles, in menu order; brands may replace them (TeltaNor, welmenix) or add
            // their own. The blank entry divides the content tiles from the account actions.
            Tiles = new List<MenuTile>
            {
                AddToSideBarPanel(this, "News", options.MenuNews, 432, null, true, options.SvgMenuNews, options.NewsDescription),
                AddToSideBarPanel(this, "Inbox", options.MenuMessages, 428, null, true, options.SvgMenuMessages, options.MessagesDescription),
                AddToSideBarPanel(this, "Courses", options.MenuCourses, 427, null, true, options.SvgMenuCourses, options.CoursesDescription),
                AddToSideBarPanel(this, "Certificates", options.MenuCerts, 437, null, true, options.SvgMenuCerts, options.CertificatesDescription),
                AddToSideBarPanel(this, "Stats", options.MenuStats, 429, null, true, options.SvgMenuStats, options.StatsDescription),
                AddToSideBarPanel(this, "Library", options.MenuBookshelf, 431, null, true, options.SvgMenuBookshelf, options.BookshelfDescription),
                AddToSideBarPanel(this, "User Profile", options.MenuUserProfile, 438, null, true, options.SvgMenuUserProfile, options.ProfileDescription),
                AddToSideBarPanel(this, "Checklists", options.MenuAuthorisations, 436, null, true, options.SvgMenuAuthorisations, options.AuthorisationsDescription),
                AddToSideBarPanel(this, "", null, null, null, false, null, ""),
                AddToSideBarPanel(this, "Account", options.MenuAccounts, null, null, false, options.SvgMenuAccounts, ""),
                AddToSideBarPanel(this, "Help", options.MenuVacancy, null, null, false, options.SvgMenuHelp, ""),
                AddToSideBarPanel(this, "Log Out", options.MenuVacancy, null, null, false, options.SvgMenuLogOut, ""),
            };

            // The recognizers are created once here and reused for every card drawn later, rather
            // than one per card.
            tap_NewsItem = new TapGestureRecognizer();
            tap_NewsItem.Tapped += Tap_NewsItem_Tapped;
            tap_SocialMedia = new TapGestureRecognizer();
            tap_SocialMedia.Tapped += Tap_SocialMedia_Tapped;
            // The stack of news cards is set as the scroll view's content only when
            // DrawCompanyNewsList runs.
            sl_CompanyNews = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            sv_CompanyNews = new ScrollView { Orientation = ScrollOrientation.Horizontal };
            // Two auto rows: title on row 0 and spinner on row 1. GetNewsCompleted's error path
            // assumes the spinner is the child at index 1.
            companyNews = new Grid { RowSpacing = 5 };
            companyNews.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            companyNews.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            companyNews.Children.Add(new Label { Text = options.MenuNewsTitle, Margin = new Thickness(10, 5), FontFamily = options.TextFamilyBold, FontSize = options.PrimaryTextSize, TextColor = options.DarkText }, 0, 0);
            companyNews.Children.Add(new ActivityIndicator { IsRunning = true, Color = options.ActivityIndicatorColor }, 0, 1);
            // Installs the news grid as the header row above the tiles, in an auto-height row.
            HasTileHeader = true;
            TileHeaderRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
            TileHeader = companyNews;

            // Footer settings: shown on the menu itself, in an auto-height row.
            ShowPageFooterOnMenu = true;
            HasPageFooter = true;
            PageFooterRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) };
            // A delegate rather than a built footer, so GenerateFooter runs when the base asks for
            // it and reads DataManager as it is at that time.
            PageFooterContentGenerator = () => GenerateFooter(DataManager);

            // Runs after the menu renders: stores the menu, publishes the sidebar and starts the
            // news request.
            RenderCompleteEventHandlers = new List<EventHandler<MenuEventArgs>>
            {
                (sender, e) =>
                {
                    _currentMenu = e.Menu;
                    if (sidebar)
                    {
                        // _menuNavigationItems was filled by AddNavigationBarButton while the
                        // tiles were built, so by this point it already holds every sidebar entry
                        // in its final order.
                        SidebarData = new MenuSidebarData { Items = _menuNavigationItems };
                    }
                    // GetNews is async void, so this call returns at its first await and the strip
                    // fills in later through GetNewsCompleted.
                    GetNews();
                }
            };
            // Each time the menu appears, the activity feed is fetched on a thread-pool thread,
            // because GetActivity blocks on .Result. Nothing is fetched while DataManager is null.
            AppearEventHandlers.Add((sender, e) =>
            {
                if (DataManager != null)
                {
                    Task.Run(() => GetActivity(1, e.Menu));
                }
            });
        }

        /// <summary>
        /// Returns a single click handler for a bespoke tile. It picks its behaviour from the
        /// tile's action type, compared lowercased so "URL" and "url" match, and uses the action
        /// value as an id, a link or a client guid. Any exception inside the handler is caught and
        /// discarded, so a bad action value does nothing visible.
        /// </summary>
        public List<EventHandler> BespokeButtonClicks(BespokeTile mt)
        {
            return new List<EventHandler>
            {
                new EventHandler((sender, e) => {
                    try
                    {
                        var action = mt.actionType.Type.ToLower();
                        switch (action)
                        {
                            #region RESOURCECATEGORY
                            // The action value must parse as an integer category id; a non-numeric
                            // value throws, and the outer catch swallows it. Navigation is posted
                            // to the main thread and pushes a Bookshelf page for that category.
                            case "resourcecategory":
                                var categoryId = Convert.ToInt32(mt.actionType.Action);
                                Device.BeginInvokeOnMainThread(() => ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new Bookshelf(DataManager, categoryId)));
                                break;
                            #endregion

                            // Looks up the resource by id, blocking on the API call. If the call
                            // reports success with a body, its AzureUrl is opened with spaces
                            // replaced by %20. Any failure is silently ignored by the inner catch.
                            case "resource":
                                try
                                {
                                    var response = Task.Run(async () => await DataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={mt.actionType.Action}&GetAzureUrl=true", RequestMethod.Get)).Result;
                                    if(response.Item1 == true && response.Item2 != null)
                                    {
                                        HelperMethods.OpenLinkInNewPage(response.Item2.AzureUrl.Replace(" ", "%20"));
                                    }
                                }
                                catch
                                {
                                
                                }
                                break;

                            #region URL
                            // The action value must be an absolute URI; otherwise the Uri
                            // constructor throws and the outer catch swallows it. The launch
                            // itself is posted to the main thread.
                            case "url":
                                var actionUri = new Uri(mt.actionType.Action);
                                Device.BeginInvokeOnMainThread(() => Launcher.TryOpenAsync(actionUri));
                                break;
                            #endregion

                            #region SSO
                            case "sso":
                                var ssoResult = Task.Run(async () => await DataManager.api.CallApiAsync<string>
                                    ($"/v1/misc/SSO?ClientGuid={mt.actionType.Action}&Key={DataManager.User_Id}", RequestMethod.Post)).Result;
                                bool success = ssoResult.Item1;
                                var callResult = ssoResult.Item2;
                                if (success)
                                {
                                    if (callResult == null)
                                    {
                                        // A null token ends the handler without opening anything;
                                        // an unsuccessful call simply falls through to break.
                                        return;
                                    }
                                    var s_Url = $"{mt.actionType.Url}?ReturnUrl=cplapps{o_options.ApplicationId}://{DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower()}&SSO=" + callResult;
                                    Device.BeginInvokeOnMainThread(() => Launcher.TryOpenAsync(new Uri(s_Url)));
                                }
                                break;
                            #endregion
                        }
                    }
                    catch (Exception ex) { ex.ToString(); }
                }) };


        }

        /// <summary>
        /// Fetches the activity feed synchronously. It sets the bubble flag to true exactly when
        /// the stored unseen count differs from the fresh one, then stores the fresh summary. For
        /// example, stored 3 and fresh 5 gives true, and the next call with 5 gives false. Any
        /// exception, including a null feed, is swallowed and leaves both values unchanged.
        /// </summary>
        private void GetActivity(int PageCount, Bravatec.Xamarin.Forms.Menu.Menu _menu)
        {
            try
            {
                var response = Task.Run(async () => await DataManager.api.CallApiAsync<ActivityFeed>($"/v1/Activity/", RequestMethod.Get)).Result;

                var feed = response.Item2;

                var results = feed.l_ResActivity;
                // The comparison must happen before the assignment on the next line; reversing
                // them would always compare the summary with itself and give false.
                DataManager.b_ShowActivityBubble = DataManager.av_SummaryCount.Unseen_Count != feed.av_Summary.Unseen_Count ? true : false;
                DataManager.av_SummaryCount = feed.av_Summary;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens a tapped news card. It first recolours the navigation bar and sets the footer
        /// focus to News.
        /// </summary>
        private void Tap_NewsItem_Tapped(object sender, EventArgs e)
        {
            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = o_options.NavBarBackground;
            ((NavigationPage)Application.Current.MainPage).BarTextColor = o_options.NavBarText;
            o_options.FooterFocus = "News";
            Frame fr_Sender = (Frame)sender;
            int i_NewsIdToLoad = 0;
            // ClassId holds the NewsId as text. A parse failure leaves 0, which opens the full
            // news list instead of a single item.
            Int32.TryParse(fr_Sender.ClassId, out i_NewsIdToLoad);

            // Only the first tap within the guard window gets through.
            if (b_sp == false)
            {
                b_sp = true;

                if(i_NewsIdToLoad > 0)
                {
                    // Looks the id up in the last fetched list, so it depends on GetNewsCompleted
                    // having stored l_CompanyNews.
                    var newsToLoad = l_CompanyNews.FirstOrDefault(f => f.NewsId == i_NewsIdToLoad);
                    HelperMethods.OpenNewsItem(DataManager, newsToLoad);
                }
                else
                {
                    Application.Current.MainPage.Navigation.PushAsync(new NewsPage(DataManager));
                }
                // Returning false makes the timer fire once, clearing the guard after 250 ms.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    b_sp = false;
                    return false;
                });
            }
        }

        /// <summary>
        /// Requests up to 5 news items from page 1 for the last 365 days. The time part uses a
        /// 24-hour clock (HH) with dashes in the format.
        /// </summary>
        public async void GetNews()
        {
            // Both ends of the range come from the device's local clock.
            DateTime date_Now = DateTime.Now;
            DateTime date_Minus365 = date_Now - TimeSpan.FromDays(365);
            string result = string.Format(
                "PageSize={0}&Page={1}", 5, 1);
            // The quoted '%20' is written literally, so the space between date and time is already
            // URL-encoded in the query string.
            result += "&From=" + date_Minus365.ToString("yyyy-MM-dd'%20'HH-mm-ss");
            result += "&To=" + date_Now.ToString("yyyy-MM-dd'%20'HH-mm-ss");
            try
            {
                var res = await DataManager.api.CallApiAsync<List<NewsWithReadFlag>>($"/v1/News/All?{result}", RequestMethod.Get);
                bool success = res.Item1;
                var response = res.Item2;

                // Only a successful call reaches GetNewsCompleted. An unsuccessful call that
                // throws nothing changes no UI, so the spinner stays in place.
                if (success)
                {
                    GetNewsCompleted(response);
                }
            }
            catch
            {
                // Exceptions from the call are reported through DataManager's fault message with
                // the endpoint name.
                this.DataManager.APIFaultMessage($"News/All", null);
            }
        }

        /// <summary>
        /// Opens a social link. Four known ClassIds map to a configuration key and a default site;
        /// any other ClassId is itself treated as the link. A ClassId of "Coming Soon" shows an
        /// alert titled with the frame's AutomationId instead of opening anything.
        /// </summary>
        private void Tap_SocialMedia_Tapped(object sender, EventArgs e)
        {
            Frame fr_Sender = (Frame)sender;
            var l_Links = new List<Generic_Configuration>();
            var keyId = 0;
            var DefaultLink = "";
            var OpenLink = "";
            switch (fr_Sender.ClassId)
            {
                case "Facebook":
                    keyId = 406;
                    DefaultLink = "https://www.facebook.com";
                    break;
                case "Twitter":
                    keyId = 407;
                    DefaultLink = "https://www.twitter.com";
                    break;
                case "Instagram":
                    keyId = 1432;
                    DefaultLink = "https://www.instagram.com";
                    break;
                case "LinkedIn":
                    keyId = 408;
                    DefaultLink = "https://www.linkedin.com";
                    break;
                default:
                    // An unrecognised ClassId leaves keyId at 0 and uses the ClassId as the
                    // fallback address.
                    DefaultLink = fr_Sender.ClassId;
                    break;
            }
            if(DefaultLink == "Coming Soon")
            {
				Application.Current.MainPage.DisplayAlert(fr_Sender.AutomationId, "Coming Soon", "OK");
                return;
			}
            // The lookup and any dialogs run on the main thread, because DisplayActionSheet and
            // DisplayAlert are UI calls awaited inside this lambda.
            Device.BeginInvokeOnMainThread(async () =>
            {


                // Collects every multi-level configuration entry for the chosen key; there may be
                // none, one or several.
                l_Links = this.DataManager.MultiUser.GenericConfigMultiLevel.Where(f => f.Generic_Configuration_Key_Id == keyId).ToList();
                // No configured entries: open the default site directly.
                if (l_Links.Count == 0)
                {
                    Device.OpenUri(new Uri(DefaultLink));
                    return;
                }
                else if (l_Links.Count == 1)
                {
                    OpenLink = l_Links.First().Value;
                }
                else if (l_Links.Count > 1)
                {
                    // Several entries: the user picks one by its value from an action sheet.
                    // Choosing Cancel ends the handler.
                    OpenLink = await Application.Current.MainPage.DisplayActionSheet("Open Link", "Cancel", null, l_Links.Select(t => t.Value).ToArray());
                    if (OpenLink == "Cancel")
                    {
                        return;
                    }
                }

                // A null choice falls through to the default link in the else branch below.
                if (OpenLink != null)
                {
                    // LinkedIn links go through a Continue/Cancel warning first unless
                    // LinkedInAuthorisation is set.
                    if (fr_Sender.ClassId == "LinkedIn" && !LinkedInAuthorisation)
                    {
                        var response = await Application.Current.MainPage.DisplayAlert("Warning", "LinkedIn encourages all users to be logged in to their account before accessing public pages. You will not be authorised to see this page otherwise.", "Continue", "Cancel");
                        if (response)
                        {
                            Device.OpenUri(new Uri(OpenLink));
                        }
                    }
                    else
                    {
                        Device.OpenUri(new Uri(OpenLink));
                    }
                }
                else
                {
                    Device.OpenUri(new Uri(DefaultLink));
                }
            });
        }

        #region IMenuData

        /// <summary>
        /// Hides the base method of the same name. It builds a clickable 1x1 MenuTile whose Token
        /// is the raw tileName, and its click events come from GenerateButtonClicks keyed by that
        /// name and the config key. The displayed title is the PageTitles entry for tileName when
        /// present, otherwise tileName itself. Unless showOnSideBar is false, it also registers a
        /// sidebar entry.
        /// </summary>
        public new static MenuTile AddToSideBarPanel(MainMenuV2 layout, string tileName, ImageSource icon,
            int? genericConfigKey = null, BooleanDelegate visibilityAction = null, bool showTile = true, SvgImageSource svgIcon = null, string description = "", bool showOnSideBar = true)
        {
            var backgroundColor = Color.White;

            var tile = new MenuTile
            {
                IsButton = true,
                GenericConfigKey = genericConfigKey,
                Actions = new Dictionary<string, BooleanDelegate>()
                {
                    {"visibility", visibilityAction}
                },
                IsVisible = showTile,
                Token = tileName,
                ButtonClickEvents = GenerateButtonClicks(tileName, layout, genericConfigKey),
                CanScroll = false,
                Width = 1,
                Height = 1,
                WiderMargin = Device.RuntimePlatform == "Android" ? true : false
            };

            //V2 - Used to create the slideout menu
            tile.Content = CreateTileContent(tile, layout.Options.PageTitles != null && layout.Options.PageTitles.Keys.Contains(tileName) ? layout.Options.PageTitles[tileName] : tileName, tileName,
                icon, layout.Options, description);
            // Sidebar registration happens while the tile is built, so the sidebar order follows
            // the order in which tiles are created.
            if (showOnSideBar)
            {
                // The sidebar gets the translated title, while Token stays the raw name that
                // AddNavigationBarButton checks against Account, Help and Log Out.
                AddNavigationBarButton(layout, layout.Options.PageTitles != null && layout.Options.PageTitles.Keys.Contains(tileName) ? layout.Options.PageTitles[tileName] : tileName, tile, svgIcon);
            }


            return tile;
        }
        /// <summary>
        /// Adds a sidebar entry that shares the tile's click events and Token, with a notification
        /// badge shown when the count is above zero.
        /// </summary>
        private static void AddNavigationBarButton(MainMenuV2 layout, string tileName,
            MenuTile tile, SvgImageSource svgIcon)
        {
            var layer = new MenuSidebarItem
            {
                Title = tileName.Format(layout.Options.MenuTileTextType),
                ButtonClickEvents = tile.ButtonClickEvents,
                Token = tile.Token,
                DividerRow = new GridLength(0, GridUnitType.Absolute),
                BackgroundColor = layout.Options.SidebarBehindText,
                TextColor = layout.Options.SidebarTextColor,
                FontSize = 15,
                Margin = new Thickness(5),
                ImgIcon = svgIcon,
                TextFontFamily = layout.o_options.TextFamilyBold,
                DividerSet = tileName == "Divider"
            };
            // The badge text is the count as a string; the badge is shown only for counts above
            // zero.
            var count = GetNotificationBubbleCount(layer);
            layer.NotificationCount = count.ToString();
            layer.ShowNotification = count > 0;

            // Once a blank-titled entry exists, any entry other than Account, Help or Log Out is
            // inserted four places from the end. In the constructor, News to Checklists are
            // appended before the blank exists, then the blank and the three account entries are
            // appended. A tile added later with 12 entries present is inserted at index 8, which
            // puts it before the blank divider. This relies on the blank entry's title staying
            // empty after formatting.
            if (layout._menuNavigationItems.Count(c => c.Title == "") > 0
                && !new[] { "Account", "Help", "Log Out" }.Contains(tile.Token))
            {
                layout._menuNavigationItems.Insert(layout._menuNavigationItems.Count - 4, layer);
            }
            else
            {
                layout._menuNavigationItems.Add(layer);
            }
        }

        /// <summary>
        /// Builds a tile's frame. For the name "Divider" it has a transparent background, one row
        /// and one column, and shows either a rounded bar or a centred description. For any other
        /// name it has two rows (an auto row for the title, a star row for the description) and two
        /// columns (2* text and an auto icon column). The title stack is added last, so it sits in
        /// cell 0,0 above the other children.
        /// </summary>
        public static Frame CreateTileContent(MenuTile tile, string tileName, string id, ImageSource icon,
            Options options, string Description)
        {
            var isDivider = tileName == "Divider" ? true : false;
            var mainFrame = new Frame { CornerRadius = 10 };
            mainFrame.Padding = 0;
            mainFrame.Margin = 0;
            // Dividers are transparent so only the bar or text inside them shows; ordinary tiles
            // use MenuGridBG.
            mainFrame.BackgroundColor = isDivider == true ? Color.Transparent : options.MenuGridBG;
            mainFrame.HasShadow = false;


            var grid_MainMenuTile = new Grid {
                HeightRequest = options.MenuGridHeight,

                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                ColumnSpacing = 5,
                RowSpacing = 0,
                Opacity = 1
            };
            if(isDivider == false)
            {
                grid_MainMenuTile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            }
            grid_MainMenuTile.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid_MainMenuTile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            if (isDivider == false){
                grid_MainMenuTile.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            }

            var mainLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };


            // With BigTitleNoDesc set, the tile shows only a large title and no description.
            if (!options.BigTitleNoDesc)
            {
                if (isDivider == false)
                {
                    // Title font: names longer than 30 characters drop to LargeTextSize - 1, but
                    // IsUpper always uses SecondaryTextSize. With no description, the title wraps
                    // to two lines; with a description, it truncates to one line unless the name
                    // contains a newline, which allows two.
                    mainLayout.Children.Add(new FontLabel
                    {
                        Text = options.IsUpper ? tileName.ToUpper() : tileName,
                        FontSize = tileName.Length > 30 ? options.IsUpper ? options.SecondaryTextSize : options.LargeTextSize - 1 : options.IsUpper ? options.SecondaryTextSize : options.LargeTextSize,
                        FontFamily = options.TextFamilyBold,
                        TextColor = options.MenuTilesTitleColour,
                        Margin = new Thickness(10, 10, 0, 0),
                        MaxLines = String.IsNullOrWhiteSpace(Description) ? 2 : tileName.Contains("\n") ? 2 : 1,
                        LineBreakMode = String.IsNullOrWhiteSpace(Description) ? LineBreakMode.WordWrap : LineBreakMode.TailTruncation,
                    });
                }
                // A divider without a description becomes a thin rounded bar; a divider with a
                // description shows that text centred in row 0.
                if (isDivider && string.IsNullOrWhiteSpace(Description))
                {
                    grid_MainMenuTile.Children.Add(new BoxView { HeightRequest = 8, BackgroundColor = options.MenuGridBG, Margin = new Thickness(5), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.Center, CornerRadius = 4 });
                }
                else
                {
                    // Description font depends on width and length: below 385 wide, it is
                    // SmallTextSize for text over 135 characters and SmallTextSize + 1 otherwise;
                    // at 385 or wider, SmallTextSize + 1 and + 2. For example, 400 wide and 100
                    // characters gives SmallTextSize + 2. A null MainPage takes the wider branch.
                    // The text goes in row 1 for tiles and row 0 for dividers.
                    grid_MainMenuTile.Children.Add(new FontLabel { 
                        Text = Description, 
                        TextColor = options.MenuTilesDescColour, 
                        FontSize = Application.Current?.MainPage?.Width < 385 ? Description.Length > 135 ? options.SmallTextSize : options.SmallTextSize +1 : Description.Length > 135 ? options.SmallTextSize + 1 : options.SmallTextSize +2, 
                        FontFamily = options.TextFamily, 
                        Margin = new Thickness(10, 2),
                        HorizontalTextAlignment = isDivider ? TextAlignment.Center : TextAlignment.Start,
                        VerticalOptions = isDivider ? LayoutOptions.Center : LayoutOptions.Start
                    }, 0, isDivider == false ? 1 : 0);
                }
            }
            else
            {
                mainLayout.Children.Add(new FontLabel
                {
                    Text = options.IsUpper ? tileName.ToUpper() : tileName,
                    FontSize = options.LargeTextSize,
                    FontFamily = options.TextFamilyBold,
                    TextColor = options.MenuTilesTitleColour,
                    Margin = new Thickness(20, 45, 0, 10),
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.WordWrap
                });
            }


            if (isDivider == false)
            {

                // Add(view, left, right, top, bottom): this backing box fills column 1 across rows
                // 0 and 1, behind the icon.
                if (options.MenuBGTransparent == false)
                {
                    grid_MainMenuTile.Children.Add(new BoxView
                    {
                        BackgroundColor = options.BehindTileBackground,
                        WidthRequest = 100,
                        HeightRequest = 100,
                        CornerRadius = new CornerRadius(0, 10, 0, 10)
                    }, 1, 2, 0, 2);
                }

                if (options.TileBGImage != null)
                {
                    // The optional background image spans both columns and both rows, aligned to
                    // the bottom-right corner.
                    grid_MainMenuTile.Children.Add(new CachedImage { Source = options.TileBGImage, HeightRequest = 100, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End, Aspect = Aspect.AspectFit, Margin = new Thickness(0, 0, 0, 0) }, 0, 2, 0, 2);
                }
                // TileIconFullEnd makes the icon fill the icon column edge to edge; otherwise it
                // fits, anchored bottom-right with a 5-unit right margin.
                if (options.TileIconFullEnd)
                {
                    grid_MainMenuTile.Children.Add(new Image { Source = icon, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.Fill, Margin = new Thickness(0, 0, 0, 0), Aspect = Aspect.AspectFill, HeightRequest = 100, WidthRequest = 100 }, 1, 2, 0, 2);
                }
                else
                {
                    grid_MainMenuTile.Children.Add(new Image { Source = icon, HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.EndAndExpand, Margin = new Thickness(0, 0, 5, 0), Aspect = Aspect.AspectFit, HeightRequest = 100, WidthRequest = 100 }, 1, 2, 0, 2);
                }
            }

            mainFrame.Content = grid_MainMenuTile;

            // The notification bubble goes at the end of the horizontal title stack, pushed to the
            // right. Its top margin is larger for big titles (35) so it lines up with their larger
            // top margin of 45.
            var bub = AddGenericNotificationBubble(options, tile);
            bub.Margin = options.BigTitleNoDesc ? new Thickness(0, 35) : new Thickness(0, 10);
            bub.HorizontalOptions = LayoutOptions.End;
            bub.VerticalOptions = LayoutOptions.Start;
            mainLayout.Children.Add(bub);
            grid_MainMenuTile.Children.Add(mainLayout);
            return mainFrame;
        }
        #endregion

        #region NEWS

        /// <summary>
        /// Stores the fetched news and backfills any missing Live_Start_Date with CreateDate,
        /// because TimeCreated reads Live_Start_Date.Value. Drawing happens on the main thread: an
        /// empty list hides the whole news header. Any exception, including a null result hitting
        /// the loop, replaces the header's second child with an error label.
        /// </summary>
        private void GetNewsCompleted(List<NewsWithReadFlag> result)
        {
            try
            {
                l_CompanyNews = result;
                foreach (NewsWithReadFlag nwrf in l_CompanyNews)
                {
                    if (!nwrf.Live_Start_Date.HasValue)
                    {
                        nwrf.Live_Start_Date = nwrf.CreateDate;
                    }
                }

                Device.BeginInvokeOnMainThread(() => {
                    if (l_CompanyNews != null && l_CompanyNews.Count > 0)
                    {
                        DrawCompanyNewsList(l_CompanyNews);
                    }
                    else
                    {
                        companyNews.IsVisible = false;
                    }
                });
            }
            catch(Exception ex)
            {
                ex.ToString();
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Index 1 is the spinner added in the constructor, which is the child the
                    // error label replaces.
                    companyNews.Children.RemoveAt(1);
                    companyNews.Children.Add(
                    new FontLabel{
                        Text = "Could not retrieve News articles at this time",
                        HorizontalTextAlignment = TextAlignment.Start,
                        TextColor = o_options.DarkGrey,
                        FontFamily = o_options.TextFamily,
                        FontSize = o_options.SecondaryTextSize,
                        Margin = new Thickness(10, 50, 10, 0)}
                    );
                });
            }
        }

        private StackLayout sl_CompanyNews;
        private ScrollView sv_CompanyNews;


        /// <summary>
        /// Draws the news strip. It removes the spinner and gives active items without a priority
        /// the value 999 so they sort after any item with a real priority. It then takes the five
        /// active items ordered by priority, newest first within a priority; for example,
        /// priorities 1, null and 2 come out as 1, 2 and 999. Each card becomes a fixed-size frame
        /// laid out by NewsType.
        /// </summary>
        private void DrawCompanyNewsList(List<NewsWithReadFlag> l_DrawNews)
        {
            sv_CompanyNews.Content = sl_CompanyNews;
            var activityIndicator_News = companyNews.Children.FirstOrDefault(f => f is ActivityIndicator);
            if (activityIndicator_News != null)
            {
                companyNews.Children.Remove(activityIndicator_News);
            }

            // The inner null check repeats the Where filter, so every item this loop visits gets
            // 999.
            foreach (var p in l_DrawNews.Where(w => w.Active == 1 && w.Priority == null))
            {
                if(p.Priority == null)
                {
                    p.Priority = 999;
                }
            }

            var drawNews = 
                l_DrawNews
                .Where(w => w.Active == 1)
                .OrderBy(o => o.Priority)
                .ThenByDescending(t => t.CreateDate)
                .Take(5)
                .ToList();

            // Clearing first lets a repeat call rebuild the cards instead of adding duplicates to
            // the stack.
            sl_CompanyNews.Children.Clear();
            foreach (var nw in drawNews)
            {
                var margin = new Thickness(10, 0);
                // The edge margins test against the first and last items of the list passed in,
                // not of the five drawn. An item that is both first and last gets the left-only
                // margin, because the second test runs after the first.
                if(l_DrawNews.Count > 0 && nw == l_DrawNews[0])
                {
                    margin = new Thickness(0, 0, 10, 0);
                }
                if (nw == l_DrawNews[l_DrawNews.Count -1])
                {
                    margin = new Thickness(10, 0, 0, 0);
                }
                Frame fr_News = new Frame()
                    {
                        ClassId = nw.NewsId.ToString(),
                        IsClippedToBounds = true,
                        BackgroundColor = Color.White,
                        Margin = margin,
                        Padding = 0,
                        HasShadow = false,
                        HeightRequest = Device.RuntimePlatform == "iOS" ? 205 : 220,
                        WidthRequest = 220
                    };

                Grid nrg = new Grid
                {
                    IsClippedToBounds = true,
                    Margin = 0,
                    RowSpacing = Device.RuntimePlatform == "iOS" ? 5 : 0,
                    BackgroundColor = Color.Transparent
                };

                fr_News.Content = nrg;

                //Check for Encoding
                nw.Caption = nw.Caption.DecodeEncodedNonAsciiCharacters().Replace("<br>", "\n");
                nw.NewsContent = nw.NewsContent.DecodeEncodedNonAsciiCharacters().Replace("&nbsp;??", " ").Replace("&nbsp;", " ").Replace("&amp;", "&");
                nw.NewsTitle = nw.NewsTitle.DecodeEncodedNonAsciiCharacters().Replace("<br>", "\n");

                switch (nw.NewsType)
                {
                    // Image cards use a 130-high picture row, an auto row for the time and a star
                    // row for a two-line title. For this type NewsContent holds the picture's
                    // address, so an empty value skips the card entirely and it is never added to
                    // the strip.
                    case "Image":
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(130, GridUnitType.Absolute) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        if (String.IsNullOrWhiteSpace(nw.NewsContent))
                        {
                            continue;
                        }

                        CachedImage newsHeader = new CachedImage
                        {
                            Source = ImageSource.FromUri(new Uri(nw.NewsContent)),
                            DownsampleToViewSize = true,
                            WidthRequest = 200,
                            HeightRequest = 130,
                            DownsampleHeight = 130,
                            DownsampleWidth = 200,
                            Aspect = Device.RuntimePlatform == "iOS" ? Aspect.AspectFill : Aspect.AspectFit,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = 0
                        };
                        nrg.Children.Add(newsHeader);
                        //Title & Time
                        nrg.Children.Add(new FontLabel
                        {
                            Text = TimeCreated(nw),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkGrey,
                            FontFamily = o_options.TextFamily,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 0, 10, 0)
                        }, 0, 1);

                        nrg.Children.Add(new FontLabel
                        {
                            Text = nw.NewsTitle,
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkerGrey,
                            FontFamily = o_options.TextFamilyBold,
                            FontSize = o_options.PrimaryTextSize,
                            Margin = new Thickness(10, 0, 10, 0),
                            MaxLines = 2
                        }, 0, 2);
                        break;

                    // Text cards use fixed rows for the time (20 on Android, 15 elsewhere), a
                    // 30-high title and a 20-high "Show more..." footer, with the HTML body in the
                    // star row between them.
                    case "Text":
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Device.RuntimePlatform == "Android" ? 20 : 15, GridUnitType.Absolute) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });

                        //1 Time
                        //2 Title
                        //3 Content html
                        //4 Link

                        nrg.Children.Add(new FontLabel
                        {
                            Text = TimeCreated(nw),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkGrey,
                            FontFamily = o_options.TextFamily,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 5, 10, 0)
                        });

                        nrg.Children.Add(new FontLabel
                        {
                            Text = nw.NewsTitle.ConvertUnicode(),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkerGrey,
                            FontFamily = o_options.TextFamilyBold,
                            FontSize = o_options.PrimaryTextSize,
                            Margin = new Thickness(10, 0, 10, 0),
                            MaxLines = 2,
                            LineBreakMode = LineBreakMode.TailTruncation

                        }, 0, 1);

                        // The body is converted from HTML to formatted spans at the small text
                        // size. Only iOS also caps it at six lines with tail truncation.
                        Label newsContent = new Label
                        {
                            FormattedText = HelperMethods.HtmltoFormattedString(DataManager, DataManager.Options.SmallTextSize, nw.NewsContent),

                            HorizontalTextAlignment = TextAlignment.Start,
                            FontSize = DataManager.Options.SmallTextSize,
                            TextColor = o_options.DarkerGrey,
                            Margin = new Thickness(10, 5),
                            VerticalOptions = LayoutOptions.Fill,
                            HeightRequest = 120
                        };


                        if (Device.RuntimePlatform == "iOS")
                        {
                            newsContent.MaxLines = 6;
                            newsContent.LineBreakMode = LineBreakMode.TailTruncation;
                        }
                        nrg.Children.Add(newsContent, 0, 2);
                        nrg.Children.Add(new FontLabel
                        {
                            Text = "Show more...",
                            HorizontalTextAlignment = TextAlignment.Start,
                            VerticalTextAlignment = TextAlignment.End,
                            TextColor = Color.Black,
                            FontFamily = o_options.TextFamilyBold,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 0, 10, 4)
                        }, 0, 3);
                        break;

                    // Video and audio share one layout: a thumbnail with a padded play icon laid
                    // over it in row 0, then the time and the title. The bundled video image is
                    // used when there is no thumbnail URL.
                    case "Video":
                    case "Audio":
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(130, GridUnitType.Absolute) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                        nrg.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                        Grid player = new Grid
                        {
                            Padding = 0,
                            Margin = 0,
                            RowSpacing = 0,
                            IsClippedToBounds = true,
                        };

                        CachedImage img_ThumbNail = new CachedImage
                        {
                            DownsampleToViewSize = true,
                            WidthRequest = 200,
                            HeightRequest = 130,
                            Aspect = Aspect.AspectFill,
                            VerticalOptions = LayoutOptions.Start
                        };

                        CachedImage img_PlayIcon = new CachedImage
                        {
                            DownsampleToViewSize = true,
                            WidthRequest = 200,
                            HeightRequest = 130,
                            Aspect = Aspect.AspectFit,
                            Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.play.png"),
                            VerticalOptions = LayoutOptions.Start
                        };

                        Grid iconInsert = new Grid
                        {
                            Padding = 20
                        };
                        iconInsert.Children.Add(img_PlayIcon);


                        player.Children.Add(img_ThumbNail);

                        // Both the player and the icon grid go into row 0, and the icon is added
                        // later so it draws on top of the thumbnail.
                        nrg.Children.Add(player);
                        nrg.Children.Add(iconInsert);

                        if (!string.IsNullOrWhiteSpace(nw.ThumbnailUrl))
                        {
                            img_ThumbNail.Source = nw.ThumbnailUrl;
                        }
                        else
                        {
                            img_ThumbNail.Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.video.png");
                        }

                        nrg.Children.Add(new FontLabel
                        {
                            Text = TimeCreated(nw),
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkGrey,
                            FontFamily = o_options.TextFamily,
                            FontSize = o_options.SmallTextSize,
                            Margin = new Thickness(10, 0),
                            MaxLines = 2
                        }, 0, 1);

                        nrg.Children.Add(new FontLabel
                        {
                            Text = nw.NewsTitle,
                            HorizontalTextAlignment = TextAlignment.Start,
                            TextColor = o_options.DarkerGrey,
                            FontFamily = o_options.TextFamilyBold,
                            FontSize = o_options.PrimaryTextSize,
                            Margin = new Thickness(10, 0),
                            MaxLines = 2
                        }, 0, 2);
                        break;
                }


                // The shared recognizer is attached to each card; the card's ClassId tells the
                // handler which NewsId was tapped.
                fr_News.GestureRecognizers.Add(tap_NewsItem);
                sl_CompanyNews.Children.Add(fr_News);

            }
            // The scroll view takes row 1 in place of the removed spinner.
            companyNews.Children.Add(sv_CompanyNews, 0, 1);
        }
        /// <summary>
        /// Wraps news content in a minimal HTML document after ConvertUnicode. The iOS version adds
        /// a charset meta tag and a style giving spans a 10-unit vertical margin.
        /// </summary>
        private string NewsContentWithHTML(string _newscontent)
        {
            if (Device.RuntimePlatform == "iOS")
            {
                return "<!DOCTYPE html><html><head><meta http-equiv=\"Content-Type\"content=\"text/html; charset=ISO-8859-1\"><style>span { margin: 10px 0; }</style></head><body>" + _newscontent.ConvertUnicode() + "</body></html>";
            }

            return "<!DOCTYPE html><html><head></head><body>" + _newscontent.ConvertUnicode() + "</body></html>";
        }
        /// <summary>
        /// Formats how long ago an item went live, in order: a different year gives "d MMM yy";
        /// today gives minutes or hours; the last seven days give days; anything else gives "d MMM"
        /// in the user's language. Translations with a "~" have it replaced by the number, so "~
        /// hours ago" becomes "3 hours ago"; a translation without "~" falls back to the English
        /// wording. It needs Live_Start_Date to be set, which GetNewsCompleted ensures.
        /// </summary>
        private string TimeCreated(NewsWithReadFlag nw)
        {
            string number, res = "";
            if (nw.Live_Start_Date.Value.Date.Year != DateTime.Now.Date.Year)
            {
                return nw.Live_Start_Date.Value.ToString("d MMM yy");
            }
            if (nw.Live_Start_Date.Value.Date == DateTime.Now.Date)
            {
                // Same hour: a current minute no more than two past the start minute gives "Just
                // now". For example, a start at 10:15 and now 10:17 gives "Just now", while 10:20
                // gives "5 minutes ago".
                if (DateTime.Now.Hour == nw.Live_Start_Date.Value.Hour)
                {
                    if (DateTime.Now.Minute <= nw.Live_Start_Date.Value.AddMinutes(2).Minute)
                    {
                        return HelperMethods.GetTranslationText("Just now", DataManager);
                    }
                    number = (DateTime.Now.Minute - nw.Live_Start_Date.Value.Minute).ToString();
                    res = HelperMethods.GetTranslationText("minutes ago", DataManager);
                    if (!res.Contains("~")) return number + " minutes ago";
                    return res.Replace("~", number);
                }
                // When the current hour equals the start hour plus one, the text is "1 hour ago".
                // For example, 09:40 to 10:05 gives "1 hour ago", and 07:10 to 10:05 falls to the
                // hour difference, "3 hours ago".
                if (DateTime.Now.Hour == nw.Live_Start_Date.Value.AddHours(1).Hour)
                {
                    return HelperMethods.GetTranslationText("1 hour ago", DataManager);
                }
                number = (DateTime.Now.Hour - nw.Live_Start_Date.Value.Hour).ToString();
                res = HelperMethods.GetTranslationText("hours ago", DataManager);
                if (!res.Contains("~")) return number + " hours ago";
                return res.Replace("~", number);
            }
            // Within seven days, exactly the previous date gives "1 day ago"; otherwise the
            // day-of-year difference is used, so an item three days old gives "3 days ago". The
            // year check above keeps both dates in the same year.
            if (DateTime.Now.Date <= nw.Live_Start_Date.Value.Date.AddDays(7))
            {
                if (DateTime.Now.Date == nw.Live_Start_Date.Value.Date.AddDays(1))
                {
                    return HelperMethods.GetTranslationText("1 day ago", DataManager);
                }
                number = (DateTime.Now.DayOfYear - nw.Live_Start_Date.Value.DayOfYear).ToString();
                res = HelperMethods.GetTranslationText("days ago", DataManager);
                if (!res.Contains("~")) return number + " days ago";
                return res.Replace("~", number);
            }
            // Builds a neutral culture from the UI language's two-letter code, so month
            // abbreviations follow the user's language.
            var culture = new System.Globalization.CultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName); // Get the user's culture.

            return nw.Live_Start_Date.Value.ToString("d MMM", culture);
        }
        #endregion

        #region FOOTER

        /// <summary>
        /// Builds the footer. It has one equal column per item, each with an icon row and a label
        /// row and a transparent tap area on top. The item matching FooterFocus is highlighted, and
        /// an Activity item gets a red dot when it has unseen items and is not focused. A single
        /// user gets only Home, Courses and Stats. The grid is stored in the static footerGrid, and
        /// on Android it is wrapped in an outer frame whose background shows as a line above the
        /// footer.
        /// </summary>
        private Frame GenerateFooter(DataManager da_datamanager)
        {

            Frame dr_FooterCoverBG = new Frame()
            {
                BackgroundColor = Color.FromHex("9A9A9A")
            };
            dr_FooterCoverBG.Padding = new Thickness(0,1,0,0);

            Frame dr_FooterBG = new Frame()
            {
                Margin = new Thickness(0, 1, 0, 0),
                Padding = Device.RuntimePlatform == "Android" ? new Thickness(0, 1, 0, 0) : 0,
                BackgroundColor = Options.MenuFooterColour,
            };

            footerGrid = new Grid
            {
                RowSpacing = 0,
                Padding = 0,
                Margin = new Thickness(20, 0, 20, 0),
                ColumnSpacing = 0,
                BackgroundColor = Options.MenuFooterColour,
                HeightRequest = Device.RuntimePlatform == "Android" ? 70 : 80
            };
            int footerItemsCount = 0;
            // A single user always gets three columns, matching the three keys kept by the
            // RemoveAll below.
            if(DataManager.SingleUser != null)
            {
                footerItemsCount = 3;
            }
            else
            {
                footerItemsCount = o_options.kvp_FooterItems.Count;
            }
            
            for (var p = 0; p < footerItemsCount; p++)
            {
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            }

            var kvp_Items = new List<KeyValuePair<string, string>>();
            var tap_Footer = new TapGestureRecognizer();
            bool b_StopSpam = false;
            kvp_Items = o_options.kvp_FooterItems;
            if (DataManager.SingleUser != null)
            {
                kvp_Items.RemoveAll(r => r.Key != "Home" && r.Key != "Courses" && r.Key != "Stats");

            }
            for (var i = 0; i < kvp_Items.Count; i++)
            {

                var grid = new Grid
                {
                    ClassId = kvp_Items[i].Key,
                    BackgroundColor = Options.MenuFooterColour,
                    Margin = new Thickness(0, 5),
                    VerticalOptions = Device.RuntimePlatform == "iOS" ? LayoutOptions.Start : LayoutOptions.Center

                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Absolute) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Icons
                var footerImg = new SvgCachedImage { VerticalOptions = LayoutOptions.Fill };
                // Label
                var tileLabel = new FontLabel
                {
                    Text = kvp_Items[i].Value,
                    TextColor = o_options.FooterUnselectedColour,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontFamily = o_options.TextFamilyLight,
                    FontSize = o_options.FooterTextFontSize,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The label text, not the key, is compared with FooterFocus, ignoring case; the
                // tap handler stores the tapped label as the new focus.
                if (kvp_Items[i].Value.ToLower() == o_options.FooterFocus.ToLower())
                {
                    RenderFooterIcons(true, kvp_Items[i].Key, footerImg, o_options);

                    tileLabel.TextColor = o_options.PrimaryAppColour;
                }
                else
                    RenderFooterIcons(false, kvp_Items[i].Key, footerImg, o_options);
                grid.Children.Add(footerImg, 0, 0);
                grid.Children.Add(tileLabel, 0, 1);

                var count = 0;
                // The unseen count comes from the summary GetActivity stores, so the dot reflects
                // the feed as of the last time the menu appeared.
                count = DataManager.av_SummaryCount.Unseen_Count;
                //so adding the activity notification bubble
                if (o_options.FooterFocus != kvp_Items[i].Value && kvp_Items[i].Key == "Activity" && count > 0)
                {
                    if (o_options.FooterFocus == "Home")
                    {
                        ActivityBubbleShowing = true;
                    }
                    grid.Children.Add(new BoxView
                    {
                        BackgroundColor = Color.Red,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Start,
                        Margin = new Thickness(0, 0, 10, 0),
                        CornerRadius = 6,
                        HeightRequest = 12,
                        WidthRequest = 12,
                    });
                }
                else if (o_options.FooterFocus == "Home" && count == 0)
                {
                    ActivityBubbleShowing = false;
                }



                // Tap Click Area
                var tileClickable = new BoxView
                {
                    ClassId = kvp_Items[i].Key,
                    AutomationId = kvp_Items[i].Value,
                    Color = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                grid.Children.Add(tileClickable, 0, 1, 0, 2);

                footerGrid.Children.Add(grid, i, 0);
                //FOOTER EVENT
                tileClickable.GestureRecognizers.Add(tap_Footer);
            }
            #region Footer Gesture
            b_StopSpam = false;

            // One handler serves every footer item. It ignores taps on the already-highlighted
            // item (its label is in the primary colour) and taps within 250 ms of the previous
            // one. It then pops back to the Menu page, checks connectivity, sets the focus and
            // navigates by key, sending unknown keys to Options.FooterClick.
            tap_Footer.Tapped += async (sender, e) =>
            {
                var obj = (BoxView)sender;
                var tileLabel = (Label)((Grid)obj.Parent).Children.FirstOrDefault(f => f is Label);
                if (tileLabel?.TextColor == o_options.PrimaryAppColour)
                {
                    return;
                }
                if (b_StopSpam)
                {
                    return;
                }
                b_StopSpam = true;
                //POP
                var currentPage = Application.Current.MainPage;
                // Walks the stack from the top and stops at the first Menu page. On iOS, with
                // exactly two pages on the stack, the page is removed rather than popped.
                foreach (var p in currentPage.Navigation.NavigationStack.Reverse())
                {
                    if (p is Bravatec.Xamarin.Forms.Menu.Menu)
                    {
                        break;
                    }
                    if (Device.RuntimePlatform == "iOS" && currentPage.Navigation.NavigationStack.Count == 2)
                    {
                        currentPage.Navigation.RemovePage(p);
                        continue;
                    }
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
                currentPage = null;
                //GARBAGE COLLECT
                GC.Collect();
                // In offline mode an alert replaces navigation, and FooterFocus is left as it was.
                if (_settingsManager != null && _settingsManager.InternetConnectionStatus() == "no connection")
                {
                    await Application.Current.MainPage.DisplayAlert("No internet connection available", "Unavailable in offline mode", "OK");
                }
                else
                {
                    o_options.FooterFocus = obj.AutomationId;

                    switch (obj.ClassId)
                    {
                        case "Home":
                            //ACTIVITY BUBBLE Main Menu Navigation
                            if (da_datamanager.b_ShowActivityBubble != ActivityBubbleShowing)
                            {
                                try
                                {
                                    await Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(da_datamanager));
                                }
                                catch (Exception ex)
                                {
                                    ex.ToString();
                                }
                            }
                            break;
                        case "Courses":
                            await Application.Current.MainPage.Navigation.PushAsync(new Courses(da_datamanager));
                            break;
                        case "Library":
                            await Application.Current.MainPage.Navigation.PushAsync(new Bookshelf(da_datamanager, 0));
                            break;
                        case "Stats":
                            await Application.Current.MainPage.Navigation.PushAsync(new Stats(da_datamanager));
                            break;
                        case "Profile":
                            await Application.Current.MainPage.Navigation.PushAsync(new UserProfile(da_datamanager, DataManager.MultiUser.MultiUserId));
                            break;
                        case "News":
                            await Application.Current.MainPage.Navigation.PushAsync(new NewsPage(da_datamanager, 0));
                            break;
                        case "Inbox":
                            await Application.Current.MainPage.Navigation.PushAsync(new MessagesPage(da_datamanager));
                            break;
                        case "Activity":
                            await Application.Current.MainPage.Navigation.PushAsync(new ActivityCenter(da_datamanager));
                            break;
                        case "Search":
                            await Application.Current.MainPage.Navigation.PushAsync(new CampusSearch(da_datamanager));
                            break;

                        // Keys not handled here are passed to the options' FooterClick callback.
                        default:
                            o_options.FooterClick(obj.ClassId);
                            break;
                    }
                }
                // Clears the tap guard after 250 ms; returning false keeps the timer from
                // repeating.
                Device.StartTimer(TimeSpan.FromMilliseconds(250), () =>
                {
                    b_StopSpam = false;
                    return false;
                });
                //GARBAGE COLLECT
                GC.Collect();
            };
            #endregion

            // For one specific MultiUserId the grid is not attached, and the bare background frame
            // is returned without the footer items.
            if (da_datamanager.MultiUser?.MultiUserId != 2090299)
            {
                dr_FooterBG.Content = footerGrid;

                // Only Android wraps the footer in the outer frame, whose one-unit top padding
                // shows its background as a top border.
                if (Device.RuntimePlatform == "Android")
                {
                    dr_FooterCoverBG.Content = dr_FooterBG;
                    return dr_FooterCoverBG;
                }
            }

            return dr_FooterBG;
        }

        /// <summary>
        /// Picks the footer icon for an item key from l_FooterIcons. The selected state prefers the
        /// BrandingSource URI and falls back to LocalSource; the unselected state does the same
        /// with its own pair. A key with no entry leaves the image unchanged.
        /// </summary>
        private static void RenderFooterIcons(bool Selected, string Type, SvgCachedImage img, Options o_options)
        {
            var classItem = o_options.l_FooterIcons.FirstOrDefault(t => t.FooterTerm == Type);
            if (classItem != null)
            {
                img.Source = Selected
                    ? !string.IsNullOrWhiteSpace(classItem.BrandingSource)
                        ? SvgImageSource.FromUri(new Uri(classItem.BrandingSource))
                        : classItem.LocalSource
                    : !string.IsNullOrWhiteSpace(classItem.UnselectedBrandingSource)
                        ? SvgImageSource.FromUri(new Uri(classItem.UnselectedBrandingSource))
                        : classItem.UnselectedLocalSource;
            }
        }
        /// <summary>
        /// Restyles the static footer so only the item whose ClassId (the item key) matches Type,
        /// ignoring case, is highlighted. GenerateFooter matches FooterFocus against the label
        /// value, so callers here pass the key instead.
        /// </summary>
        public static void ToggleHighlightedFooters(string Type, Options opt)
        {
            foreach (var grid in footerGrid.Children.Where(w => w is Grid))
            {
                var footerImg = (SvgCachedImage)((Grid)grid).Children.FirstOrDefault(f => f is SvgCachedImage);
                var tileLabel = (Label)((Grid)grid).Children.FirstOrDefault(f => f is Label);

                if (((Grid)grid).ClassId.ToLower() == Type.ToLower())
                {
                    RenderFooterIcons(true, ((Grid)grid).ClassId, footerImg, opt);
                    tileLabel.TextColor = opt.PrimaryAppColour;
                }
                else
                {
                    RenderFooterIcons(false, ((Grid)grid).ClassId, footerImg, opt);
                    tileLabel.TextColor = opt.FooterUnselectedColour;
                }
            }
        }

        #endregion
    }
}
