/*
 * Signs in as a manager and opens the courses view under Descendants in the certificates screen. A
 * course there must list the staff who passed it and leave out those who have not finished.
 */
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class CourseCertificateTests
    {
        [Fact]
        public void A_managers_course_lists_the_staff_who_hold_its_certificate()
        {
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"Certificates\"", after: "share your Certificates");
            screen = Tap(screen, "label \"Descendants\"");
            screen = Tap(screen, "label \"Courses\"");

            screen = Tap(screen, "label \"Fire Safety Awareness\"");

            // Alice passed it; Bob has not finished it yet.
            Assert.Contains("label \"Alice Archer\"", screen);
            Assert.DoesNotContain("label \"Bob Baker\"", screen);
        }
    }
}
