/*
 * Restores a saved sign-in for the app and turns it into an app session, falling back to a web
 * sign-in page when the token check throws. The constructor stores or loads the RememberMe flag
 * and the encrypted ApiAuthToken, then AttemptTokenLogin asks the user-association endpoint who
 * the token belongs to; if that throws, a web view is pushed, and its redirect to the app's
 * bundle-identifier scheme reaches OnAppLinkRequestReceived, which saves the new token and repeats
 * the association call. AppSessionLogin builds an AppSession, CompleteLogin posts it to get a
 * session id, and LoginCompleted loads login information, blocks unsupported app versions and
 * records the session. LoginSuccess then builds a DataManager and pushes NavCtr modally. The
 * fields s_SessionId, User_Id, mu_MultiUser, s_SingleUser and Data carry state between these
 * steps, and clearing the saved username, token and RememberMe before making Landing the root page
 * is the shared reset path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Classes;

using FFImageLoading.Forms;


using Xamarin.Forms;

using DataManager = Bravatec.Xamarin.Shell.DataManager;
using FileAccess = PCLStorage.FileAccess;

namespace Bravatec.Xamarin.Shell
{
    #region Classes
    /// <summary>
    /// Class Login 
    /// </summary>
    public class Login : ContentPage
    {
        #region Disallowed Version Keys
        /// <summary>
        /// Android
        /// </summary>
        private const int ANDROID_DISALLOWED_VERSION_KEY = 1145;

        /// <summary>
        /// iOS
        /// </summary>
        private const int IOS_DISALLOWED_VERSION_KEY = 1144;
        #endregion

        #region Table
        private const int APPLICATIONS_TABLE = 79;
        #endregion

        #region Properties

        /// <summary>
        /// Data Access
        /// </summary>
        private DataAccess DataAccess;

        /// <summary>
        /// Multi User
        /// </summary>
        internal MultiUserExtended mu_MultiUser = null;

        /// <summary>
        /// User Id
        /// </summary>
        internal long? User_Id;

        /// <summary>
        /// Single User
        /// </summary>
        private Bravatec.Xamarin.Forms.Single s_SingleUser = null;

        /// <summary>
        /// Session Id
        /// </summary>
        private string s_SessionId = null;

        /// <summary>
        /// Lbl Version
        /// </summary>
        private Label lbl_Version = null;

        /// <summary>
        /// Ai Loggin 
        /// </summary>
        private ActivityIndicator ai_LoggingIn = null;

        private Frame fr_Loading = null;

        private Button btn_SignIn = null;

        private bool hadAccountSaved = true;
        /// <summary>
        /// Sessions to revoke once a new session id arrives. LoginCompleted calls
        /// UnauthenticateUserSession only when this list has entries, and each entry is removed
        /// from DataManager storage only if that call succeeds.
        /// </summary>
        private List<UserSessionStorage> sessionsToDelete = new List<UserSessionStorage>();

        /// <summary>
        /// Lst Activity Login
        /// </summary>
        public List<ActivityView> l_ActivityLogin = new List<ActivityView>();
        /// <summary>
        /// Av Summary
        /// </summary>
        public ActivityView av_Summary = new ActivityView();

        /// <summary>
        /// Loading Data
        /// </summary>
        LoginInformation Data = new LoginInformation();

        /// <summary>
        /// Replaced in InitialiseForm by the tappable welcome prompt that sits under the logo.
        /// </summary>
        FontLabel fl_Click = new FontLabel();

        /// <summary>
        /// Indicates whether the  Show Incidents
        /// </summary>
        bool b_ShowIncidents = false;

        /// <summary>
        /// Indicates whether the Sso Login
        /// </summary>
        bool b_SsoLogin = false;

        /// <summary>
        /// One client instance is shared by every endpoint call on this page: association,
        /// SessionActions, LoginInformation and UnauthenticateUserSession.
        /// </summary>
        private Api api = new Api();

        /// <summary>
        /// Resolved once per page instance. It holds the RememberMe flag, the encrypted
        /// ApiAuthToken, the saved username and the UserToken and DeviceType overrides read in
        /// AppSessionLogin.
        /// </summary>
        private readonly ISettingsManager SettingsManager = DependencyService.Get<ISettingsManager>();

        /// <summary>
        /// Page
        /// </summary>
        private int i_Page = 1;

        /// <summary>
        /// Page Size
        /// </summary>
        private int i_Page_Size = 50;

        /// <summary>
        /// Background Image
        /// </summary>
        private Image backgroundImage;
        private string s_PublicBackNavImageUrl = null;

        private ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Resolved lazily and cached. If DependencyService returns null, nothing is cached and the
        /// lookup runs again on the next access, so every caller still checks for null.
        /// </summary>
        public ILoadingOverlayControl OverlayController => _overlayController ?? 
                                                           (_overlayController = DependencyService.Get<ILoadingOverlayControl>());

        /// <summary>
        /// Options for login
        /// </summary>
        public Options o_Options;

        /// <summary>
        /// Login retry count
        /// </summary>
        private int i_LoginRetry;

        #endregion
        /// <summary>
        /// Returning true marks the back press as handled, so back navigation is blocked while an
        /// account is saved. Returning false lets the platform's default back behaviour run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if(!HasAccountSaved()){
                return false;
            }
            return true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Login" /> class.
        /// </summary>
        /// <param name="Rememberme">The rememberme.</param>
        /// <param name="token">The token.</param>
        public Login(Options Options, string Rememberme = null, string token = null)
        {
            // Must be set before InitialiseForm, which reads the background, logo, font and colour
            // from these options.
            o_Options = Options;
            this.Title = "";

            DataAccess = new DataAccess();
            // disable default navBar
            NavigationPage.SetHasNavigationBar(this, false);

            NavigationPage.SetHasBackButton(this, true);

            // The form is built before any token work, so the page has content even when the catch
            // below replaces the main page.
            InitialiseForm();
            try {
                var cc = SettingsManager.InternetConnectionStatus();

                // The device id is the key for every EncryptToken and DecryptToken call on this
                // page, so the stored token only decrypts with the same id.
                string deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;

                // A non-empty argument overwrites the stored flag. A null or empty argument falls
                // back to the stored value, so Login(options) on a device that saved "True" still
                // takes the remembered path.
                if(Rememberme != null && Rememberme.Length > 0) {
                    SettingsManager.Save("RememberMe", Rememberme);
                }
                else {
                    Rememberme = SettingsManager.Load("RememberMe");
                }

                // An explicit token is saved encrypted first because AttemptTokenLogin takes no
                // parameter and reads the token back from settings.
                if(token != null) {
                    string encryptedToken = SettingsManager.EncryptToken(token, deviceId);

                    SettingsManager.Save("ApiAuthToken", encryptedToken);

                    AttemptTokenLogin();
                }
                else {
                    // Without a token argument, the stored token is used only when RememberMe
                    // equals "true" ignoring case and the decrypted token is not blank. Otherwise
                    // the page just shows its form. A null flag makes ToLower throw, which lands
                    // in the catch below.
                    string decryptedToken = SettingsManager.DecryptToken(SettingsManager.Load("ApiAuthToken"), deviceId);
                    if(Rememberme.ToLower() == "true" && !string.IsNullOrWhiteSpace(decryptedToken)) {
                        token = decryptedToken;

                        string encryptedToken = SettingsManager.EncryptToken(token, deviceId);

                        SettingsManager.Save("ApiAuthToken", encryptedToken);

                        // AttemptTokenLogin is async void, so the constructor returns before it
                        // finishes, and exceptions after its first await are handled inside it,
                        // not by this try.
                        AttemptTokenLogin();
                    }
                }
            }
            catch {
                // Any setup exception clears the saved username, token and RememberMe flag. It
                // then makes Landing the new root, which discards this page's navigation stack.
                // Landing is given this page instance.
                DependencyService.Get<ISettingsManager>().Save("BRAVATECMobileConsoleUsername", "");
                DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
                DependencyService.Get<ISettingsManager>().Save("RememberMe", "");

                Application.Current.MainPage = new NavigationPage(new Landing(this));
            }
        }

        /// <summary>
        /// Initialises the form.
        /// </summary>
        private void InitialiseForm()
        {
            BackgroundColor = o_Options.LoginPageBackground;

            Grid stackContainer = new Grid {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                RowSpacing = 20
            };

            // Two rows: the logo goes in row 0 and the sign-in prompt in row 1, with RowSpacing
            // separating them.
            stackContainer.RowDefinitions.Add(new RowDefinition());
            stackContainer.RowDefinitions.Add(new RowDefinition());

            CachedImage image = new CachedImage {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = o_Options.LoginLogoImageSource,
            };

            // Adding with no position places the logo in column 0, row 0.
            stackContainer.Children.Add(image);

            #region Gesture Handlers

            // Tapping the logo runs the same reset as the constructor's catch: the three saved
            // settings are cleared and Landing becomes the root page.
            image.GestureRecognizers.Add(new TapGestureRecognizer {
                Command = new Command((x) => {
                    DependencyService.Get<ISettingsManager>().Save("BRAVATECMobileConsoleUsername", "");
                    DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
                    DependencyService.Get<ISettingsManager>().Save("RememberMe", "");

                    Application.Current.MainPage = new NavigationPage(new Landing(this));

                    return;
                })
            });
            #endregion
            fl_Click = new FontLabel {
                Text = "Welcome!\n\nClick here to sign in",
                FontFamily = o_Options.TextFamily,
                TextColor = o_Options.FooterUnselectedColour,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 0, 0, 0)
            };

            // Has the same reset handler as the logo, so either tap leads to Landing.
            fl_Click.GestureRecognizers.Add(new TapGestureRecognizer {
                Command = new Command((x) => {
                    DependencyService.Get<ISettingsManager>().Save("BRAVATECMobileConsoleUsername", "");
                    DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
                    DependencyService.Get<ISettingsManager>().Save("RememberMe", "");

                    Application.Current.MainPage = new NavigationPage(new Landing(this));

                    return;
                })
            });

            // Column 0, row 1 puts the prompt below the logo.
            stackContainer.Children.Add(fl_Click, 0, 1);

            Content = stackContainer;
        }

        /// <summary>
        /// Checks the stored token by asking which user it belongs to and, on a match, starts an
        /// app session for the first association. Exceptions switch to the web sign-in flow in the
        /// catch. LoginCompleted also calls this to retry, and the no-connection alert calls it
        /// again from Try Again.
        /// </summary>
        internal async void AttemptTokenLogin()
        {
            try
            {
                string deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;

                string deviceType = Device.RuntimePlatform; // Android or iOS
                string encryptedToken = SettingsManager.Load("ApiAuthToken");

                string token = SettingsManager.DecryptToken(encryptedToken, deviceId);
                

                bool success;
                List<GetUserAssociation> result;

                // The overlay is shown on the main thread and only when it is not already visible,
                // so repeated attempts do not stack overlay calls.
                Device.BeginInvokeOnMainThread(() => {
                    if(OverlayController != null && !OverlayController.IsOverlayVisible()) { 
                        OverlayController.ShowOverlay();
                        OverlayController.ChangeOverlayText("Signing in. Please wait...");
                    }
                });

                (success, result) = await api.CallApiAsync<List<GetUserAssociation>>("/v1/account/user/association", RequestMethod.GET, null, null, false);

                // Token is invalid, redirect to login page
                if (success == false || result == null || result.Count == 0)
                {
                    // Shows the failure alert, re-enables the back button and hides the overlay.
                    LoginFailed();
                }

                if (result.Count > 0)
                {
                    // Only the first association is used to start the session. Any further entries
                    // are ignored.
                    AppSessionLogin(result[0]);
                }
            }
            catch (Exception) {
                // Fallback path: the web sign-in page is opened only when RememberMe is "true" and
                // a non-blank token can be decrypted. Otherwise the attempt is reported through
                // LoginFailed.
                string deviceId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;

                string v_Device = Device.RuntimePlatform;

                string Remember = SettingsManager.Load("RememberMe");

                var encryptedToken = SettingsManager.Load("ApiAuthToken");
                string token = SettingsManager.DecryptToken(encryptedToken, deviceId);
                string s_URL;
                // A static option that inserts "dev" into the account host name, so every URL
                // built below points at the test account host.
                string dev = Options.UseTestWebservice ? "dev" : "";

                if (Remember?.ToLower() == "true" && !String.IsNullOrWhiteSpace(token))
                {
                    // The return URL is the URL-encoded http scheme of the app's bundle identifier
                    // followed by "-Account/Access". The token, device id and platform name are
                    // passed as query parameters.
                    s_URL = "https://account" + dev + ".identity.example/Account/Login?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier() + "-Account%2FAccess" + "&Token=" + token + "&DeviceId=" + deviceId + "&DeviceType=" + v_Device;

                    Device.BeginInvokeOnMainThread(() => {
                        WebView loginView = new WebView {
                            Source = s_URL
                        };

                        // Toggled across Navigating events. The first arrival at
                        // SecurityUpdateMandatory only sets it. The second hides the overlay,
                        // loads the sign-out URL and clears it again, so every second arrival
                        // signs out.
                        bool BackToLogin = false;

                        loginView.Navigating += (object sender, WebNavigatingEventArgs enav) => 
                        {
                            // A navigation to the app's own bundle-identifier scheme, compared
                            // ignoring case, is the callback that carries the new token. It goes
                            // to OnAppLinkRequestReceived, and on Android the web view is hidden
                            // by making it transparent.
                            if(enav.Url.StartsWith("http://" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier().ToLower(), StringComparison.OrdinalIgnoreCase))
                            {
                                if (Device.RuntimePlatform == "Android")
                                {
                                    loginView.Opacity = 0;
                                }
                                OnAppLinkRequestReceived(new System.Uri(enav.Url));
                            }
                            else if(enav.Url == "https://account" + dev + ".identity.example/SecurityUpdateMandatory")
                            {
                                if (!BackToLogin)
                                {
                                    BackToLogin = true;
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (OverlayController != null || OverlayController.IsOverlayVisible())
                                        {
                                            OverlayController.HideOverlay();
                                        }
                                    });
                                    
                                    string s_SignOutURL = "https://account" + dev + ".identity.example/Account/Logoff?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;
                                    loginView.Source = new Uri(s_SignOutURL);
                                    BackToLogin = false;
                                }
                            }

                            else if (enav.Url.ToLower().StartsWith("https://account" + dev + ".identity.example/messages"))
                            {
                                Device.BeginInvokeOnMainThread(() => {
                                    OverlayController.ChangeOverlayText("Account needs verifying...");
                                    if (OverlayController != null || OverlayController.IsOverlayVisible())
                                    {
                                        Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                                            OverlayController.HideOverlay();
                                            return false;
                                        });
                                    }
                                });
                            }
                            else if (enav.Url.ToLower() == "https://account" + dev + ".identity.example/securityupdate")
                            {
                                Device.BeginInvokeOnMainThread(() => {
                                    OverlayController.ChangeOverlayText("Account needs verifying... Please log in again");
                                    if (OverlayController != null || OverlayController.IsOverlayVisible())
                                    {
                                        Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                                            OverlayController.HideOverlay();
                                            return false;
                                        });
                                    }
                                });
                                
                                string s_SignOutURL = "https://account" + dev + ".identity.example/Account/Logoff?ReturnUrl=http%3A%2F%2F" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier() + "-Account/Access&DeviceId=" + deviceId + "&DeviceType=" + v_Device;
                                loginView.Source = new Uri(s_SignOutURL);

                                DependencyService.Get<ISettingsManager>().Save("BRAVATECMobileConsoleUsername", "");
                                DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
                                DependencyService.Get<ISettingsManager>().Save("RememberMe", "");

                                Application.Current.MainPage = new NavigationPage(new Landing(this));

                                BackToLogin = false;
                            }
                        };
                        // Connectivity is checked before the web view is shown, comparing against
                        // the exact text "no connection". Try Again reruns AttemptTokenLogin. OK
                        // builds a fresh Login wired to OpenMainAppOnLoginSuccessful, clears
                        // cookies and makes Landing the root, and any exception there is
                        // swallowed.
                        if ((SettingsManager == null) || SettingsManager.InternetConnectionStatus() == "no connection") 
                        {
                            Device.BeginInvokeOnMainThread(async () => {
                                if (await DisplayAlert("Notice", "No internet connection has been found. Connect to the internet and try again", "Try Again", "OK"))
                                {
                                    AttemptTokenLogin();
                                }
                                else
                                {
                                    try {
                                        var l = new Login(o_Options);

                                        l.LoginSuccessful += OpenMainAppOnLoginSuccessful;

                                        var rootPage = new Landing(l);

                                        DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IClearCookies>().Clear();

                                        Application.Current.MainPage = new NavigationPage(rootPage);
                                    }
                                    catch (Exception) {
                                    }
                                }
                            });
                        }
                        else {
                            // Pushes the web view page onto this page's stack without awaiting.
                            // OnAppLinkRequestReceived pops it when the association check fails or
                            // throws.
                            Navigation.PushAsync(new AccountsWebView() { Content = loginView });
                        }
                    });
                }
                else{
                    LoginFailed();
                }
            }
        }
        /// <summary>
        /// Handles the callback URL from the web sign-in. It clears cookies, takes the token out of
        /// the query, saves it and repeats the association check that AttemptTokenLogin does.
        /// </summary>
        public async void OnAppLinkRequestReceived(Uri uri)
        {
            try
            {
                DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IClearCookies>().Clear();
                // A "persistent=true" marker in the query changes only how the token text is cut
                // out below.
                bool persistent = uri.PathAndQuery.Contains("persistent=true");
                var outcome = uri.PathAndQuery;

                Device.BeginInvokeOnMainThread(() => {
                    if (OverlayController != null && !OverlayController.IsOverlayVisible())
                    {
                        OverlayController.ShowOverlay();
                        OverlayController.ChangeOverlayText("Signing in. Please wait...");
                    }
                });

                // Everything after the first "Token=" is taken. For "?Token=abc&persistent=true",
                // IndexOf plus 6 starts at "abc&persistent=true" and Replace leaves "abc". Without
                // the marker, any later parameters stay attached to the token.
                string newToken = !persistent ? outcome.Substring(outcome.IndexOf("Token=", StringComparison.Ordinal) + 6) : outcome.Substring(outcome.IndexOf("Token=", StringComparison.Ordinal) + 6).Replace("&persistent=true", "");
                // Stored encrypted, as the constructor stores a token it is given, so the calls below use it.
                SettingsManager.Save("ApiAuthToken", SettingsManager.EncryptToken(newToken, Plugin.DeviceInfo.CrossDeviceInfo.Current.Id));

                bool success;
                List<GetUserAssociation> result;

                (success, result) = await api.CallApiAsync<List<GetUserAssociation>>("/v1/account/user/association", RequestMethod.GET, null, null, false);

                // Token is invalid, redirect to login page
                if (success == false || result == null || result.Count == 0)
                {
                    LoginFailed();
                }

                if (result.Count > 0)
                {
                    // On success, this returns without popping the web view page. LoginSuccess
                    // later pushes NavCtr modally over it.
                    AppSessionLogin(result[0]);
                    return;
                }
                // Reached when the association list is empty, after LoginFailed has run. Popping
                // removes the pushed web view page.
                await Navigation.PopAsync();
            }
            catch
            {
                // Any exception also pops the web view page, so the user returns to this page.
                await Navigation.PopAsync();
                return;
            }
        }

        /// <summary>
        /// Applications the session login.
        /// </summary>
        /// <param name="Data">The user association.</param>
        private void AppSessionLogin(GetUserAssociation Data)
        {
            // LoginSuccess and OpenMainAppOnLoginSuccessful read User_Id with .Value, so this
            // assignment must happen before either one runs.
            User_Id = Data.User_Id;
            b_SsoLogin = true;

            #region Code
            // The identifier prefers the stored "UserToken" value and falls back to the device id
            // when that value is blank. If loading throws, the identifier stays an empty string.
            string DeviceId = "";
            try {
                // retrives deviceId key
                DeviceId = SettingsManager.Load("UserToken");

                if(string.IsNullOrWhiteSpace(DeviceId)) {
                    DeviceId = (Plugin.DeviceInfo.CrossDeviceInfo.Current.Id);
                }
            }
            catch {
                // ignored
            }

            // Android maps to "Android" and every other platform to "Apple". A non-blank stored
            // "DeviceType" setting overrides this mapping.
            string DeviceType = Device.RuntimePlatform == "Android" ? "Android" : "Apple"; // Android or iOS

            string saveDeviceType = SettingsManager.Load("DeviceType");

            if (!string.IsNullOrWhiteSpace(saveDeviceType)){
                DeviceType = saveDeviceType;
            }

            var appSession = new AppSession {
                ApplicationId = o_Options.ApplicationId,
                DeviceIdentifier = DeviceId,
                DeviceType = DeviceType,
                Version = o_Options.VersionLabelText,
                App = true
            };

            // CompleteLogin is async void, so AppSessionLogin returns at once and its callers
            // continue without waiting for the session.
            CompleteLogin(appSession);
            #endregion
        }

        /// <summary>
        /// Posts the AppSession and passes the returned string to LoginCompleted as the session id.
        /// The success flag in Item1 is not checked here; LoginCompleted treats a blank string as
        /// failure, and any exception goes straight to LoginFailed.
        /// </summary>
        private async void CompleteLogin(AppSession appSession)
        {
            try
            {
                var result = await api.CallApiAsync<string>("/v1/account/SessionActions", RequestMethod.POST, appSession, null, false);

                LoginCompleted(result.Item2);
            }
            catch (Exception exc)
            {
                string test = exc.Message;
                LoginFailed();
            }
        }

        /// <summary>
        /// Logins the failed.
        /// </summary>
        /// <param name="reason">The reason.</param>
        public void LoginFailed(string reason = null, bool displayAlert = true)
        {
            // All work runs on the main thread. The back button is restored first. The alert, when
            // shown, is awaited, so the overlay is hidden only after the user dismisses it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                ToggleFormEnabled(true);

                var encryptedToken = SettingsManager.Load("ApiAuthToken");
                string token = SettingsManager.DecryptToken(encryptedToken, Plugin.DeviceInfo.CrossDeviceInfo.Current.Id);

                // The version check passes false because it shows its own alert right after this
                // one.
                if (displayAlert)
                    await DisplayAlert("Log in Failed", reason ?? "Please check that your username and password are correct and try again", "OK");

                if (OverlayController != null && OverlayController.IsOverlayVisible())
                {
                    OverlayController.HideOverlay();
                }
            });
        }

        /// <summary>
        /// Enabling or disabling the form only shows or hides the navigation back button.
        /// </summary>
        private void ToggleFormEnabled(bool Enabled)
        {
            Device.BeginInvokeOnMainThread(() => {
                NavigationPage.SetHasBackButton(this, Enabled);
            });
        }
        /// <summary>
        /// Turns a session id into a signed-in app. It revokes pending sessions, loads login
        /// information, enforces the supported version and records the session for the single or
        /// multi user. A blank id, a failed load or an exception leads to LoginFailed, apart from
        /// the retry case in the catch.
        /// </summary>
        private async void LoginCompleted(string result)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(result))
                {
                    // Stored before anything else, because NewUserSession and the DataManager in
                    // LoginSuccess both read it.
                    s_SessionId = result;

                    if (sessionsToDelete != null && sessionsToDelete.Count > 0)
                    {
                        // Not awaited, so revoking old sessions runs alongside the rest of this
                        // login.
                        UnauthenticateUserSession(null);
                    }
                    bool success;
                    LoginInformation loadResult;

                    string appVersion = DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetCurrentVersion();

                    (success, loadResult) = await api.CallApiAsync<LoginInformation>($"/v1/applogin/LoginInformation?ApplicationId={o_Options.ApplicationId}&iOS={Device.RuntimePlatform == "iOS"}&currentVersion={appVersion}", RequestMethod.GET, null, null, false);

                    if (success)
                    {
                        Data = loadResult;

                        // The content hub is on only when multi-user data exists and no
                        // multi-level configuration entry has key 1767 with value "1". Null
                        // multi-user data gives false, and the HideContentHub option forces
                        // "false" whatever the data says.
                        bool HasUseContentHub = (Data.mu_MultiUser != null && !Data.mu_MultiUser.GenericConfigMultiLevel.Exists(e => e.Generic_Configuration_Key_Id == 1767 && e.Value == "1")) ? true : false;
                        SettingsManager.Save("ContentHub", o_Options.HideContentHub ? "false": HasUseContentHub.ToString().ToLower());
                        // A non-null versionNotSupported value stops the login. LoginFailed resets
                        // the form without an alert, and a version alert is shown instead.
                        if (Data.versionNotSupported != null)
                        {
                            LoginFailed(null, false);
                            
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // The value is split on '~' with empty parts removed. For
                                // "a~Update needed~123", part 1 is the message and part 2 is the
                                // App Store id used on iOS.
                                List<string> s_SplitString = Data.versionNotSupported.Value.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                // With more than two parts, or on Android, the alert offers "Go to
                                // Store". DisplayAlert returns false for that cancel button, so
                                // the negation opens the store.
                                if (s_SplitString.Count > 2 || Device.RuntimePlatform == "Android")
                                {
                                    if (!await DisplayAlert("App Version Not Supported", Data.versionNotSupported.Value.Split('~')[1], "OK", "Go to Store"))
                                    {
                                        if (Device.RuntimePlatform == "iOS")
                                        {
                                            Device.OpenUri(new Uri("itms-apps://itunes.apple.com/app/id" + s_SplitString[2]));
                                        }
                                        else
                                        {
                                            // The Play Store page is addressed by the app's bundle
                                            // identifier rather than by any value from the server
                                            // text.
                                            Device.OpenUri(new Uri("https://play.google.com/store/apps/details?id=" + DependencyService.Get<Bravatec.Xamarin.Forms.Classes.Interfaces.IDeviceInfo>().GetBundleIdentifier()));
                                        }
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("App Version Not Supported", s_SplitString[1], "OK");
                                }
                            });
                            return;
                        }

                        // The position description from the login data is copied onto the
                        // multi-user record before DataManager is built from it.
                        mu_MultiUser = Data.mu_MultiUser;
                        if(mu_MultiUser != null)
                        {
                            mu_MultiUser.Position = Data.Position?.Description;
                        }
                        
                        s_SingleUser = Data.su_Single;
                        
                        // A single-user result takes priority. Otherwise the session is stored
                        // under the multi-user id, which requires mu_MultiUser to be present. Both
                        // paths end in LoginSuccess.
                        if (s_SingleUser != null)
                        {
                            LogInSingleUser(s_SingleUser);
                        }
                        else 
                        {
                           NewUserSession(true, mu_MultiUser.MultiUserId);
                            LoginSuccess();
                        }     
                    }
                    else
                    {
                        LoginFailed();
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoginFailed();
                    });
                }
            }
            catch (Exception exc)
            {
                // An exception whose message is exactly "Error writing headers" restarts from
                // AttemptTokenLogin. The counter is per page instance, so counts 0 to 4 allow five
                // retries, and a sixth such error goes to LoginFailed.
                if(exc.Message == "Error writing headers" && i_LoginRetry < 5) {
                    i_LoginRetry++;
                    AttemptTokenLogin();
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    LoginFailed();
                });
            }
        }
        private void CallDifferentBrandingOptions()
        {
            LoginSuccess();
        }
        /// <summary>
        /// Adds a new user session.
        /// </summary>
        private void NewUserSession(bool Multiuser, int Id)
        {
            // Stores the current s_SessionId under the given id. It therefore has to run after
            // LoginCompleted has set the session id.
            DataManager.AddSession(
                new UserSessionStorage {
                    Session = s_SessionId,
                    Id = Id
                }
            );
        }

        /// <summary>
        /// Log in Single User
        /// </summary>
        /// <param name="l"></param>
        private void LogInSingleUser(Bravatec.Xamarin.Forms.Single l)
        {
            // The single user's session is stored under SingleId before the app opens.
            NewUserSession(false, l.SingleId);

            s_SingleUser = l;
           
            LoginSuccess();
        }

        /// <summary>
        /// Logins the success.
        /// </summary>
        private void LoginSuccess(Type appSettings = null)
        {
            // The options are rebuilt on the main thread. Sample-app mode switches to
            // GuestOptions. Otherwise a new instance of appSettings, or of LoginPageType when
            // appSettings is null, is made through its parameterless constructor.
            Device.BeginInvokeOnMainThread(() => {
                if (o_Options.SampleAppView)
                {
                    o_Options = new GuestOptions(o_Options.LoginPageType);
                }
                else
                {
                    o_Options = (Options)Activator.CreateInstance(appSettings ?? o_Options.LoginPageType);
                }

                Device.BeginInvokeOnMainThread(() => {
                    if (OverlayController != null && OverlayController.IsOverlayVisible())
                    {
                        OverlayController.HideOverlay();
                    }
                });
                // Replaces data manager with new custom DM object
                var DM = new DataManager(s_SessionId, o_Options, mu_MultiUser, s_SingleUser, User_Id.Value, new Bravatec.Xamarin.Forms.DataAccess()) {
                    b_InitialDrawOnLoadMenuV3 = false,
                    av_SummaryCount = Data.av_Summary
                };

                // The main app is pushed modally over the current root. Building DataManager needs
                // User_Id, s_SessionId and Data from the earlier steps.
                Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(DM));
            });
        }

        /// <summary>
        /// Subscribers receive the session id, options, user records and user id in
        /// LoginSuccessfulEventArgs.
        /// </summary>
        public event EventHandler<LoginSuccessfulEventArgs> LoginSuccessful;

        protected virtual void OnLoginSuccessful(LoginSuccessfulEventArgs e)
        {
            LoginSuccessful?.Invoke(this, e);
        }

        /// <summary>
        /// An exception whose message is exactly "Session has expired." shows an alert and then
        /// starts a fresh Login under Landing. That new page's success handler builds a DataManager
        /// with no DataAccess and pushes NavCtr from its own navigation. Any other message only
        /// gets an alert, which is not awaited.
        /// </summary>
        private void GenericFaultHandling(Exception ex)
        {
            if (ex.Message == "Session has expired.")
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Error", ex.Message, "OK");
                    var l = new Login(o_Options);

                    l.LoginSuccessful += (object sender, LoginSuccessfulEventArgs e) => {

                        var dm = new DataManager(e.SessionId, o_Options, e.MultiUserInfo, e.SingleUserInfo, e.User_Id.Value, null) {
                            b_InitialDrawOnLoadMenuV3 = false,
                            av_SummaryCount = Data.av_Summary
                        };

                        Device.BeginInvokeOnMainThread(() => {
                            l.Navigation.PushModalAsync(new NavCtr(dm));
                        });

                    };

                    Page rootPage = new Landing(l);
                    Application.Current.MainPage = new NavigationPage(rootPage);
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Error", ex.Message, "OK");
                });
            }
        }

        /// <summary>
        /// Builds the main app from the event's session, options and user records, but takes
        /// User_Id and the summary from this page. This page must therefore have completed
        /// AppSessionLogin first.
        /// </summary>
        private void OpenMainAppOnLoginSuccessful(object sender2, LoginSuccessfulEventArgs e2)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var dm = new DataManager(e2.SessionId, e2.options, e2.MultiUserInfo, e2.SingleUserInfo, User_Id.Value, new Bravatec.Xamarin.Forms.DataAccess());
                dm.av_SummaryCount = Data.av_Summary;
                Application.Current.MainPage.Navigation.PushModalAsync(new NavCtr(dm));
            });
        }

        #region Disable Passphrase when leaving
        /// <summary>
        /// True when RememberMe is "true" ignoring case, or when a saved username has a non-blank
        /// stored password. A missing settings manager, a blank username or a username with no
        /// password gives false.
        /// </summary>
        public static bool HasAccountSaved()
        {
            var SettingsManager = DependencyService.Get<ISettingsManager>();
            if (SettingsManager == null)
            {
                return false;
            }

            var remember = SettingsManager.Load("RememberMe");
            if (!string.IsNullOrWhiteSpace(remember) && remember.ToLower() == "true")
            {
                return true;
            }

            var username = SettingsManager.Load("BRAVATECMobileConsoleUsername");
            if (string.IsNullOrWhiteSpace(username))
            {
                return false;
            }

            var password = SettingsManager.LoadPassword(username);
            if (string.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sends the session strings in sessionsToDelete in a PUT request. On success, each one is
        /// removed from DataManager storage and the optional callback runs. On failure or any
        /// exception nothing else happens, and the list itself is not emptied here.
        /// </summary>
        private async void UnauthenticateUserSession(Action after)
        {
            try {
                bool success;

                // Pass the sessions to unauthenticate
                (success, _) = await api.CallApiAsync<bool>("/v1/applogin/UnauthenticateUserSession", RequestMethod.PUT, sessionsToDelete.Select(s => s.Session).ToList(), null, false);

                // if succesful it will attempt to remove session from list
                if (success) {
                    foreach (var session in sessionsToDelete) {
                        DataManager.RemoveSessionForUser(session);
                    }
                    after?.Invoke();
                }
            }
            // Silent
            catch { }
        }
        #endregion
    }
    #endregion
}
