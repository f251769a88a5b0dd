using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Classes.Interfaces;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using ImageCircle.Forms.Plugin.Abstractions;
using Bravatec.Xamarin.Shell.Classes;
using System.Runtime.InteropServices;
using Bravatec.Xamarin.Forms.Classes;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using Bravatec.Core.Models.Sql;
using Pathway = Bravatec.Core.Models.Api.Pathway.Pathway;
using PathwayCollection = Bravatec.Core.Models.Api.Pathway.PathwayCollection;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
using PathwayGroup = Bravatec.Core.Models.Api.Pathway.PathwayGroup;
using PathwayGroupCollection = Bravatec.Core.Models.Api.Pathway.PathwayGroupCollection;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;

namespace Bravatec.Xamarin.Shell.Menu
{
    /// <summary>
    /// Concrete MenuData for the shell app. The constructor wires the base-menu appearing handler
    /// and a single pre-render handler into lists inherited from MenuData, and most static helpers
    /// here are reached through tile click handlers or the menu's notification refresh rather than
    /// through an instance.
    /// </summary>
    public class BaseMenuData : MenuData
    {
        /// <summary>
        /// Each read casts the Menu type's static DataManager, so every BaseMenuData instance sees
        /// the same object. A null static yields null, while an object of a different DataManager
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        public DataManager DataManager
        {
            get { return (DataManager) Bravatec.Xamarin.Forms.Menu.Menu.DataManager; }
        }

        public Options Options
        {
            get { return _options; }
            set { _options = value; }
        }

        /// <summary>
        /// Backing field for Options. UpdateNotificationBubbles and the Miles tile read it
        /// directly, which gives the same object the property returns.
        /// </summary>
        private Options _options;

        public List<MenuSidebarItem> _menuNavigationItems = new List<MenuSidebarItem>();

        public static IDevice IDevice
        {
            // Resolved once from the DependencyService and then cached for the life of the
            // process.
            get { return _device ?? (_device = DependencyService.Get<IDevice>()); }
        }

        private static IDevice _device;

        /// <summary>
        /// Static re-entry guard shared by every instance and every tile handler. The Coffee Chats,
        /// Career Pathway and Account cases set it, and it is cleared by HandleBaseMenuAppearing,
        /// by the Coffee Chats case itself and by failure paths in GetPathwayData. While it is set,
        /// all three of those tiles ignore taps, whichever of them set it.
        /// </summary>
        public static bool b_TileClicked;

        /// <summary>
        /// options must be non-null, because the pre-render handler reads its RequestEmails on
        /// every later render. PreRenderEventHandlers is replaced with a new one-item list, so any
        /// handlers the base class had placed in it are dropped, while AppearEventHandlers is only
        /// added to.
        /// </summary>
        public BaseMenuData(Options options)
        {
            Options = options;
            RenderOnCreation = true;
            AppearEventHandlers.Add(HandleBaseMenuAppearing);
            PreRenderEventHandlers = new List<EventHandler<MenuEventArgs>>()
            {
                delegate(object sender, MenuEventArgs e)
                {
                    // On the first render RenderOnCreation is true and this handler does nothing.
                    // Later renders either go straight to the menu or first make sure a
                    // notification email is on file.
                    if (RenderOnCreation || e.Menu == null)
                    {
                        return;
                    }

                    // The tests short-circuit left to right: DataManager is checked for null
                    // before IsMultiUser reads its MultiUser. Rendering goes through the email
                    // check only for a multi-user session with RequestEmails on, and every other
                    // combination renders straight away.
                    if (!Options.RequestEmails || DataManager == null || !IsMultiUser())
                    {
                        RenderMenu(e.Menu);
                    }
                    else
                    {
                        // CheckAccountInfo is async void, so this handler returns while the email
                        // request is in flight; the menu is rendered later from inside that
                        // method, or not at all if the request fails.
                        CheckAccountInfo(e);
                    }
                }
            };
        }

        /// <summary>
        /// Reads Application.Current.MainPage afresh on every access, so callers see whichever page
        /// is the app root at that moment. The callers in this class dereference the result without
        /// testing it for null.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                Page oPage = global::Xamarin.Forms.Application.Current.MainPage;

                if (oPage == null || oPage.Navigation == null)
                {
                    return null;
                }
                
                // A missing or empty stack means nothing has been pushed, so the main page itself
                // counts as the current page.
                if (oPage.Navigation.NavigationStack == null || oPage.Navigation.NavigationStack.Count == 0)
                {
                    return oPage;
                }
                else
                {
                    // With a non-empty stack, the top page is returned rather than the main page
                    // itself.
                    return oPage.Navigation.NavigationStack.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// The name is taken from SingleUser when present, otherwise from MultiUser. For example,
        /// Firstname "A" and Surname "B" give "A B"; with both names null the concatenation gives a
        /// single space, which the whitespace test below rejects, so no label is added.
        /// </summary>
        public void DisplayNameInFooter(Grid footerGrid, Label nameLabel)
        {
            // When the option is off this returns before touching DataManager, so no logged-in
            // user is needed in that case.
            if (!Options.ShowLoginNameInFooter)
            {
                return;
            }
            string loggedInName = "";
            if (DataManager.SingleUser != null)
            {
                loggedInName = DataManager.SingleUser.Firstname + " " + DataManager.SingleUser.Surname;
            }
            else if (DataManager.MultiUser != null)
            {
                loggedInName = DataManager.MultiUser.Firstname + " " + DataManager.MultiUser.Surname;
            }

            if (string.IsNullOrWhiteSpace(loggedInName))
            {
                return;
            }

            // The label is added to row 2 of column 0 on the main thread. Each call adds it again,
            // so this should run once per footer.
            Device.BeginInvokeOnMainThread(() =>
             {
                 // Three trailing spaces are appended to the name before the label is placed in
                 // the grid.
                 nameLabel.Text = loggedInName + "   ";
                 footerGrid.Children.Add(nameLabel, 0, 2);
             });
        }

        /// <summary>
        /// Activator.CreateInstance builds a new object of LoginPageType through its parameterless
        /// constructor, and the cast requires that type to derive from Options. The instance's
        /// previous Options, with any changes made since login, is replaced before the static
        /// overload runs with the new one.
        /// </summary>
        public void Logout()
        {
            Options = (Options)Activator.CreateInstance(Options.LoginPageType);
            Logout(Options);
        }

        /// <summary>
        /// options.MenuData is dereferenced before anything else, so it must be set. forceLoginView
        /// true shows the Login page itself as the new root, and false wraps it in a Landing page;
        /// a configured InitalPage overrides both.
        /// </summary>
        public static void Logout(Options options, bool forceLoginView = false)
        {
            // The app badge is cleared before either logout path, so it is reset even when a
            // custom launch action takes over.
            IDevice.SetNotificationBadgeCount(0); //clear notifications when logging out

            // A registered "launch" action replaces the built-in logout flow entirely. In that
            // case no login page is built and cookies are not cleared.
            if (options.MenuData.Actions != null && options.MenuData.Actions.ContainsKey("launch"))
            {
                // The launch action runs synchronously on the calling thread, and Logout returns
                // right after it with the badge already cleared.
                options.MenuData.Actions["launch"]();
                return;
            }

            Login childLogin = new Login(options);
            // On a successful login a new DataManager is built from the event's session id,
            // options, multi-user and single-user records, user id and a new DataAccess, then a
            // NavCtr holding it is pushed modally on the main thread over whatever MainPage is
            // current at that moment. The push is not awaited.
            childLogin.LoginSuccessful += delegate (object sender2, LoginSuccessfulEventArgs e2)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.Navigation.PushModalAsync(
                        new NavCtr(new DataManager(e2.SessionId, e2.options, e2.MultiUserInfo, e2.SingleUserInfo, e2.User_Id, new DataAccess())));
                });
            };

            Page pageToDisplay = childLogin;

            if (!forceLoginView)
            {
                // Landing is given the Login page built above as its argument, so the success
                // handler attached to it stays the same one.
                pageToDisplay = new Landing(childLogin);
            }
            
            // A configured InitalPage overrides both Login and Landing. If its type is not a Page,
            // the method returns before cookies are cleared and before the main page is replaced.
            if (options.InitalPage != null)
            {
                // Activator.CreateInstance needs a public parameterless constructor on the
                // InitalPage type; without one the call throws and Logout ends without clearing
                // cookies or replacing the main page.
                var obj = Activator.CreateInstance(options.InitalPage);
                if (obj is Page)
                {
                    pageToDisplay = (Page) obj;
                }
                else
                {
                    return;
                }
            }

            // Cookies are cleared before the new root is set, so web views opened afterwards do
            // not reuse the previous session.
            DependencyService.Get<IClearCookies>().Clear();

            // Assigning MainPage replaces the app's whole root, so the previous navigation stack
            // is dropped. The two casts after this line hold because the value just assigned is a
            // NavigationPage, and they copy the bar colours from the options passed in.
            Application.Current.MainPage = new NavigationPage(pageToDisplay);

            ((NavigationPage)Application.Current.MainPage).BarBackgroundColor = options.NavBarBackground;
            ((NavigationPage)Application.Current.MainPage).BarTextColor = options.NavBarText;
        }

        /// <summary>
        /// Ends the user's stored sessions on the server and then deletes them from local storage.
        /// The session list comes from the static store on the shell's DataManager type, and dm
        /// supplies only the API client for the request. Failures of the request itself are caught
        /// and ignored, leaving storage as it was.
        /// </summary>
        public static void UnauthenticateSessions(DataManager dm)
        {

            var sessionsToDelete = new List<UserSessionStorage>();

            // Without a connection the server is never told to end the sessions, and the locally
            // stored sessions are kept.
            if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() != "no connection")
            {
                // Only the exact status text "no connection" skips the work; any other status,
                // including an unrecognised one, lets the request go ahead. Sessions are loaded
                // only on this path.
                sessionsToDelete = Bravatec.Xamarin.Shell.DataManager.LoadStoredSessionsForUser();

                string sessionParameters = "";
                foreach (var loginSession in sessionsToDelete)
                {
                    // The first session takes "?Sessions=" and later ones take "&Sessions=". The
                    // resulting string is not used by the call below, which posts the session list
                    // as the body.
                    sessionParameters += sessionParameters.Length == 0 ?
                        "?Sessions=" + loginSession.Session :
                        "&Sessions=" + loginSession.Session;
                }
                try
                {
                    // Blocks on .Result until the server answers. Local sessions are removed only
                    // when the server confirms with a true first item, and any exception leaves
                    // them stored.
                    var result = Task.Run(async () => await dm.api.CallApiAsync<bool>("/v1/AppLogin/UnauthenticateUserSession", RequestMethod.Post, sessionsToDelete.Select(s => s.Session).ToList())).Result;
                    if (result.Item1)
                    {
                        // Sessions are removed one call at a time, in the order they were loaded;
                        // an exception from any removal jumps to the catch and leaves the rest
                        // stored.
                        foreach (var loginSession in sessionsToDelete)
                        {
                            Bravatec.Xamarin.Shell.DataManager.RemoveSessionForUser(loginSession);
                        }
                    }

                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Builds the click handler for one tile and returns it as the only item of a new list.
        /// tileName selects the behaviour, i_ConfigKeyId ties the tile to a config entry for the
        /// coming-soon test and the ComingSoon page, and ChannelConfigId is used only by channel
        /// tiles. layout is captured by the handler, which keeps that BaseMenuData reachable for as
        /// long as the handler is.
        /// </summary>
        public static List<EventHandler> GenerateButtonClicks(string tileName, BaseMenuData layout, int? i_ConfigKeyId,
            long? ChannelConfigId = null)
        {
            EventHandler handler = delegate(object sender, EventArgs e)
            {
                // All of the handler's work runs inside this main-thread callback. The cases that
                // call .Result on a Task.Run therefore hold the UI thread until their request
                // returns, and the await points inside let other queued callbacks run between
                // steps.
                Device.BeginInvokeOnMainThread(async delegate
                {
                    // The click is recorded before the override, coming-soon and offline checks,
                    // so each tap that reaches the handler is logged even when it leads nowhere.
                    layout.DataManager.RecordActivity(EventHub.ButtonClickId, "Menu Button - " + tileName);

                    // A tile-specific override in Options.TileClicks replaces all built-in
                    // handling, including the navigation cleanup and the connectivity check.
                    if (layout.Options.TileClicks != null && Enumerable.Contains(layout.Options.TileClicks.Keys, tileName) && layout.Options.TileClicks[tileName] != null)
                    {
                        // The override runs synchronously and the handler stops; nothing else
                        // here, including navigation, happens for that tile.
                        layout.Options.TileClicks[tileName]();
                        return;
                    }

                    // AlternativeName drives the title comparison, the channel test and the
                    // switch. tileName is kept for the click record, the footer title lookup and
                    // the ComingSoon page, so a coming-soon tile is still reported under its own
                    // name.
                    string AlternativeName = tileName;
                    // A tile whose config key carries the value "coming soon" (any letter case) is
                    // routed to the Coming Soon page rather than its own case below.
                    bool comingSoon = layout.DataManager.MultiUser != null &&
                                      layout.DataManager.MultiUser.GenericConfigMultiLevel.Any(
                                          c => c.Generic_Configuration_Key_Id == i_ConfigKeyId &&
                                               c.Value.ToLower() == "coming soon");
                    // With no MultiUser the test above is false, so without a logged-in multi-user
                    // no tile is treated as coming soon.
                    if (comingSoon)
                    {
                        AlternativeName = "Coming Soon";
                    }


                    //Change Nav Bar colour back, so if coming back from custom branded page the colour will change back
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ((NavigationPage) Application.Current.MainPage).BarBackgroundColor =
                            layout.DataManager.Options.NavBarBackground;
                    });

                    // CurrentPage returns null when there is no main page or it has no navigation,
                    // and then this line throws.
                    var pageTree = CurrentPage.Navigation.NavigationStack.ToList();
                    // A stack of one page holds only the root, so there is nothing to compare or
                    // unwind. The nav-bar colour callback queued just above runs later, once this
                    // callback yields or ends.
                    if (pageTree.Count > 1)
                    {
                        string compareTitle = AlternativeName;
                        // PageTitles maps tile names to shown titles, and compareTitle falls back
                        // to the name itself when there is no mapping. When a name appears more
                        // than once, this lookup takes the last match while the footer lookup
                        // below takes the first, so duplicate keys can give different titles in
                        // the two places.
                        if (layout.DataManager.Options.PageTitles.Any(a => a.Key == AlternativeName))
                        {
                            compareTitle = layout.DataManager.Options.PageTitles
                                .Last(l => l.Key == AlternativeName).Value;
                        }

                        // Index 0 of the stack is the root page, so index 1 is the first page
                        // pushed above it. If that page already shows this tile's title, the tap
                        // does nothing rather than stacking the same page again.
                        if (pageTree[1].Title == compareTitle)
                        {
                            // Returning here also skips the connectivity check and the footer
                            // focus update for this tap.
                            return;
                        }

                        // The stack is walked from the top down, removing pages until the menu is
                        // reached. On iOS pages are removed directly. Elsewhere each one is popped
                        // and awaited in turn.
                        foreach (var page in CurrentPage.Navigation.NavigationStack.Reverse())
                        {
                            // Matching is by type, so the first Menu page met while walking down
                            // stops the unwind, whichever menu it is. Enumerable.Reverse buffers
                            // the stack before yielding, so the pages removed inside the loop do
                            // not disturb the walk.
                            if (page is Bravatec.Xamarin.Forms.Menu.Menu)
                            {
                                break;
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                // RemovePage takes each page out of the stack directly rather than
                                // popping it, and nothing is awaited on this path.
                                page.Navigation.RemovePage(page);
                            }
                            else
                            {
                                // Each pop works on the main page's navigation and removes the top
                                // page; the loop runs once per page found above the menu in the
                                // snapshot, and each pop is awaited before the next starts.
                                await Application.Current.MainPage.Navigation.PopAsync();
                            }
                        }

                        // A full, blocking garbage collection runs on the UI thread once the
                        // unwind is done, before the next callback is queued.
                        GC.Collect();
                    }

                    // This second callback is queued after the colour change, so it runs once that
                    // has been applied and the unwinding above has finished. Every tap that got
                    // past the title test arrives here, including those for tile names the switch
                    // does not list.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        string message = tileName;

                        // Connectivity is checked only here, after the stack has been unwound, so
                        // an offline tap still returns the user to the menu before the alert
                        // appears.
                        if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() == "no connection")
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Application.Current.MainPage.DisplayAlert("No internet connection", "You must have an internet connection to access tiles", "OK");
                            });
                        }
                        else
                        {
                            if (layout.DataManager.Options.PageTitles != null &&
                                layout.DataManager.Options.PageTitles.FirstOrDefault(f => f.Key == tileName).Key != null)
                            {
                                // message starts as tileName and is replaced by the first
                                // PageTitles value whose key is tileName; the result becomes the
                                // footer focus.
                                message = layout.DataManager.Options.PageTitles
                                    .FirstOrDefault(f => f.Key == tileName).Value;
                            }

                            layout.DataManager.Options.FooterFocus = message;

                            Page page = null;

                            // Set to true on this path because the offline branch above has
                            // already been excluded.
                            layout.DataManager.DataAccess.hasNetwork = true;

                            // Channel tiles switch the channel on the menu and navigate nowhere.
                            // The cast assumes the menu data is a MainMenuV3.
                            if (AlternativeName.Contains("Channel~"))
                            {
                                ((MainMenuV3)layout.DataManager.Options.MenuData).SwitchChannel("", ChannelConfigId, false);
                                // Returning here skips the switch and the shared NavigatePage
                                // call, so a channel tile never pushes a page; its footer focus
                                // was already set above. Any name that contains "Channel~"
                                // anywhere takes this route.
                                return;
                            }

                            // Each case either builds a page for the NavigatePage call after the
                            // switch, navigates on its own, or leaves page null. Names with no
                            // case also leave page null, so an unlisted tile does nothing once it
                            // gets here.
                            switch (AlternativeName)
                            {
                                case "*ContentHub":
                                    // Inside this static handler Options names the type, so
                                    // UseTestWebservice is a static setting rather than a value on
                                    // layout.Options. The portal host and the fallback brand id
                                    // both follow it.
                                    var consoleWebUrl = Options.UseTestWebservice
                                        ? "https://consoledev.learnhub.example"
                                        : "https://console.learnhub.example";

                                    // Used only when Options.BrandingId is null. The id differs
                                    // between the test and live services.
                                    var aBrandId = Options.UseTestWebservice ? 366 : 365;

                                    // A BrandingId set in the DataManager's options wins; for
                                    // example a BrandingId of 12 is used as it is, and only a null
                                    // one falls back to aBrandId.
                                    int i_BrandingId = layout.DataManager.Options.BrandingId ?? aBrandId;
                                        
                                    // Blocks until the single sign-on request returns. MultiUser
                                    // is read inside the task, so a null MultiUser makes the task
                                    // fault and .Result rethrow that as an AggregateException.
                                    var sso = Task.Run(async () => await layout.DataManager.api.CallApiAsync<JValue>($"/v1/admin/sso/generate?BrandId={i_BrandingId}&MultiUserId={layout.DataManager.MultiUser.MultiUserId}", RequestMethod.Get)).Result;
                                    bool success = sso.Item1;
                                    JValue Data = sso.Item2;

                                    // Both the success flag and a non-null value are needed; if
                                    // either fails, the disabled notice is shown and page stays
                                    // null, so nothing is pushed.
                                    if (success && Data != null)
                                    {

                                        // The JValue's Value is inserted through string
                                        // interpolation, so its ToString form is what appears as
                                        // the SSO query value.
                                        string u = $"{consoleWebUrl}?SSO={Data.Value}";
                                        var wv = new WebView()
                                        {
                                            Source = u
                                        };

                                        page = new ContentPage()
                                        {
                                            Content = wv
                                        };

                                        // The navigation bar is shown on iOS only. Elsewhere the
                                        // portal page fills the screen.
                                        NavigationPage.SetHasNavigationBar(page, Device.RuntimePlatform == Device.iOS); // iOS Only

                                        // Setting Source inside Navigating starts another
                                        // navigation. Replace changes every occurrence, so a URL
                                        // ending in /a/CampusHomepage becomes /a/ContentHub, which
                                        // no longer ends in the search text and is not rewritten
                                        // again.
                                        wv.Navigating += delegate (object navSender, WebNavigatingEventArgs navArgs)
                                        {
                                            var removeString = "CampusHomepage";
                                            // Portal navigations that end in CampusHomepage are
                                            // sent to ContentHub instead.
                                            if (navArgs.Url.EndsWith(removeString))
                                            {
                                                wv.Source = navArgs.Url.Replace(removeString, "ContentHub");
                                            }
                                        };
                                    }
                                    else
                                    {
                                        Application.Current.MainPage.DisplayAlert("Notice",
                                            "This feature is currently disabled. Please try again later.",
                                            "Close");
                                    }

                                    break;

                                case "Courses":
                                    // Connectivity is queried a second time here, and the alert
                                    // appears only when CheckForInternetOnCourses in
                                    // layout.Options is on; with it off, Courses opens even if the
                                    // device is offline at this moment.
                                    if (DependencyService.Get<ISettingsManager>().InternetConnectionStatus() ==
                                        "no connection" && layout.Options.CheckForInternetOnCourses)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            Application.Current.MainPage.DisplayAlert("No internet connection",
                                                "You must have an internet connection to use Courses", "OK");
                                        });
                                    }
                                    else
                                    {
                                        page = new Courses(layout.DataManager);
                                    }

                                    break;

                                case "User Profile":
                                    // MultiUser must be non-null here, since its id is read to
                                    // build the page.
                                    page = new UserProfile(layout.DataManager,
                                        layout.DataManager.MultiUser.MultiUserId);
                                    break;

                                case "Social Learning":
                                    page = new SocialLearning(layout.DataManager);
                                    break;

                                case "Inbox":
                                    page = new MessagesPage(layout.DataManager);
                                    break;

                                case "Stats":
                                    page = new Stats(layout.DataManager);
                                    break;

                                case "Site Stats":
                                    page = new StatsSites(layout.DataManager);
                                    break;

                                case "Training Record":
                                    page = new StatsTimeline(layout.DataManager, null);
                                    break;

                                case "Library":
                                    page = new Bookshelf(layout.DataManager, 0);
                                    break;

                                case "Events":
                                    page = new Events(layout.DataManager);
                                    break;

                                case "Surveys":
                                    page = new Surveys(layout.DataManager);
                                    break;

                                case "News":
                                    page = new NewsPage(layout.DataManager);
                                    break;

                                case "Videos":
                                    page = new Videos(layout.DataManager);
                                    break;

                                case "Checklists":
                                    page = new AuthsV2Main(layout.DataManager);
                                    break;

                                case "Appraisals":
                                    page = new AppraisalsPage(layout.DataManager);
                                    break;

                                case "Incidents":
                                    page = new IncidentsSites(layout.DataManager);
                                    break;

                                case "Certificates":
                                    page = new StatsCertificates(layout.DataManager, null);
                                    break;

                                case "Coffee Chats":
                                    // Repeat taps are ignored while the API check runs. The flag
                                    // is cleared again on both outcomes of CheckIsApiEnabled.
                                    if (b_TileClicked)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        b_TileClicked = true;
                                    }

                                    // CheckIsApiEnabled blocks for its request. When it returns
                                    // false it has already queued its own dialog, and page stays
                                    // null so NavigatePage does nothing.
                                    if (CheckIsApiEnabled(layout.DataManager))
                                    {
                                        page = new CoffeeChat(layout.DataManager);
                                        b_TileClicked = false;
                                    }
                                    else
                                    {
                                        b_TileClicked = false;
                                    }

                                    break;

                                case "Rotas":
                                    page = new RotaCalender(layout.DataManager);
                                    break;

                                case "Log Out":
                                case "Logout":
                                    page = null;
                                    // DataManager.Logout receives this layout and takes over from
                                    // here. page stays null, so the shared NavigatePage call
                                    // returns without pushing.
                                    layout.DataManager.Logout(layout);
                                    break;
                                case "Coming Soon":
                                    // ComingSoon gets the original tile name and config key rather
                                    // than the substituted "Coming Soon" name.
                                    page = new ComingSoon(layout.DataManager, tileName, i_ConfigKeyId);
                                    break;
                                case "Trainer":
                                    page = new EventTrainerDates(layout.DataManager);
                                    break;

                                case "Career Pathway":
                                {
                                    // b_TileClicked guards against a second tap while the pathway
                                    // fetch is still running. On success it stays set until
                                    // HandleBaseMenuAppearing clears it. Only a failed fetch
                                    // clears it here.
                                    if (!b_TileClicked)
                                    {
                                        b_TileClicked = true;
                                        layout.DataManager.b_ShowProgressPathwayStatus = false;
                                        // The progress-status display is turned off before the
                                        // request. The fetch blocks on .Result until the full
                                        // pathway list arrives, and MultiUser must be non-null
                                        // since its MultiId is part of the query.
                                        var allPathways = Task.Run(async () =>
                                            await layout.DataManager.api.CallApiAsync<PathwayCollection>(
                                                $"/v1/pathway/pathways?MultiId={layout.DataManager.MultiUser.MultiId}",
                                                RequestMethod.GetNoList)).Result;
                                        bool pathwaySuccess = allPathways.Item1;
                                        var pathwayData = allPathways.Item2;

                                        if (pathwaySuccess)
                                        {
                                            var pathways = pathwayData.pathways;

                                            // With exactly one pathway, config key 509 set to "1"
                                            // opens it directly. Value "2" instead checks group
                                            // membership across all pathways, and anything else
                                            // shows PathwayMenu.
                                            if (pathways.Count == 1)
                                            {
                                                // Reached only when exactly one pathway comes back.
                                                // break leaves the whole switch. GetPathwayData is
                                                // async void and returns at its first await, so this
                                                // tap completes while the group, folder and icon
                                                // requests are still running, with b_TileClicked
                                                // still set.
                                                if (layout.DataManager.MultiUser.GenericConfigMultiLevel.Any(
                                                    c => c.Generic_Configuration_Key_Id == 509 &&
                                                         c.Value == "1"))
                                                {
                                                    layout.GetPathwayData(layout, pathways[0]);
                                                    break;
                                                }
                                            }

                                            // Tested after the single-pathway check fails to
                                            // match, so value "2" applies to any number of
                                            // pathways, including one, and an empty list then ends
                                            // in GetAllGroupData's notice.
                                            if (layout.DataManager.MultiUser.GenericConfigMultiLevel.Any(
                                                c => c.Generic_Configuration_Key_Id == 509 &&
                                                     c.Value == "2"))
                                            {
                                                layout.GetAllGroupData(layout, pathways);
                                                break;
                                            }

                                            page = new PathwayMenu(layout.DataManager);
                                            // The pathway menu is pushed directly here, with
                                            // b_TileClicked left set until the menu appears again.
                                            layout.NavigatePage(page);

                                            break;
                                        }
                                        else
                                        {
                                            b_TileClicked = false;
                                        }
                                    }

                                    break;
                                }

                                case "Miles":
                                    // layout._options is the same object that layout.Options
                                    // returns.
                                    page = new PointsHub(layout.DataManager, layout._options);
                                    break;

                                case "Quiz":
                                    page = new QuizHome(layout.DataManager);
                                    break;

                                case "Help":
                                    page = new HelpFAQs(layout.DataManager);
                                    break;

                                case "Vacancies":
                                    // The last entry with key 1095 wins when several exist, and
                                    // its Value is used as the page URL as it stands. With no
                                    // entry the tap does nothing.
                                    var vacanciesConfig = layout.DataManager.MultiUser.GenericConfigMultiLevel
                                        .LastOrDefault(f => f.Generic_Configuration_Key_Id == 1095);

                                    if (vacanciesConfig == null)
                                    {
                                        break;
                                    }

                                    string vacanciesUrl = vacanciesConfig.Value;

                                    var vacanciesWebView = new WebView()
                                    {
                                        Source = vacanciesUrl
                                    };

                                    page = new ContentPage()
                                    {
                                        Content = vacanciesWebView
                                    };
                                    break;

                                case "Apprenticeships":
                                    // Same pattern as Vacancies with key 1147: the last matching
                                    // entry supplies the URL, and a missing entry leaves page
                                    // null.
                                    var apprenticeshipConfig = layout.DataManager.MultiUser.GenericConfigMultiLevel
                                        .LastOrDefault(f => f.Generic_Configuration_Key_Id == 1147);

                                    if (apprenticeshipConfig == null)
                                    {
                                        break;
                                    }

                                    string apprenticeshipsUrl = apprenticeshipConfig.Value;

                                    var apprenticeshipsWebView = new WebView()
                                    {
                                        Source = apprenticeshipsUrl
                                    };

                                    page = new ContentPage()
                                    {
                                        Content = apprenticeshipsWebView
                                    };
                                    break;
                                case "GenericUri":
                                    // Same pattern again with key 1249, shown in a plain
                                    // ContentPage wrapping a WebView.
                                    var genericUri = layout.DataManager.MultiUser.GenericConfigMultiLevel
                                        .LastOrDefault(f => f.Generic_Configuration_Key_Id == 1249);

                                    if (genericUri == null)
                                    {
                                        break;
                                    }

                                    string genericUrl = genericUri.Value;

                                    var genericWebView = new WebView()
                                    {
                                        Source = genericUrl
                                    };

                                    page = new ContentPage()
                                    {
                                        Content = genericWebView
                                    };
                                    break;

                                case "Account":
                                    // Once set here, the flag stays set until the menu appears
                                    // again and HandleBaseMenuAppearing clears it, so a second
                                    // Account tap before then does nothing.
                                    if (b_TileClicked)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        b_TileClicked = true;
                                    }
                                    // Cookies are cleared before the account page is built, so its
                                    // web content starts without cookies left by earlier browsing
                                    // in the app.
                                    DependencyService.Get<IClearCookies>().Clear();

                                    // The device id is passed to DecryptToken together with the
                                    // stored "ApiAuthToken" value, and is also placed in the URL,
                                    // where it appears twice.
                                    var deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                                    var deviceType = global::Xamarin.Forms.Device.RuntimePlatform;
                                    var apiAccessToken = DependencyService.Get<ISettingsManager>().DecryptToken(DependencyService.Get<ISettingsManager>().Load("ApiAuthToken"), deviceId);
                                    var appId =
                                        DependencyService.Get<IDeviceInfo>().GetBundleIdentifier();


                                    // The token, device id, platform name and bundle identifier
                                    // are concatenated into the query as they are. The OriginUrl
                                    // part starts with a percent-encoded prefix followed by the
                                    // bundle identifier and a fixed suffix.
                                    var accountUrl = "https://account.learnhub.example/Security?Token=" +
                                                     apiAccessToken +
                                                     "&DeviceId=" + deviceId + "&DeviceType=" + deviceType +
                                                     "&OriginUrl=http%3A%2F%2F" + appId +
                                                     "-Account/Access&DeviceId=" + deviceId;

                                    // Test mode swaps only the host; the query is built exactly as
                                    // above, so the live URL is computed first and then replaced.
                                    if (Options.UseTestWebservice)
                                    {
                                        accountUrl = "https://accountdev.learnhub.example/Security?Token=" +
                                                     apiAccessToken +
                                                     "&DeviceId=" + deviceId + "&DeviceType=" + deviceType +
                                                     "&OriginUrl=http%3A%2F%2F" + appId +
                                                     "-Account/Access&DeviceId=" + deviceId;
                                    }

                                    page = new AccountsSecurity(accountUrl);
                                    break;

                                case "Prepped":
                                    string preppedUrl = "https://prepped.learnhub.example/Pathway.aspx";

                                    // Blocks until the single sign-on lookup for the tile's fixed
                                    // page address returns; that address is inserted into the
                                    // query as it stands.
                                    var preppedSSO = Task.Run(async () => await layout.DataManager.api.CallApiAsync<LookupResult>($"/v1/account/user/sso?url={preppedUrl}", RequestMethod.GetNoList)).Result;
                                    bool preppedSuccess = preppedSSO.Item1;
                                    LookupResult preppedData = preppedSSO.Item2;

                                    // If single sign-on fails, the plain Prepped page is opened in
                                    // the external browser so the user can still sign in by hand.
                                    if (!preppedSuccess || preppedData == null)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            // TryOpenAsync returns a task that is not awaited, so
                                            // whether the browser actually opened is not seen
                                            // here.
                                            Launcher.TryOpenAsync(new Uri(preppedUrl));
                                        });
                                        return;
                                    }                                         

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // The login address carries a return URL built from the
                                        // application id and the lowercased bundle identifier,
                                        // plus the lookup's Description as the SSO value. page
                                        // stays null, so the shared NavigatePage call does nothing
                                        // for this tile.
                                        Launcher.TryOpenAsync(new Uri(
                                            $"https://prepped.learnhub.example/Login.aspx?ReturnUrl=cplapps{layout.DataManager.Options.ApplicationId}://{DependencyService.Get<IDeviceInfo>().GetBundleIdentifier().ToLower()}&SSO={preppedData.Description}"
                                        ));
                                    });
                                    break;
                            }

                            // Career Pathway navigates inside its own branches (or through
                            // GetPathwayData and GetAllGroupData), so the shared NavigatePage call
                            // is skipped for it.
                            if (!(new String[] { "Career Pathway" }).Contains(AlternativeName))
                            {
                                // NavigatePage queues its work on the main thread and returns, so
                                // GC.Collect below runs before the page is actually pushed.
                                layout.NavigatePage(page);
                                GC.Collect();
                            }
                        }
                    });
                });
            };

            // The returned list holds only this single handler.
            var clickList = new List<EventHandler>();

            clickList.Add(handler);

            return clickList;
        }

        /// <summary>
        /// Returns true only when IsApiEnabled reports true. On false it queues the alert and
        /// returns at once without waiting for the user's choice, so callers see false whether or
        /// not the user then opens the account site.
        /// </summary>
        public static bool CheckIsApiEnabled(DataManager dm)
        {
            try
            {
                // Blocks until the API check returns. Any exception counts as not enabled and
                // shows no dialog.
                var ApiCheck = Task.Run(async () => await new Api(dm).IsApiEnabled()).Result;
                if (ApiCheck)
                {
                    return true;
                }
                else
                {
                    // The alert awaits the user's answer on the main thread after
                    // CheckIsApiEnabled has already returned false.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // "OK" returns true and opens the account site, on the test or live host
                        // to match Options.UseTestWebservice.
                        if (await Application.Current.MainPage.DisplayAlert("Account not configured",
                            "Your account requires additional configuration to access this feature, please login to your account in a browser to continue setting it up.",
                            "OK", "Back"))
                        {
                            if (Options.UseTestWebservice)
                            {
                                Device.OpenUri(new Uri("https://accountdev.learnhub.example"));
                            }
                            else
                            {
                                Device.OpenUri(new Uri("https://account.learnhub.example"));
                            }
                        }
                    });

                    return false;
                }
            }

            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the pathway's groups, then its folders, then its icons, one request after another,
        /// storing each result on the DataManager; each failed step clears b_TileClicked and stops.
        /// After that, a main-thread callback picks the screen from the number of groups. Being
        /// async void, it cannot be awaited, and its callers carry on from its first await.
        /// </summary>
        public async void GetPathwayData(BaseMenuData layout, Pathway Pathway)
        {
            // The current pathway is stored before any request, so it is set even when the loads
            // below fail.
            DataManager.p_CurrentPathway = Pathway;
            var PathwayGroups = await DataManager.api.CallApiAsync<PathwayGroupCollection>($"/v1/pathway/groups?pathwayId={Pathway.Id}&multiUserId={DataManager.MultiUser.MultiUserId}", RequestMethod.GetNoList);
            
            bool success = PathwayGroups.Item1;
            var Data = PathwayGroups.Item2;
            if (success)
            {
                // Groups come from the PathwayGroups property of the returned collection, and
                // membership later reads IsUserMember on them.
                var l_PathwayGroups = Data.PathwayGroups; 

                var folders = await DataManager.api.CallApiAsync<List<PathwayFolder>>($"/v1/pathway/AllFolders?pathwayId={Pathway.Id}", RequestMethod.GetNoList);
            
                bool folderSuccess = folders.Item1;
                var folderData = folders.Item2;

                if (folderSuccess)
                {
                    // Folders are stored before icons are requested, so after a failed icon
                    // request the DataManager already holds this pathway's folders.
                    DataManager.l_PathwayFolders = folderData;

                    var icons = await DataManager.api.CallApiAsync<List<PathwayIcon>>($"/v1/pathway/Icons?pathwayId={Pathway.Id}", RequestMethod.GetNoList);
                    var iconData = icons.Item2;

                    if (icons.Item1)
                    {
                        DataManager.l_PathwayIcons = iconData;

                        // The rest runs inside a main-thread callback, including the awaited item
                        // and category requests; with b_TileClicked still set, a failure from here
                        // on does not clear it.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var l_ActionTypes = new List<string>();

                            // A single group goes straight into its folder, category or carousel
                            // view. Multiple groups go to a folder menu chosen by membership.
                            if (l_PathwayGroups.Count == 1)
                            {
                                // Single-group branch. Items are awaited directly here, while the
                                // multi-group branch wraps the same request in Task.Run.
                                var items = await DataManager.api.CallApiAsync<List<PathwayItem>>($"/v1/pathway/Items?pathwayId={Pathway.Id}", RequestMethod.GetNoList);

                                    bool itemsSuccess = items.Item1;
                                    var pathwayItems = items.Item2;

                                    if (itemsSuccess)
                                    {
                                        // Clear empties the old list object before it is replaced,
                                        // so any other holder of that list sees it empty. On a
                                        // failed fetch the previous items stay and are still
                                        // renamed and used below.
                                        DataManager.l_PathwayItems.Clear();
                                        DataManager.l_PathwayItems = pathwayItems;
                                    }

                                    //Name each item to match what we search for on the server side
                                    foreach (var item in DataManager.l_PathwayItems)
                                    {
                                        // AlternativeAction starts as the item's Action and is
                                        // remapped for five action names; for example "Label"
                                        // becomes "Read Only" and "Custom Elearning" becomes
                                        // "Elearning", while any other action keeps its own name.
                                        item.AlternativeAction = item.Action;
                                        switch (item.Action)
                                        {
                                            case "Custom Elearning":
                                                item.AlternativeAction = "Elearning";
                                                break;

                                            case "AuthorisationGroups":
                                                item.AlternativeAction = "Authorisations";
                                                break;

                                            case "Resource Non Mandatory":
                                                item.AlternativeAction = "Resource";
                                                break;

                                            case "Label":
                                                item.AlternativeAction = "Read Only";
                                                break;

                                            case "NavigateNewWindowWithSSO":
                                                item.AlternativeAction = "External Links";
                                                break;
                                        }
                                    }

                                    // One entry per distinct Action, in first-seen order. These
                                    // are the original Action values, not the remapped
                                    // AlternativeAction, so the switch below matches raw names
                                    // such as "Custom Elearning".
                                    l_ActionTypes = DataManager.l_PathwayItems
                                        .GroupBy(g => g.Action).Select(s => s.First().Action)
                                        .ToList();

                                    // A failed category fetch keeps whatever categories the
                                    // DataManager held before, possibly from another pathway.
                                    var categories = await DataManager.api.CallApiAsync<List<PathwayCategory>>($"/v1/pathway/Categories?pathwayId={Pathway.Id}", RequestMethod.GetNoList);
                                    bool catSuccess = categories.Item1;
                                    var catData = categories.Item2;

                                    if (catSuccess)
                                    {
                                        DataManager.l_PathwayCategories = catData;
                                    }

                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        // Unless the group has exactly one folder, a folder
                                        // browser is shown instead. The First call below relies on
                                        // that single folder existing.
                                        if (DataManager.l_PathwayFolders.Count(c => c.Pathway_Group_Id == l_PathwayGroups[0].Id) != 1)
                                        {
                                            // Roots are the folders with a null Parent_Id across
                                            // all of the pathway's folders, not only this group's.
                                            var l_RootFolders = DataManager.l_PathwayFolders.Where(w => w.Parent_Id == null).ToList();

                                            // The push is not awaited; the activity is recorded
                                            // right after it is started.
                                            Application.Current.MainPage.Navigation.PushAsync(
                                                new Bravatec.Xamarin.Forms.Menu.Menu(
                                                    new PathwayGenericFolder(DataManager, Pathway, l_RootFolders,
                                                        l_PathwayGroups, l_ActionTypes), DataManager));

                                            DataManager.RecordActivity(EventHub.ButtonClickId,
                                                "Menu Button - Pathway Folder");
                                            return;
                                        }

                                        // pf is later handed to the category menu or to the
                                        // carousel as the group's folder.
                                        var pf = DataManager.l_PathwayFolders.First(c => c.Pathway_Group_Id == l_PathwayGroups[0].Id);

                                        // Only items directly under the group, whose Parent_Id
                                        // equals the group id, and that carry a category decide
                                        // whether the category menu is used.
                                        var l_GroupItems = DataManager.l_PathwayItems
                                            .Where(w => w.Pathway_Group_Id == l_PathwayGroups[0].Id &&
                                                        w.Parent_Id == l_PathwayGroups[0].Id &&
                                                        w.Category_Id.HasValue)
                                            .ToList();

                                        if (l_GroupItems.Any())
                                        {
                                            // One id per distinct category, in first-seen order;
                                            // for example items with categories 4, 7 and 4 give
                                            // the ids 4 and 7.
                                            var l_PCIds = l_GroupItems
                                                .GroupBy(g => g.Category_Id)
                                                .Select(s => s.First().Category_Id.Value)
                                                .ToList();

                                            // Categories are filtered from the DataManager's
                                            // stored list, so after a failed category fetch the
                                            // earlier list is what gets filtered.
                                            var l_Categories = DataManager.l_PathwayCategories
                                                .Where(w => l_PCIds.Contains(w.Id)).ToList();

                                            Application.Current.MainPage.Navigation.PushAsync(
                                                new Bravatec.Xamarin.Forms.Menu.Menu(
                                                    new PathwayCategoryMenu(DataManager, l_Categories, pf, l_PathwayGroups[0]),
                                                    DataManager));
                                            return;
                                        }

                                        // Both locals are captured by the timer callback below.
                                        // i_TypesCalled counts action types whose preload step has
                                        // finished, successfully or not.
                                        bool b_LoadingCourses = false;
                                        int i_TypesCalled = 0;

                                        // Each case adds exactly one to i_TypesCalled and every
                                        // fetch is awaited, so when the loop ends the count equals
                                        // l_ActionTypes.Count and the timer opens the carousel on
                                        // its first tick. Duplicate action types cannot occur,
                                        // because the list was built with GroupBy.
                                        foreach (var actionType in l_ActionTypes)
                                        {
                                            switch (actionType)
                                            {
                                                case "Resource":
                                                case "Resource Category":
                                                    // Both resource action names use this fetch, so it
                                                    // runs once for each of the two that occurs. A
                                                    // failed fetch keeps the viewed list already stored.
                                                    var resources = await Task.Run(async () => await DataManager.api.CallApiAsync<List<GetMultiUserResourcesViewedResult>>("/v1/bookshelf/MultiUserResourcesViewed", RequestMethod.GetNoList));

                                                    if (resources.Item1)
                                                    {
                                                        DataManager.l_ResourceIdsViewed = resources.Item2;
                                                    }

                                                    i_TypesCalled++;
                                                    break;

                                                case "Elearning":
                                                case "Custom Elearning":
                                                    // The && binds tighter than ||: courses load when
                                                    // the list is null, or when it is empty and no load
                                                    // is running. A null list is replaced by an empty
                                                    // one before the Add calls below.
                                                    if (DataManager.l_PathwayValidProducts == null || DataManager.l_PathwayValidProducts.Count == 0 && !b_LoadingCourses)
                                                    {
                                                        // When both Elearning names occur and the first
                                                        // fetch adds products, the second finds the list
                                                        // non-empty and skips the request.
                                                        b_LoadingCourses = true;
                                                        DataManager.l_PathwayValidProducts ??= new List<ValidProduct>();

                                                        var courses = await Task.Run(async () => await DataManager.api.CallApiAsync<ParentMultiUsersCourses>("/v1/courses/CoursesAndCustomCourseAssigned", RequestMethod.GetNoList));

                                                        // On a failed course fetch this leaves
                                                        // b_LoadingCourses true; the type is still
                                                        // counted so the timer below reaches the total.
                                                        if (!courses.Item1)
                                                        {
                                                            i_TypesCalled++;
                                                            break;
                                                        }

                                                        b_LoadingCourses = false;

                                                        // Products are deduplicated by ProductId against the
                                                        // stored list, which persists on the DataManager, so
                                                        // entries loaded on earlier visits are kept and not
                                                        // added twice.
                                                        foreach (var vp in courses.Item2.l_Products)
                                                        {
                                                            if (!DataManager.l_PathwayValidProducts.Any(c => c.ProductId == vp.ProductId))
                                                            {
                                                                // PercentageComplete is rounded by Math.Round's
                                                                // default to-even rule, then turned into an int
                                                                // through ToString and int.Parse; for example 42.5
                                                                // becomes 42 and 43.5 becomes 44.
                                                                DataManager.l_PathwayValidProducts.Add(new ValidProduct()
                                                                {
                                                                    ProductId = vp.ProductId,
                                                                    CustomCourseId = 0,
                                                                    CurrentStatus = vp.CurrentStatus,
                                                                    PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete, 0).ToString())
                                                                });
                                                            }
                                                        }

                                                        foreach (var vp in courses.Item2.l_CustomCourses)
                                                        {
                                                            // Custom courses are matched on CustomCourseId.
                                                            // Ordinary products carry CustomCourseId 0 and
                                                            // custom ones ProductId 0, so both kinds share one
                                                            // list, and a missing PercentageComplete counts as
                                                            // 0.
                                                            if (!DataManager.l_PathwayValidProducts.Any(c => c.CustomCourseId == vp.CustomCoursesId))
                                                            {
                                                                DataManager.l_PathwayValidProducts.Add(new ValidProduct()
                                                                {
                                                                    ProductId = 0,
                                                                    CustomCourseId = vp.CustomCoursesId,
                                                                    CurrentStatus = vp.CurrentStatus,
                                                                    PercentageComplete = int.Parse(Math.Round(vp.PercentageComplete.HasValue ? vp.PercentageComplete.Value : 0d, 0).ToString())
                                                                });
                                                            }
                                                        }

                                                        i_TypesCalled++;
                                                        break;
                                                    }

                                                    // Reached when the list already holds products, or
                                                    // when an earlier failed load left b_LoadingCourses
                                                    // true; no request is made.
                                                    i_TypesCalled++;
                                                    break;

                                                case "Event":
                                                    // Two requests in a row: passed events are requested
                                                    // only after the config request succeeds, and each
                                                    // failure still counts the type.
                                                    var eventConfig = await Task.Run(async () => await DataManager.api.CallApiAsync<List<EventConfig>>("/v1/events/Config", RequestMethod.GetNoList));

                                                    if (!eventConfig.Item1)
                                                    {
                                                        i_TypesCalled++;
                                                        break;
                                                    }

                                                    DataManager.l_CurrentEventConfig = eventConfig.Item2;

                                                    var eventsPassed = await Task.Run(async () => await DataManager.api.CallApiAsync<List<CreateEventCoursesNamesResult>>("/v1/events/EventsPassed", RequestMethod.GetNoList));

                                                    if (!eventsPassed.Item1)
                                                    {
                                                        i_TypesCalled++;
                                                        break;
                                                    }

                                                    DataManager.l_EventCourseNamesPassed = eventsPassed.Item2;
                                                    i_TypesCalled++;
                                                    break;

                                                case "Authorisations":
                                                    // Only Item2 of the result is used; a null value
                                                    // leaves the stored assigns unchanged.
                                                    var auths = (await Task.Run(async () => await DataManager.api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns", RequestMethod.GetNoList))).Item2;
                                                    if (auths != null)
                                                    {
                                                        DataManager.l_UserAssigns = auths.l_AuthAssigns;
                                                    }
                                                    i_TypesCalled++;
                                                    break;

                                                // Appraisals, AuthorisationGroups and any other
                                                // action type need no preload here and are counted
                                                // at once.
                                                case "Appraisals":
                                                    i_TypesCalled++;
                                                    break;

                                                case "AuthorisationGroups":
                                                    i_TypesCalled++;
                                                    break;

                                                default:
                                                    i_TypesCalled++;
                                                    break;
                                            }
                                        }

                                        // Polls every half second until each action type has
                                        // counted itself loaded, whether or not its fetch
                                        // succeeded, then opens the pathway carousel.
                                        Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                                        {
                                            if (i_TypesCalled < l_ActionTypes.Count)
                                            {
                                                return true;
                                            }

                                            // The carousel opens on the group's single folder pf
                                            // and its group. Returning false right after the push
                                            // stops the timer, so the carousel is pushed once.
                                            Page carousel = new PathwayCarousel(DataManager, pf, l_PathwayGroups[0], -1, false, "");
                                            Application.Current.MainPage.Navigation.PushAsync(carousel);
                                            return false;
                                        });
                                    });

                            }
                            else
                            {
                                // Multi-group branch. On a failed items request nothing more
                                // happens: no screen or message appears and b_TileClicked stays
                                // set.
                                var items = await Task.Run(async () => await DataManager.api.CallApiAsync<List<PathwayItem>>($"/v1/pathway/Items?pathwayId={Pathway.Id}", RequestMethod.GetNoList));

                                bool itemsSuccess = items.Item1;
                                var pathwayItems = items.Item2;

                                if (itemsSuccess)
                                {
                                    DataManager.l_PathwayItems.Clear();
                                    DataManager.l_PathwayItems = pathwayItems;

                                    l_ActionTypes = DataManager.l_PathwayItems
                                        .GroupBy(g => g.Action)
                                        .Select(s => s.First().Action)
                                        .ToList();

                                    // Root folders start as all folders with a null Parent_Id; the
                                    // single-member case below replaces them with that group's
                                    // child folders.
                                    var l_RootFolders = DataManager.l_PathwayFolders.Where(w => w.Parent_Id == null).ToList();

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // Config key 546 with value "1" always shows all groups.
                                        // Otherwise a user who belongs to exactly one group lands
                                        // in that group's top-level folder.
                                        if (Enumerable.Any(DataManager.MultiUser.GenericConfigMultiLevel,
                                            c => c.Generic_Configuration_Key_Id == 546 && c.Value == "1"))
                                        {
                                            Application.Current.MainPage.Navigation.PushAsync(
                                                new Bravatec.Xamarin.Forms.Menu.Menu(
                                                    new PathwayGenericFolder(DataManager, Pathway, l_RootFolders,
                                                        l_PathwayGroups, l_ActionTypes), DataManager));

                                            DataManager.RecordActivity(EventHub.ButtonClickId,
                                                "Pathway Button - Pathway Group");
                                        }
                                        else if (l_PathwayGroups.Count(c => c.IsUserMember) == 1)
                                        {
                                            // Reached when exactly one group has IsUserMember set;
                                            // a user in two or more groups, or in none, gets the
                                            // support notice below.
                                            var pg = l_PathwayGroups.First(c => c.IsUserMember);
                                            var pf = DataManager.l_PathwayFolders.FirstOrDefault(f =>
                                                f.Pathway_Group_Id == pg.Id && f.Parent_Id == null);

                                            // If the member group has no root folder, nothing is
                                            // shown.
                                            if (pf == null)
                                            {
                                                return;
                                            }

                                            // The group's root folder itself is not shown: its
                                            // direct children become the roots, and only member
                                            // groups are passed to the folder page.
                                            l_RootFolders = DataManager.l_PathwayFolders
                                                .Where(w => w.Parent_Id == pf.Id).ToList();

                                            Application.Current.MainPage.Navigation.PushAsync(
                                                new Bravatec.Xamarin.Forms.Menu.Menu(
                                                    new PathwayGenericFolder(DataManager, Pathway, l_RootFolders,
                                                        l_PathwayGroups.Where(w => w.IsUserMember).ToList(), l_ActionTypes), DataManager));
                                        }
                                        else
                                        {
                                            Application.Current.MainPage.DisplayAlert("Notice",
                                                "Your account hasn't been allocated correctly. Please contact support",
                                                "OK");
                                        }
                                    });
                                }
                            }
                        });
                    }
                    else
                    {
                        b_TileClicked = false;
                    }
                }
                else
                {
                    b_TileClicked = false;
                }
            }
            else
            {
                b_TileClicked = false;
            }
        }

        /// <summary>
        /// Tries pathways in list order until one has a group the user belongs to. For example,
        /// with pathways A, B and C where only B has a member group, A is removed, B is opened
        /// through GetPathwayData and the caller's list is left as B, C. A failed groups request
        /// stops the search with no message and b_TileClicked still set.
        /// </summary>
        public async void GetAllGroupData(BaseMenuData layout, List<Pathway> l_Pathway)
        {
            if (l_Pathway.Count > 0)
            {
                // Membership here reads Is_Member on a plain list of groups, while GetPathwayData
                // reads IsUserMember on the groups inside a collection.
                var groups = await DataManager.api.CallApiAsync<List<PathwayGroup>>($"/v1/pathway/groups?pathwayId={l_Pathway[0].Id}&multiUserId={DataManager.MultiUser.MultiUserId}", RequestMethod.GetNoList);
                bool success = groups.Item1;
                var Data = groups.Item2;
                if (success)
                {
                    if (Data.Any(c => c.Is_Member))
                    {
                        layout.GetPathwayData(layout, l_Pathway[0]);
                    }
                    else
                    {
                        // Removes the first pathway from the caller's own list and recurses. The
                        // first pathway with any member group is opened, and an empty list ends in
                        // the "No Pathway" notice.
                        l_Pathway.RemoveAt(0);
                        // The recursive call is async void and not awaited, so each step returns
                        // at its own first await and the search goes on in the background.
                        GetAllGroupData(layout, l_Pathway);
                    }
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Notice", "No Pathway has been assigned to you", "OK");
                });
            }
        }

        /// <summary>
        /// All work, including the null test, runs in a queued main-thread callback, so the method
        /// returns before anything is popped or pushed.
        /// </summary>
        public void NavigatePage(Page page)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (page == null)
                {
                    return;
                }

                // CurrentPage is dereferenced directly, so this throws inside the callback when
                // there is no main page or it has no navigation.
                var pageTree = CurrentPage.Navigation.NavigationStack.ToList();

                if(pageTree.Count > 1)
                {
                    // Index 0 is the root (login) page. It is skipped so popping never goes below
                    // it.
                    pageTree.RemoveAt(0);    //remove login pace
                    // The snapshot is walked from the bottom up, and each pass starts a PopAsync
                    // on page1's navigation without animation and without awaiting it.
                    foreach (var page1 in pageTree)
                    {
                        // Popping stops at the menu page, so the menu stays on the stack and the
                        // new page is pushed on top of it.
                        if(MenuInstance != null && page1 == MenuInstance)
                        {
                            break;
                        }

                        if (!page1.Navigation.NavigationStack.Any())
                        {
                            break;
                        }
                        page1.Navigation.PopAsync(false);
                    }
                }

                // A null page makes this method do nothing, so switch cases that leave page null,
                // through failure or early break, perform no navigation.
                CurrentPage.Navigation.PushAsync(page, true); 
            });
        }

        /// <summary>
        /// Throws when DataManager is null; the pre-render handler checks DataManager first, and
        /// the other callers here assume it is set.
        /// </summary>
        public bool IsMultiUser()
        {
            return DataManager.MultiUser != null;
        }

        /// <summary>
        /// Asks the server for the notification email. A null list from a successful request
        /// renders the menu without asking, and a failed request renders nothing, so the menu stays
        /// unbuilt for that pass. Being async void, it hands control back to the pre-render handler
        /// at its first await.
        /// </summary>
        public async void CheckAccountInfo(MenuEventArgs data)
        {
           
            var details = await DataManager.api.CallApiAsync<List<Details>>("/v1/AppLogin/NotificationEmailAddress", RequestMethod.GetNoList);
            
            bool success = details.Item1;
            var Data = details.Item2;

            if (success)
            {
                if (Data == null)
                {
                    RenderMenu(data.Menu);
                }
                else
                {
                    // An empty list asks for the email as a missing one does, with empty details.
                    if (Data.Count > 0 && !String.IsNullOrWhiteSpace(Data[0].Email))
                    {
                        // The email is stored on the MultiUser reached through the event's
                        // DataManager, not through this instance's property.
                        data.DataManager.MultiUser.NotificationEmail = Data[0].Email;
                        RenderMenu(data.Menu);
                    }
                    else
                    {
                        // The menu is held back until the PersonalDetails page calls back. That
                        // callback renders it and returns true.
                        RequestAccountInfo(data, Data.FirstOrDefault());
                    }
                }
            }
        }

        /// <summary>
        /// details is the first entry of the server list, or null when that list was empty, and is
        /// passed on as it is. The page is pushed modally on the menu's own navigation, on the main
        /// thread.
        /// </summary>
        private void RequestAccountInfo(MenuEventArgs data, Details details)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The cast needs the event's DataManager to be this shell's DataManager type.
                data.Menu.Navigation.PushModalAsync(new PersonalDetails((DataManager)data.DataManager, details, delegate
                {
                    RenderMenu(data.Menu);
                    return true;
                }));
            });
        }

        /// <summary>
        /// Layout creation is queued on the main thread, so this can be called from the
        /// continuation of a background request.
        /// </summary>
        private void RenderMenu(Bravatec.Xamarin.Forms.Menu.Menu menu)
        {
            if (menu == null)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(menu.CreateMenuLayout);
        }

        /// <summary>
        /// Sets HasDescendants from the number of direct descendants returned: for example two
        /// records give true and an empty list gives false. A failed request leaves it unset, so
        /// the next menu appearance asks again.
        /// </summary>
        public async void CallHasDescendants(AsyncCallback callback = null)
        {
            if (!IsMultiUser())
            {
                return;
            }

            var descendants = await this.DataManager.api.CallApiAsync<List<Base_MultiUsersHierarchyInfoLiteExtended>>($"/v1/Stats/DirectDescendants?CurrentMultiUserId={DataManager.MultiUser.MultiUserId}", RequestMethod.GetNoList);
            
            bool success = descendants.Item1;
            var Data = descendants.Item2;

            if (success)
            {
                // Recorded once per session. HandleBaseMenuAppearing calls this only while
                // HasDescendants has no value.
                DataManager.MultiUser.HasDescendants = Data.Count > 0;
            }
        }

        /// <summary>
        /// Exceptions from the request are caught here and passed to GenericFaultHandling; since
        /// the method is async void, no caller could catch them.
        /// </summary>
        public async void UpdateNotificationBubbles(AsyncCallback callback = null)
        {
            try
            {
                if (!IsMultiUser())
                {
                    return;
                }
                // The application id comes from this instance's options field and is sent as a
                // query parameter.
                var bubbles = await this.DataManager.api.CallApiAsync<List<NotificationBubble>>($"/v1/AppLogin/NotificationBubbleCounts?ApplicationId={_options.ApplicationId}", RequestMethod.GetNoList);
            
                bool success = bubbles.Item1;
                var Data = bubbles.Item2;

                if (success)
                {
                    // Failed fetches leave the previous counts in place. Only a successful
                    // response replaces them.
                    GetNotificationStatusCompleted(Data);
                }
            }
            catch(Exception ex)
            {
                DataManager.GenericFaultHandling(ex); 
            }
        }

        /// <summary>
        /// Stores the new counts and pushes them to the tiles, the sidebar and the app badge on the
        /// main thread. A null or empty result returns before anything changes, so the previous
        /// bubbles and badge remain.
        /// </summary>
        private void GetNotificationStatusCompleted(List<NotificationBubble> result)
        {
            List<NotificationBubble> dataBubbles;
            try
            {
                // The assignment in the condition only copies result into dataBubbles for use in
                // the main-thread lambda. Once result is non-null, that part of the test is always
                // false.
                if (result == null || result.Count == 0 || (dataBubbles = result) == null)
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The bubbles are saved on the MultiUser before the menu test, so they are
                    // kept even when no menu is showing.
                    DataManager.MultiUser.NotificationBubbles = dataBubbles;

                    // MostRecentMenu is static; without one, the badge, tiles and sidebar are left
                    // untouched. Tiles are updated only when DisplayNotifications,
                    // UpdateNotification and NotificationView are all set, as
                    // AddGenericNotificationBubble does.
                    if (Bravatec.Xamarin.Forms.Menu.Menu.MostRecentMenu == null)
                    {
                        return;
                    }

                    // The app badge is reset to zero first. Each tile's UpdateNotification then
                    // adds 1 for every tile with a non-zero count, so the badge counts tiles with
                    // notifications rather than summing their totals.
                    IDevice.SetNotificationBadgeCount(0);

                    // go through each Menu button and set notification 
                    foreach (var tile in Bravatec.Xamarin.Forms.Menu.Menu.MostRecentMenu.MenuData.Tiles.Where(j =>
                        j.DisplayNotifications && j.UpdateNotification != null && j.NotificationView != null))
                    {
                        // A bubble belongs to a tile when its Description contains the tile's
                        // Token, so one bubble can count toward several tiles whose tokens
                        // overlap.
                        tile.UpdateNotification(dataBubbles
                            .Where(b => b.Description.Contains(tile.Token)).ToList());
                    }

                    //Now do the same for the sidebar items but as the sidebar is only rendered on show we don't need to do a .UpdateNotification
                    foreach (var msi in Bravatec.Xamarin.Forms.Menu.Menu.MostRecentMenu.MenuData.SidebarData.Items.Where(w => w.Token != ""))
                    {
                        // Each sidebar item with a non-empty Token is reset before summing, so one
                        // with no matching bubbles ends with an empty count and its notification
                        // hidden.
                        msi.NotificationCount = "";
                        var notificationCount = 0;
                        // Bubbles match by Description containing the item's Token, the same rule
                        // used for tiles.
                        foreach (var j in dataBubbles.Where(w => w.Description.Contains(msi.Token)))
                        {
                            if (j.Counted > 0)
                            {
                                notificationCount += j.Counted;
                            }
                        }
                        // Only positive Counted values are summed, and anything above 99 shows as
                        // "99+". For example, counts 60, 50 and -3 give "99+", and counts 2 and 0
                        // give "2".
                        msi.NotificationCount = notificationCount > 99 ? "99+" : notificationCount > 0 ? notificationCount.ToString() : "";
                        msi.ShowNotification = msi.NotificationCount.Length > 0;
                    }
                });
            }
            catch (Exception ex)
            {
                DataManager.GenericFaultHandling(ex); 
            }
        }

        /// <summary>
        /// Assigning with = replaces any UpdateSideBarNotification delegate the item already had.
        /// </summary>
        public static int GetNotificationBubbleCount(MenuSidebarItem tile)
        {
            int notificationCount = 0;
            // The delegate runs only later, when UpdateSideBarNotification is invoked. The value
            // returned here is always 0, and the later total is stored in the local variable only.
            tile.UpdateSideBarNotification = delegate (List<NotificationBubble> bubbles)
            {
                notificationCount = TotalNotifications(bubbles);
            };

            return notificationCount;
        }

        /// <summary>
        /// Builds a one-cell grid, NotificationSize square and anchored top-end, and makes it the
        /// tile's NotificationView. It sets UpdateNotification to redraw the grid and returns the
        /// grid for the caller to place. The grid starts empty and gains its circle and label only
        /// when a nonzero count arrives.
        /// </summary>
        public static View AddGenericNotificationBubble(Options options, MenuTile tile)
        {
            Grid notificationGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition()
                    {
                        Width = new GridLength(options.NotificationSize)
                    }
                },

                RowDefinitions =
                {
                    new RowDefinition()
                    {
                        Height = new GridLength(options.NotificationSize)
                    }
                },

                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };

            var cmlbl = new Label()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = options.NotificationTextSize,
                TextColor = options.NotificationTextColor
            };

            // The circle is filled and bordered with the notification background colour on a
            // transparent background; the label is drawn over it.
            var cm = new CircleImage
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = options.NotificationSize,
                HeightRequest = options.NotificationSize,
                Aspect = Aspect.AspectFill,
                BorderColor = options.NotificationBackgroundColor,
                FillColor = options.NotificationBackgroundColor,
                BorderThickness = 0,
                HorizontalOptions = LayoutOptions.Center
            };

            var notificationCountButton = new Button
            {
                HeightRequest = options.NotificationSize,
                WidthRequest = options.NotificationSize,
                TextColor = options.NotificationTextColor,
                BackgroundColor = options.NotificationBackgroundColor,
                FontSize = options.NotificationTextSize,
                CornerRadius = options.NotificationBorderRadius,
                Opacity = options.NotificationOpacity
            };

            // Setting these three properties is what lets GetNotificationStatusCompleted include
            // this tile when counts arrive.
            tile.DisplayNotifications = true;
            tile.NotificationView = notificationGrid;

            tile.UpdateNotification = delegate (List<NotificationBubble> bubbles)
            {

                // The total is worked out on the calling thread and captured for the main-thread
                // update.
                int notificationCount = TotalNotifications(bubbles);

                Device.BeginInvokeOnMainThread(() =>
                {
                    // A zero count removes the circle and label. Nonzero counts re-add them, and
                    // the label shows the number up to 99, otherwise "99+".
                    if (notificationCount == 0)
                    {
                        notificationGrid.Children.Remove(cm);
                        notificationGrid.Children.Remove(cmlbl);
                        return;
                    }

                    // The badge rises by one for each tile with a nonzero count, and only when the
                    // device reports a current badge value and an account is saved. After a reset
                    // to 0, tiles with counts 3 and 5 leave the badge at 2.
                    if (IDevice.GetNotificationBadgeCount() != null && Login.HasAccountSaved())
                    {
                        IDevice.SetNotificationBadgeCount(IDevice.GetNotificationBadgeCount() + 1);
                    }

                    // This shrinks the font by one point for counts of 100 or more. It applies to
                    // notificationCountButton, which is never added to the grid.
                    notificationCountButton.FontSize = options.NotificationTextSize - (notificationCount >= 100 ? 1 : 0);

                    // The circle is added before the label, so the label is drawn on top of it in
                    // the same cell.
                    notificationGrid.Children.Add(cm, 0, 0);
                    notificationGrid.Children.Add(cmlbl, 0, 0);
                    // The label threshold is 100: a count of 99 shows "99" and 100 shows "99+".
                    cmlbl.Text = notificationCount < 100 ? notificationCount.ToString() : "99+";
                });
            };

            return tile.NotificationView;
        }

        /// <summary>
        /// Sums only positive Counted values, and returns 0 for a null or empty list. For example,
        /// 3, -1 and 4 give 7.
        /// </summary>
        public static int TotalNotifications(List<NotificationBubble> bubbles)
        {
            if (bubbles == null || bubbles.Count == 0)
            {
                return 0;
            }
            
            int notificationCount = 0;
            foreach (var b in bubbles)
            {
                if (b.Counted > 0)
                {
                    notificationCount += b.Counted;
                }
            }

            return notificationCount;
        }

        /// <summary>
        /// The test is strictly greater than 10 seconds, so exactly 10 counts as a resume; a
        /// lastActive 12 seconds ago runs launch, one 8 seconds ago refreshes the menu.
        /// DateTime.Now is local time, so lastActive must come from the same clock.
        /// </summary>
        public static void HandleResume(DateTime lastActive, Action launch)
        {
            // After more than 10 seconds in the background the launch action runs in place of a
            // resume. Shorter gaps refresh the current menu and handle any pending
            // push-notification data.
            if ((DateTime.Now - lastActive).TotalSeconds > 10)
            {
                launch();
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // Menu.Instance and Menu.DataManager are static, so the refresh acts on the
                    // static menu and manager rather than on a particular BaseMenuData.
                    var menu = Bravatec.Xamarin.Forms.Menu.Menu.Instance;
                    if (menu == null)
                    {
                        return;
                    }

                    // The menu's appearing logic runs before push-notification data is handled,
                    // and any exception in either step is swallowed by the empty catch.
                    menu.HandleAppearing();

                    var dataManager = (DataManager) Bravatec.Xamarin.Forms.Menu.Menu.DataManager;
                    if (dataManager == null)
                    {
                        return;
                    }

                    dataManager.HandlePushNotificationSuppliedInfo();
                }
                catch
                {
                    // empty
                }
            });
        }

        /// <summary>
        /// Registered on AppearEventHandlers by the constructor. Both refresh calls are async void
        /// and return at their first await, so the tile guard is cleared before either request
        /// completes.
        /// </summary>
        private void HandleBaseMenuAppearing(object s, MenuEventArgs e)
        {
            // Every appearance of the menu refreshes notification counts from the server.
            UpdateNotificationBubbles();

            // With no MultiUser this still calls CallHasDescendants, which returns at once through
            // IsMultiUser.
            if (DataManager.MultiUser == null || !DataManager.MultiUser.HasDescendants.HasValue)
            {
                CallHasDescendants();
            }
            
            // Clears the re-entry guard used by the Coffee Chats, Career Pathway and Account
            // tiles, so each can be tapped again after returning to the menu.
            b_TileClicked = false;
        }
    }
}
