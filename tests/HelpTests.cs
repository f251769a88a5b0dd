/*
 * Opens Help from the side menu of the signed-in default brand and checks that its FAQ page lists
 * that brand's own questions.
 */
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class HelpTests
    {
        [Fact]
        public void Help_from_the_side_menu_shows_the_brands_questions()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "toolbar \"Menu\"");
            // Searching only from the slide menu marker onward keeps any earlier "Help" label on
            // the screen from being tapped; Tap still returns the whole new screen.
            screen = Tap(screen.Substring(screen.IndexOf("-- slide menu")), "label \"Help\"");
            screen = Tap(screen, "\"FAQs\"");

            Assert.Contains("How do I reset my password?", screen);
            Assert.Contains("Where are my certificates?", screen);
        }
    }
}
