/*
 * Signs in through the landing page and the account site's form, with a shared SignIn helper that
 * the other test classes use. The tests check brand-specific menus, refusal of a wrong password,
 * refusal by the API of a token after its session is logged off, and logging out back to the
 * landing page. The log-out test then removes the user's sessions from the shared store and checks
 * as the manager that a last sign-in date is shown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Bravatec.Stubs;
using Bravatec.Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class SignInTests
    {
        /// <summary>The brand's Landing, Sign In, and the account site's form filled and sent.</summary>
        internal static string SignIn(string username, string password, Func<Application> app = null)
        {
            // With no app given, the IxviRa brand is started.
            var screen = AppHost.Start(app ?? (() => new IxviRa.App()));
            screen = Tap(screen, "button \"Sign In\"");
            screen = Type(screen, "field Username", username);
            screen = Type(screen, "field Password", password);
            // The returned screen is whatever follows submitting the form: the menu, an error or a
            // brand's own page.
            return Tap(screen, "submit \"Sign in\"");
        }

        [Fact]
        public void A_good_password_signs_in_and_reaches_the_brands_menu()
        {
            var screen = SignIn("alice", "alice-pass");

            // Reaching the menu page first makes the title checks meaningful.
            Assert.Contains("(Menu)", screen);
            // IxviRa's own titles: Library is "Bookshelf", Checklists "Authorisations".
            Assert.Contains("label \"Bookshelf\"", screen);
            Assert.Contains("label \"Authorisations\"", screen);
        }

        [Fact]
        public void ObdeVo_signs_in_to_its_campus_channels()
        {
            var screen = SignIn("manager", "manager-pass", () => new ObdeVo.App());

            Assert.Contains("(Menu)", screen);
            Assert.Contains("label \"News\" (tap)", screen);
            Assert.Contains("label \"Company News\"", screen);
        }

        [Fact]
        public void A_wrong_password_stays_on_the_sign_in_form()
        {
            var screen = SignIn("alice", "not-her-password");

            Assert.Contains("Invalid username or password", screen);
            Assert.DoesNotContain("(Menu)", screen);
        }

        [Fact]
        public async Task A_token_from_a_logged_off_session_is_refused()
        {
            Assert.Contains("(Menu)", SignIn("bob", "bob-pass"));
            var settings = DependencyService.Get<ISettingsManager>();
            // The stored token is encrypted, and it is decrypted with the device id, so it can be
            // sent to the server directly below.
            var token = settings.DecryptToken(settings.Load("ApiAuthToken"), Plugin.DeviceInfo.CrossDeviceInfo.Current.Id);
            // The same API call is made before and after logging off, and before logging off it
            // must succeed with this token.
            Assert.True((await new DataAccess().CallApiAsync<JArray>("/v1/account/user/association", RequestMethod.GET)).Result);

            // The log-off endpoint ends the session named by the token in the query string.
            await new HttpClient().GetAsync(AppHost.Url + "/Account/Logoff?Token=" + token);

            bool loggedOut = false;
            // The refused call must return false in the tuple and also invoke the logout callback
            // that was passed in.
            var (result, _) = await new DataAccess().CallApiAsync<JArray>("/v1/account/user/association", RequestMethod.GET, logout: () => loggedOut = true);
            Assert.False(result);
            Assert.True(loggedOut);
        }

        [Fact]
        public void Log_out_returns_to_the_landing_page_and_the_manager_still_sees_the_last_sign_in()
        {
            var screen = SignIn("alice", "alice-pass");
            screen = Tap(screen, "toolbar \"Menu\"");
            // Limiting the search to the slide menu keeps the tap on its Log Out entry.
            screen = Tap(screen.Substring(screen.IndexOf("-- slide menu")), "label \"Log Out\"");
            // Yes confirms the log-out prompt.
            screen = Screen.Do("answer Yes");

            Assert.Contains("(Landing)", screen);
            Assert.Contains("button \"Sign In\"", screen);

            // Her sessions from other sign-ins end as well.
            lock (AppHost.Store)
                foreach (var id in AppHost.Store.Sessions.Where(s => (int?)s.Value["MultiUserId"] == 2002).Select(s => s.Key).ToList())
                    AppHost.Store.Sessions.Remove(id);
            // The manager reaches the user's record through Stats and then Descendants.
            screen = SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"Stats\"");
            screen = Tap(screen, "label \"Descendants\"");
            screen = Tap(screen, "label \"Alice Archer\"");
            // The last log-in is shown as a day and a word, then a four-digit year after a literal
            // backslash-n, on the labelled line that follows.
            Assert.Matches("label \"Last log in\"\\n\\d+ label \"\\d+ \\w+\\\\n\\d{4}\"", screen);
        }
    }
}
