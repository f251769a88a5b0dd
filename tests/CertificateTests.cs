/*
 * Checks the certificates screen. A completed course's certificate opens to a certificate handler
 * address that carries a session id. For an individual account, the list finishes loading and the
 * search box still finds a course.
 */
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class CertificateTests
    {
        [Fact]
        public void A_completed_course_has_a_certificate_that_opens()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Certificates\"", after: "share your Certificates");
            Assert.Contains("Fire Safety Awareness", screen);

            screen = Tap(screen, "Fire Safety Awareness");

            Assert.Contains("Certificate.ashx?SessionId=", screen);
        }

        [Fact]
        public void An_individual_accounts_certificates_stop_loading_and_the_search_finds_them()
        {
            var screen = SignInTests.SignIn("ivy", "ivy-pass");
            screen = Tap(screen, "label \"Certificates\"", after: "share your Certificates");
            Assert.Contains("label \"Fire Warden Training\"", screen);
            // A "busy" marker on the screen would mean the loading indicator is still running.
            Assert.DoesNotContain("busy", screen);

            screen = Type(screen, "entry (Search)", "Fire");

            Assert.Contains("label \"Fire Warden Training\"", screen);
        }
    }
}
