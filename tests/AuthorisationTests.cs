using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class AuthorisationTests
    {
        /// <summary>
        /// Signs in afresh on every call, so a second call reads the state back from the server
        /// instead of from the page already open.
        /// </summary>
        static string OpenHealthAndSafety(string user, string password)
        {
            var screen = SignInTests.SignIn(user, password);
            screen = Tap(screen, "label \"Authorisations\"", after: "Track your performance");
            Assert.Contains("label \"My Authorisations\"", screen);
            return Tap(screen, "label \"Health and Safety\"");
        }

        [Fact]
        public void A_self_sign_off_is_kept_by_the_server()
        {
            var screen = OpenHealthAndSafety("alice", "alice-pass");
            Assert.Contains("checkbox off", Section(screen, "label \"0 Folders", "Fire safety briefing"));

            // Number searches only the text from the folder heading onward. That picks the first
            // checkbox of that item, not an earlier checkbox on the screen.
            screen = Screen.Do($"toggle {Number(screen.Substring(screen.IndexOf("label \"0 Folders")), "checkbox")}");

            screen = OpenHealthAndSafety("alice", "alice-pass");
            Assert.Contains("checkbox on", Section(screen, "label \"0 Folders", "Fire safety briefing"));
        }

        [Fact]
        public void Uploaded_evidence_stays_after_re_entering_the_item()
        {
            string OpenGreetingCustomers()
            {
                var s = Tap(SignInTests.SignIn("alice", "alice-pass"), "label \"Authorisations\"", after: "Track your performance");
                s = Tap(s, "label \"Customer Service\"");
                return Tap(s, "area (tap)", after: "label \"0 Folders");
            }
            // The picture goes into the gallery before the upload, since answering Gallery picks
            // the newest picture.
            AppHost.PutInGallery("evidence.png");
            Tap(OpenGreetingCustomers(), "label \"Upload Evidence\"");
            Screen.Do("answer Photos");
            Assert.Contains("\"Evidence has been uploaded\"", Screen.Do("answer Gallery"));
            Screen.Do("answer OK");

            // Back to the list and into the item again: the evidence is there and opens.
            var screen = Tap(Screen.Do("back"), "area (tap)", after: "label \"0 Folders");
            Assert.Contains("label \"Started\"", screen);
            Tap(screen, "label \"MobileUpload.png\"");
            // The opened image's path has digits and an underscore before the uploaded file name,
            // as the pattern requires.
            Assert.Matches("image \".*/documents/[0-9]+_MobileUpload.png\"", Screen.Do("answer Open"));

            screen = OpenGreetingCustomers();
            Assert.Contains("label \"Started\"", screen);
            Assert.Contains("label \"Alice Archer uploaded evidence\"", screen);

            // Deleted, it is gone from the item and stays gone.
            Tap(screen, "label \"MobileUpload.png\"");
            Screen.Do("answer Delete");
            // Delete is answered twice in turn. After the second answer, the file name must be
            // gone from the screen.
            Assert.DoesNotContain("MobileUpload.png", Screen.Do("answer Delete"));
            Assert.DoesNotContain("MobileUpload.png", OpenGreetingCustomers());
        }

        [Fact]
        public void A_comment_with_an_ampersand_or_a_hash_is_kept_whole()
        {
            string OpenGreetingCustomers()
            {
                var s = Tap(SignInTests.SignIn("alice", "alice-pass"), "label \"Authorisations\"", after: "Track your performance");
                s = Tap(s, "label \"Customer Service\"");
                return Tap(s, "area (tap)", after: "label \"0 Folders");
            }
            // An ampersand and a hash both have meaning in URL and form encoding. The comment must
            // come back unchanged after the item is opened again.
            var screen = Type(OpenGreetingCustomers(), "entry (Type Comment...)", "Smile & greet #1");
            Tap(screen, "button \"Comment\"");
            screen = OpenGreetingCustomers();
            Assert.Contains("label \"Smile & greet #1\"", screen);

            // Edited (the icon beside the comment), the new text is kept whole too.
            screen = Tap(screen, "image", after: "label \"Smile & greet #1\"");
            screen = Type(screen, "editor \"Smile & greet #1\"", "Smile & greet #2");
            Tap(screen, "button \"Save\"");
            Assert.Contains("label \"Smile & greet #2\"", OpenGreetingCustomers());
        }

        [Fact]
        public void Deleting_ones_own_comment_takes_it_off_the_item()
        {
            var screen = Tap(SignInTests.SignIn("alice", "alice-pass"), "label \"Authorisations\"", after: "Track your performance");
            screen = Tap(Tap(screen, "label \"Store Induction\""), "area (tap)", after: "label \"Tour of the store\"");
            Assert.Contains("label \"Done with Bob on the Saturday shift.\"", screen);

            // Edit and delete icons follow the comment; delete is the second.
            var lines = screen.Split('\n');
            int at = System.Array.FindIndex(lines, l => l.Contains("label \"Done with Bob on the Saturday shift.\""));
            // Each comment is followed by an edit icon line and then a delete icon line, so the
            // delete icon is two lines below the label. The first token of that line is the
            // element number that tap needs.
            screen = Screen.Do("tap " + lines[at + 2].Split(' ')[0]);

            Assert.DoesNotContain("crash", screen);
            // The page marker shows the app is still on the single-item page after the delete.
            Assert.Contains("(AuthV2Single)", screen);
            Assert.DoesNotContain("Done with Bob on the Saturday shift.", screen);
        }
    }
}
