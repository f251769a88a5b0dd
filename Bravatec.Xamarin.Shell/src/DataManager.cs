/*
 * Holds one signed-in session's cached lists and flags, and the helpers that call the API, log
 * out, open pages from push notifications and report faults. The constructor builds the API client
 * with this manager, and the API-calling methods all go through it and read its (ok, result) pair.
 * Logout runs on the main thread and clears the stored credentials and push-launch keys that
 * HandlePushNotificationSuppliedInfo reads. The static session methods keep a JSON list of stored
 * sessions under one settings key, each one reading it, changing it and writing it back. Faults
 * are logged to App Center when it is enabled and shown to the user as alerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Shell.Menu;
using Bravatec.Xamarin.Shell.Pages;
using Microsoft.AppCenter;
using PCLStorage;
using Plugin.Calendars;
using Xamarin.Forms;
using Division = Bravatec.Core.Models.Onboarding.ThirdParty.Division;
using Pathway = Bravatec.Core.Models.Api.Pathway.Pathway;
using PathwayFolder = Bravatec.Core.Models.Api.Pathway.PathwayFolder;
using PathwayItem = Bravatec.Core.Models.Api.Pathway.PathwayItem;
using Playlist = Bravatec.Core.Models.Api.Media.Playlist;
using Position = Bravatec.Core.Models.Onboarding.ThirdParty.Position;
using ResourceCategories = Bravatec.Core.Models.Sql.Tables.ResourceCategories;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class DataManager : Bravatec.Xamarin.Forms.DataManager
    {
        /// <summary>
        /// Settings key for the JSON list of stored sessions; AddSession, RemoveSessionForUser and
        /// LoadStoredSessions all read and write the whole list under this one key.
        /// </summary>
        public const string SessionStoreFileName = "session-store.json";

        private static ISettingsManager _settingsManager;

        /// <summary>
        /// Resolves the settings manager from DependencyService on the first call and reuses it
        /// after that; GenericFaultHandling also assigns this field, so both paths share one
        /// instance slot.
        /// </summary>
        private static ISettingsManager GetSettingsManager()
        {
            return _settingsManager ?? (_settingsManager = DependencyService.Get<ISettingsManager>());
        }
        public bool b_NordebexAdmin;
        public bool b_Pushed;
        
        public List<Resources> l_VideoItems;
        public List<Playlist> l_Playlists;
        public NavigationPage NavCtr;
        internal bool b_RefreshAppraisalAssignList = false;
        internal bool b_AuthResourcesCalled = false;
        bool portraitView;
        bool landscapeView;
        public bool b_ShowIncidents;
        public bool b_ShowProgressPathwayStatus = false;
        /// <summary>Set when loading the staff authorisation groups failed.</summary>
        public bool bApiFault;
        /// <summary>How long, in milliseconds, a batch of downloads may take.</summary>
        public int n_ApiTimeoutDownload = 60000;

        /// <summary>
        /// True only when the width is strictly less than the height, so a square 400x400 page
        /// counts as not portrait.
        /// </summary>
        static bool IsPortrait(Page p)
        {
            return p.Width < p.Height;
        }

        public int? CurrentCourseId { get; set; }
        private int _isBusy = 0;

        internal StaffDiscountCard rc_RewardCard;
        /// <summary>
        /// The cache lists start empty rather than null, so code can enumerate them before any load
        /// has filled them.
        /// </summary>
        public List<Generic_Configuration> l_GenericConfig = new List<Generic_Configuration>();
        public List<ResourceCategories> l_ResourceCategories = new List<ResourceCategories>();
        public List<TrainingRecordDocument> TrainingRecordDocuments = new List<TrainingRecordDocument>();
        public List<Resources> l_Resources = new List<Resources>();
        public List<Resources> l_ResourcesAssigned = new List<Resources>();
        public List<int> l_LoadedResourceCategories = new List<int>();
        public List<ProductsUsed> l_ProductsUsed = new List<ProductsUsed>();
        public List<ValidProduct> l_ValidProducts = new List<ValidProduct>();
        public List<ValidProduct> l_PathwayValidProducts = new List<ValidProduct>();
        public List<MIRIVOMobileSiteHierarchyStatsQueryResult> l_SiteStats = new List<MIRIVOMobileSiteHierarchyStatsQueryResult>();
        public List<Site_View> l_IncidentSites = new List<Site_View>();
        public List<Generic_Configuration> l_MultiAuthResourceConfig = new List<Generic_Configuration>();
        public List<AuthorisationAssignV2> l_UserAssigns = new List<AuthorisationAssignV2>();
        internal List<AppraisalAssignView> l_UserAppraisalAssigns = new List<AppraisalAssignView>();
        public List<AuthorisationGroups> l_MultiAuthGroups = new List<AuthorisationGroups>();
        public List<Authorisations> l_MultiAuths = new List<Authorisations>();
        public List<GetMultiUserResourcesViewedResult> l_ResourceIdsViewed = new List<GetMultiUserResourcesViewedResult>();
        public List<CreateEventCoursesNamesResult> l_EventCourseNamesPassed = new List<CreateEventCoursesNamesResult>();
        /// <summary>
        /// Starts with a count of 1, so only one caller at a time can hold it.
        /// </summary>
        private readonly SemaphoreSlim gate = new SemaphoreSlim(1);


        internal List<MultiUserSummary> l_AllUsers = new List<MultiUserSummary>();
        internal List<MultiUser> l_AllMuIds = new List<MultiUser>();
        internal List<Site_View> l_Sites = new List<Site_View>();
        internal List<Division> l_Divisions = new List<Division>();
        internal List<Position> l_Positions = new List<Position>();
        internal List<Generic_Survey> l_CurrentSurveys = new List<Generic_Survey>();
        public List<RSSNewsFeed> l_CachedIndustryNews = new List<RSSNewsFeed>();
        public List<ResourcesJson> l_CachedIndustryResources = new List<ResourcesJson>();
        public List<PathwayItem> l_PathwayItems = new List<PathwayItem>();
        public List<PathwayGroups> l_PathwayGroups = new List<PathwayGroups>();
        public List<PathwayIcon> l_PathwayIcons = new List<PathwayIcon>();
        public List<PathwayFolder> l_PathwayFolders = new List<PathwayFolder>();
        public List<PathwayCategory> l_PathwayCategories = new List<PathwayCategory>();
        public List<EventConfig> l_CurrentEventConfig = new List<EventConfig>();
        public List<GenericLink> l_CompletePathwayGroups = new List<GenericLink>();
        public List<Resources> l_ResourcesFromCategory = new List<Resources>();
        public ActivityView av_SummaryCount = new ActivityView();

        /// <summary>
        /// Builds the default manager on the first read; setting null makes the next read build a
        /// new one.
        /// </summary>
        public NetworkManager NetworkManager
        {
            get
            {
                return _networkManager ?? (_networkManager = GenerateDefaultNetworkManager());
            }
            set
            {
                _networkManager = value;
            }
        }

        private NetworkManager _networkManager;
        public bool b_NetworkChanging = false;


        /// <summary>
        /// True only when MultiUser is set and its MultiId is 88555; with no MultiUser, or any
        /// other id, the profile is shown.
        /// </summary>
        public bool HidePersonalProfile
        {
            get
            {
                bool b_HidePersonalProfile = false;
                if (this.MultiUser != null)
                {
                    if (this.MultiUser.MultiId == 88555)
                    {
                        b_HidePersonalProfile = true;
                    }

                }
                return b_HidePersonalProfile;
            }
        }

        private Classes.Api _api;
        /// <summary>
        /// Assigning a new client replaces the one the constructor built, and every API call in
        /// this class then goes through it.
        /// </summary>
        public Classes.Api api
        {
            get { return _api; }
            set { _api = value; }
        }


        /// <summary>
        /// Casts the base class's stored options to this project's Options type; a null value comes
        /// back as null, and a value of another type makes the getter throw InvalidCastException.
        /// </summary>
        public Options Options
        {
            get
            {
                return (Options)_options;
            }
            set
            {
                _options = value;
            }
        }


        public DataManager(string sessionId, Options options, MultiUserExtended multiUser, Forms.Single singleUser, long? User_Id, DataAccess dataAccess = null) : base(sessionId, options, multiUser, singleUser, User_Id, dataAccess)
        {
            // Built with this manager, so a 401 logs out with its options.
            _api = new Classes.Api(this);
        }


        public Pathway p_CurrentPathway;
        public bool b_ShowActivityBubble;
        public bool b_InitialDrawOnLoadMenuV3;

        /// <summary>
        /// Subscribes a handler that passes each new status to HandleNetworkChange; events with
        /// null arguments or a null NewStatus are ignored.
        /// </summary>
        private NetworkManager GenerateDefaultNetworkManager()
        {

            var networkManager = new NetworkManager();
            networkManager.NetworkStatusChange += (sender, e) =>
            {
                if (e == null || e.NewStatus == null)
                {
                    return;
                }
                networkManager.HandleNetworkChange(e.NewStatus);
            };
            return networkManager;
        }



        /// <summary>
        /// Loads the authorisation groups (/v1/authorisations/GroupsAuthsAndAssigns) into
        /// l_MultiAuthGroups; a failure sets bApiFault instead.
        /// </summary>
        public async void GetAuthorisationAssignStaffGroups()
        {
            // As an async void method it cannot be awaited, so callers only see bApiFault and
            // l_MultiAuthGroups change once the call returns.
            var (ok, groups) = await api.CallApiAsync<GroupsAuthsAndAssigns>("/v1/authorisations/GroupsAuthsAndAssigns");
            bApiFault = !ok;
            // On failure the previous l_MultiAuthGroups is kept; only the fault flag changes.
            if (ok)
            {
                l_MultiAuthGroups = groups.l_AuthGroups;
            }
        }

        /// <summary>
        /// After a failed call: a session that is no longer valid is logged out, otherwise the
        /// user is told the data could not be loaded.
        /// </summary>
        public async Task EvaluateLogoutConditions()
        {
            // Probes the association endpoint to tell a dead session from another fault: success
            // means the session still works, so the groups error is shown; failure leads to
            // logout.
            var (ok, _) = await api.CallApiAsync<List<GetUserAssociation>>("/v1/account/user/association");
            if (ok)
            {
                APIFaultMessage("Authorisations/GroupsAuthsAndAssigns");
            }
            else
            {
                // Queued on the main thread because logout changes pages.
                Device.BeginInvokeOnMainThread(() => BaseMenuData.Logout(Options, false));
            }
        }

        /// <summary>
        /// The whole body is queued on the main thread because it shows an alert and runs the login
        /// action.
        /// </summary>
        public void Logout(MenuData data, bool ForceLogout = false)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Without ForceLogout the user must confirm; choosing Cancel returns before
                // anything is cleared.
                if (!ForceLogout)
                {
                    var response = await Application.Current.MainPage.DisplayAlert("Log out", "Are you sure?", "Yes", "Cancel");
                    if (!response)
                    {
                        return;
                    }
                }

                BaseMenuData.UnauthenticateSessions(this);
                RecordActivity(11, "Log Out Button Clicked");

                // SingleUser's name wins when both users are set; with neither set, the password
                // is saved under an empty username.
                string username = MultiUser != null ? MultiUser.UserName : "";
                
                if (SingleUser != null)
                {
                    username = SingleUser.UserName;
                }

                // Clearing these keys removes the stored sign-in, token and remember-me choice, so
                // the next start does not sign in again on its own.
                DependencyService.Get<ISettingsManager>().Save("BRAVATECMobileConsoleUsername", "");
                DependencyService.Get<ISettingsManager>().SavePassword(username, "");
                DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
                DependencyService.Get<ISettingsManager>().Save("RememberMe", "");
                DependencyService.Get<ISettingsManager>().Save("ContentHub", "");

                try
                {
                    // On iOS, AllowLogBackIn is false for 15000 ms (15 s); the timer callback
                    // returns false, so it runs once and then sets the flag back to true.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        DependencyService.Get<ISettingsManager>().Save("AllowLogBackIn", "false");

                        Device.StartTimer(TimeSpan.FromMilliseconds(15000), () =>
                        {
                            DependencyService.Get<ISettingsManager>().Save("AllowLogBackIn", "true");
                            return false;
                        });
                    }
                }
                catch
                {
                }


                // Clears the four push-launch keys so HandlePushNotificationSuppliedInfo opens no
                // page from the old session after the next login.
                DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");
                DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
                DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
                DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");


                try
                {
                    // The login action runs only if the menu data registered one; cookies are
                    // cleared after it runs, and an exception thrown by the action also skips the
                    // cookie clear.
                    if (data.Actions != null && data.Actions.ContainsKey("login"))
                    {
                        data.Actions["login"]();
                        DependencyService.Get<Forms.Classes.Interfaces.IClearCookies>().Clear();
                    }
                }
                catch
                {

                }

            });
        }

        /// <summary>
        /// Reads, appends and writes back; nothing checks for duplicates, so adding the same
        /// session twice stores it twice, and an unreadable store is replaced by a list holding
        /// only this session.
        /// </summary>
        public static void AddSession(UserSessionStorage session)
        {
            var sessions = LoadStoredSessions() ?? new List<UserSessionStorage>();
            sessions.Add(session);
            GetSettingsManager().Save(SessionStoreFileName, Newtonsoft.Json.JsonConvert.SerializeObject(sessions));
        }

        /// <summary>
        /// Keeps every entry whose Session differs from the given one, so all copies of that
        /// session are removed; if the store cannot be read, an empty list is written.
        /// </summary>
        public static void RemoveSessionForUser(UserSessionStorage session)
        {
            var sessions = LoadStoredSessions() ?? new List<UserSessionStorage>();
            sessions = sessions.Where(w => w.Session != session.Session).ToList();
            GetSettingsManager().Save(SessionStoreFileName, Newtonsoft.Json.JsonConvert.SerializeObject(sessions));
        }

        /// <summary>
        /// Returns null when the stored text cannot be deserialized; the other session methods
        /// treat null as an empty store.
        /// </summary>
        public static List<UserSessionStorage> LoadStoredSessions()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<List<UserSessionStorage>>(GetSettingsManager().Load(SessionStoreFileName));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every stored session as a new list and never null: a missing or unreadable store
        /// gives an empty list.
        /// </summary>
        public static List<UserSessionStorage> LoadStoredSessionsForUser()
        {
            return LoadStoredSessions()?.ToList() ?? new List<UserSessionStorage>();
        }

        /// <summary>
        /// Checks four stored ids in a fixed order (message, news, submitted upload, approved
        /// upload) and acts only on the first that parses as an int. For example, with the message
        /// key unparsable and the news key "42", NewsPage opens with id 42. Each branch pops to the
        /// root, clears its key so the launch happens once, then pushes the page.
        /// </summary>
        public async void HandlePushNotificationSuppliedInfo()
        {
            string s_MessageIdToLaunch = DependencyService.Get<ISettingsManager>().Load("BravatecMobileConsolePushMessageIdToLaunch");
            string s_NewsIdToLaunch = DependencyService.Get<ISettingsManager>().Load("BravatecMobileConsolePushNewsIdToLaunch");
            string s_UserUploadSubmittedIdToLaunch = DependencyService.Get<ISettingsManager>().Load("BravatecMobileConsolePushUserUploadIdSubmitted");
            string s_UserUploadApprovedIdToLaunch = DependencyService.Get<ISettingsManager>().Load("BravatecMobileConsolePushUserUploadIdApproved");

            var navigationService = Application.Current.MainPage.Navigation;

            int i_MessageIdToLaunch;
            if (int.TryParse(s_MessageIdToLaunch, out i_MessageIdToLaunch))
            {
                if (navigationService.NavigationStack.Count > 0)
                    await navigationService.PopToRootAsync();

                DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushMessageIdToLaunch", "");

                // After popping to the root, a MessagesPage still on the stack reloads its
                // messages before the new one is pushed on top.
                if (Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault(m => m is MessagesPage) != null)
                    ((MessagesPage)Application.Current.MainPage.Navigation.NavigationStack.FirstOrDefault(m => m is MessagesPage)).LoadMessages();

                await navigationService.PushAsync(new MessagesPage(this, i_MessageIdToLaunch));
            }
            else
            {
                int i_NewsIdToLaunch;
                if (int.TryParse(s_NewsIdToLaunch, out i_NewsIdToLaunch))
                {
                    if (navigationService.NavigationStack.Count > 0)
                        await navigationService.PopToRootAsync();

                    DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushNewsIdToLaunch", "");
                    await navigationService.PushAsync(new NewsPage(this, i_NewsIdToLaunch));
                }
                else
                {
                    int i_UserUploadIdSubmittedToLaunch;
                    if (int.TryParse(s_UserUploadSubmittedIdToLaunch, out i_UserUploadIdSubmittedToLaunch))
                    {
                        if (navigationService.NavigationStack.Count > 0)
                            await navigationService.PopToRootAsync();

                        DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdSubmitted", "");
                        // The submitted id is passed as SocialLearning's second argument.
                        await navigationService.PushAsync(new SocialLearning(this, i_UserUploadIdSubmittedToLaunch));
                    }
                    else
                    {
                        int i_UserUploadIdApprovedToLaunch;
                        if (int.TryParse(s_UserUploadApprovedIdToLaunch, out i_UserUploadIdApprovedToLaunch))
                        {
                            if (navigationService.NavigationStack.Count > 0)
                                await navigationService.PopToRootAsync();

                            DependencyService.Get<ISettingsManager>().Save("BravatecMobileConsolePushUserUploadIdApproved", "");
                            // The approved id goes in the third argument, with 0 in the second,
                            // which tells this case apart from the submitted one.
                            await navigationService.PushAsync(new SocialLearning(this, 0, i_UserUploadIdApprovedToLaunch));
                        }
                    }


                }
            }



        }



        /// <summary>
        /// Logs only when both App Center and its Crashes module are enabled; the Crashes check is
        /// skipped when App Center itself is off, and errors from TrackError are swallowed so
        /// logging never throws to the caller.
        /// </summary>
        public static async Task LogExceptionToAppCenter(Exception ex)
        {
            var enabled = await AppCenter.IsEnabledAsync();
            if (enabled)
                enabled = await Microsoft.AppCenter.Crashes.Crashes.IsEnabledAsync();

            if (!enabled)
                return;

            try
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            catch
            {

            }
        }


        /// <summary>
        /// With a title, the call text is the whole message; without one, it becomes "Oops..." /
        /// "Something went wrong... {call}", e.g. "Something went wrong...
        /// Authorisations/GroupsAuthsAndAssigns". The alert is not awaited, so only exceptions
        /// thrown while starting it are caught.
        /// </summary>
        public void APIFaultMessage(string call, string title = null)
        {
            try
            {
                if (title != null)
                {
                    Application.Current.MainPage.DisplayAlert(title, $"{call}", "OK");
                }
                else
                {
                    _ = Application.Current.MainPage.DisplayAlert("Oops...", $"Something went wrong... {call}", "OK");
                }

            }
            catch
            {

            }
        }


        /// <summary>
        /// Runs on the main thread, logs first, then stops if there is no main page. Only the exact
        /// message "Session has expired." takes the session path; any other exception gets the
        /// generic alert.
        /// </summary>
        public void GenericFaultHandling(Exception ex)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await LogExceptionToAppCenter(ex);
                var page = Application.Current.MainPage;
                if (page == null)
                    return;

                if (ex.Message == "Session has expired.")
                {
                    _settingsManager = DependencyService.Get<ISettingsManager>();
                    string RememberMe = _settingsManager.Load("RememberMe");
                    // When RememberMe is "true" in any letter case, a login page is pushed with
                    // that value, and a successful login builds a new DataManager from the event's
                    // session data and shows it modally.
                    if (RememberMe.ToLower() == "true")
                    {

                        var login = new Login(this.Options, RememberMe);
                        await Application.Current.MainPage.Navigation.PushAsync(new NavigationPage(login));

                        // The handler is attached after the push has finished, while the login
                        // page waits for input.
                        login.LoginSuccessful += (object sender, LoginSuccessfulEventArgs e) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                              {
                                  var dm = new DataManager(e.SessionId, e.options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id.Value, new Forms.DataAccess());
                                  Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(dm));
                              });
                        };
                    }
                    else
                    {
                        // Without remember-me, the user must acknowledge the alert before logout
                        // runs.
                        await page.DisplayAlert("Oops...", "Oops, it appears your session expired.\nPlease press 'Sign in' to restart the app!", "Sign in");

                        BaseMenuData.Logout(this.Options, false);
                    }
                }
                else
                {
                    await page.DisplayAlert("Oops...", "We had an error whilst getting your data, please go back and try again!", "Close");
                }

            });
        }


        /// <summary>
        /// When ResourceId is above 0 the resource is marked viewed with a POST, and reading
        /// task.Result blocks until that call finishes. Any failure is swallowed, and the player
        /// opens on the main thread in every case.
        /// </summary>
        public void PlayVideo(string Title, string Url, int ResourceId, int UserUploadId = 0)
        {
            if (DataAccess == null)
                DataAccess = new Forms.DataAccess();

            if (ResourceId > 0)
                try
                {
                    var task = Task.Run(async () =>
                    {
                        return await api.CallApiAsync<bool>($"/v1/bookshelf/MarkResourceId?Id={ResourceId}", RequestMethod.POST);
                    });
                    var b = task.Result;
                }
                catch
                {

                }



            Device.BeginInvokeOnMainThread(() =>
            {
                    Application.Current.MainPage.Navigation.PushAsync(new VideoPlayer(Title, Url));

            });
        }



        /// <summary>
        /// Reads the StringResult from the finished request and discards it; a read failure is
        /// logged to App Center in a background task, so this callback never throws.
        /// </summary>
        public void MarkResourceViewedCompleted(IAsyncResult result)
        {
            try
            {
                var StrResult = DataAccess.GetObject<StringResult>(result);
                return;
            }
            catch (Exception ex)
            {
                _ = Task.Run(async () =>
                  {
                      await LogExceptionToAppCenter(ex);
                  });
            }
        }

        /// <summary>
        /// Pushes a plain white page titled "View Image" showing the given source; the push is not
        /// awaited.
        /// </summary>
        internal void ViewImage(ImageSource Source)
        {
            var navigation = Application.Current.MainPage.Navigation;

            var p = new ContentPage();
            p.Title = "View Image";
            p.BackgroundColor = global::Xamarin.Forms.Color.White;


            p.Content = new Image { Source = Source };

            navigation.PushAsync(p);
        }


        /// <summary>
        /// Returns the configured text for the key, or defaultValue when Options, its TextConfig
        /// map or the key is missing, e.g. TextConfig("x", "Hi") with no "x" entry gives "Hi".
        /// </summary>
        public string TextConfig(string key, string defaultValue)
        {
            if (this.Options == null || this.Options.TextConfig == null || !this.Options.TextConfig.ContainsKey(key))
                return defaultValue;
            else return this.Options.TextConfig[key];
        }



    }
}
