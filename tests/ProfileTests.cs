/*
 * Edits the signed-in user's bio and checks that it is saved on the server, by reopening the
 * profile after a new sign-in.
 */
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class ProfileTests
    {
        [Fact]
        public void An_edited_bio_shows_on_the_profile_when_it_is_opened_again()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");
            Assert.Contains("(UserProfile)", screen);
            // The edit icon is the first image line at or below the Bio label.
            screen = Tap(screen, "image", after: "label \"Bio\"");
            Assert.Contains("(UserProfileEditBio)", screen);
            // The editor's number is taken from the first line that holds "editor".
            screen = Screen.Do($"type {Number(screen, "editor")} Keen baker and weekend runner.");
            screen = Tap(screen, "button \"Save\"");
            Assert.Contains("Saved bio successfully!", screen);
            Screen.Do("answer Close");

            // A new sign-in makes the profile page load again from the server.
            screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");

            Assert.Contains("label \"Keen baker and weekend runner.\"", screen);
        }
    }
}
