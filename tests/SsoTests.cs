/*
 * Opens Content Hub from the ObdeVo side menu and checks that its web page is reached with a
 * single sign-on parameter and shows the user as signed in.
 */
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class SsoTests
    {
        [Fact]
        public void Content_Hub_opens_its_page_signed_in_as_the_user()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "toolbar \"Menu\"");
            screen = Tap(screen, "label \"Content Hub\"", after: "-- slide menu");

            // The web view's address carries an SSO query parameter that the hub uses to sign the
            // user in.
            Assert.Contains("web https://console.learnhub.example?SSO=", screen);
            Assert.Contains("Signed in as Alice Archer (alice).", screen);
        }
    }
}
