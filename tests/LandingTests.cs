/*
 * Drives the signed-out landing page of the default brand. One test searches for public courses,
 * opens a product tile and follows its email link. The other registers a new user and signs in
 * with the credentials that the confirmation alert shows.
 */
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class LandingTests
    {
        [Fact]
        public void A_course_search_finds_a_public_course_of_the_landing_and_opens_its_tile()
        {
            var screen = AppHost.Start(() => new IxviRa.App());
            Type(screen, "entry (Search...)", "fire");
            // Type returns the screen after typing, which is discarded, and Tap reads the landing
            // screen taken before it; this works only as long as the typing does not renumber the
            // Search button.
            screen = Tap(screen, "button \"Search\"");

            Assert.Contains("(FindCourse)", screen);
            Assert.Contains("label \"Fire Warden Training\"", screen);
            // Another company's public course, and a course its own staff take, are not offered.
            Assert.DoesNotContain("Fire Marshal Refresher", screen);
            Assert.DoesNotContain("Fire Safety Awareness", screen);

            // The search result row is tapped to open the course's tile page.
            screen = Tap(screen, "label \"Fire Warden Training\"");
            Assert.Contains("(ProductTile)", screen);
            Assert.Contains("Learn to lead an evacuation", screen);

            // Back returns to the search results; the button's text holds a literal backslash-n,
            // which the doubled backslash in the string matches.
            screen = Tap(Screen.Do("back"), "button \"Learn\\nMore\"");
            // The Learn More button raises an action sheet, and answering its email option must
            // open the mail handler.
            Assert.Contains("* opened mailto:support@learning.example", Screen.Do("answer Email Support for more details"));
        }

        [Fact]
        public void A_registration_creates_a_user_who_then_signs_in_with_what_the_alert_showed()
        {
            var screen = AppHost.Start(() => new IxviRa.App());
            Tap(screen, "button \"Register as a new user\"");
            // Declining the first prompt leads on to the registration form, whose field numbers
            // are read from this screen.
            screen = Screen.Do("answer No");
            // The entry is numbered one after its label, so the label's number plus one is the
            // field: a label numbered 12 sends "type 13 Frank".
            Screen.Do($"type {int.Parse(Number(screen, "label \"First Name\"")) + 1} Frank");
            Screen.Do($"type {int.Parse(Number(screen, "label \"Surname\"")) + 1} Fowler");
            Screen.Do($"type {int.Parse(Number(screen, "This will be your username")) + 1} frank.fowler@learners.example");
            // The date picker is the first line that holds "date ", and its number is its own.
            Screen.Do($"date {Number(screen, "date ")} 1990-05-17");
            screen = Tap(screen, "button \"Register\"");

            // The password is the birth date typed above as day, month and year: 1990-05-17
            // becomes 17051990.
            Assert.Contains("Please log in with Username: frank.fowler@learners.example and Password: 17051990", screen);
            Screen.Do("answer OK");

            // Signing in with those exact credentials must reach the menu, which proves the
            // account exists.
            Assert.Contains("(Menu)", SignInTests.SignIn("frank.fowler@learners.example", "17051990"));
        }
    }
}
