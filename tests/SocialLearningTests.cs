/*
 * Covers Social Learning in the ObdeVo brand, reached by a helper that signs in and opens it. A
 * photo post must be approved by the manager before its stored image is checked. A post's comments
 * must show, and a comment holding an ampersand and a hash must be stored whole. When the server
 * refuses the photo's file, the error must return the user to the form, and the rows this test
 * adds are removed in a finally block.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class SocialLearningTests
    {
        /// <summary>
        /// The helper returns the Social Learning screen for a fresh sign-in as the given user.
        /// </summary>
        static string SocialLearning(string username, string password)
        {
            var screen = SignInTests.SignIn(username, password, () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\"");
            return Tap(screen, "label \"Social Learning\"");
        }

        [Fact]
        public void A_photo_post_shows_its_image_once_approved()
        {
            // A random suffix keeps the title unique, so the Pending and feed lookups find only
            // this run's post.
            string title = "Spill kit drill " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = SocialLearning("alice", "alice-pass");
            // The gallery file takes its name from the title, with hyphens for spaces.
            AppHost.PutInGallery(title.Replace(' ', '-') + ".png");
            screen = Tap(screen, "button \"Post Item\"");
            screen = Type(screen, "entry (Title)", title);
            // The picker's number is read from its line, and pick selects the category by its
            // text.
            screen = Screen.Do($"pick {Number(screen, "picker \"Category\"")} Health and Safety");
            screen = Tap(screen, "button \"Select Image\"");
            screen = Screen.Do("answer Gallery");
            screen = Tap(screen, "button \"Post Item\"");
            // A new post waits for approval, as the alert says.
            Assert.Contains("-- alert \"Upload Complete\" \"Your post has been submitted for approval.\"", screen);
            Screen.Do("answer OK");

            screen = SocialLearning("manager", "manager-pass");
            // The manager finds the post in the Pending list and approves it, confirming with the
            // prompt.
            screen = Tap(screen, "label \"Pending\"");
            screen = Tap(screen, $"label \"{title}\"");
            screen = Tap(screen, "button \"Approve\"");
            screen = Screen.Do("answer Approve");

            // Section takes the text from the title's label to the next "row", so the image
            // matched is this post's own.
            var row = Section(screen, $"label \"{title}\"", "row");
            // An empty match leaves Value as an empty string, which the next assertion rejects.
            var url = Regex.Match(row, @"image (\S+/storage/social/\d+\.png)").Groups[1].Value;
            Assert.NotEqual("", url);
            // The app uploads the photo turned upright (re-encoded): the picture, 2 x 2.
            using var picture = SkiaSharp.SKBitmap.Decode(new HttpClient().GetByteArrayAsync(url).Result);
            // The decoded size is checked rather than the bytes, because the upload is re-encoded.
            Assert.Equal((2, 2), (picture.Width, picture.Height));
        }

        [Fact]
        public void A_post_with_a_comment_opens_and_lists_it()
        {
            var screen = SocialLearning("bob", "bob-pass");

            screen = Tap(screen, "label \"Window display tips\"");

            Assert.Contains("(SocialLearningView)", screen);
            // Section spans from the comment box to the Report button, where the comments are
            // listed.
            Assert.Contains("label \"Tried this at Bristol, works well.\"", Section(screen, "button \"Submit Comment\"", "button \"Report\""));
        }

        [Fact]
        public void A_comment_with_an_ampersand_or_a_hash_is_added_whole_beside_ones_earlier_one()
        {
            // The ampersand and the hash would cut the text short if it were sent unencoded, and
            // the GUID suffix keeps the text unique.
            string text = "Smile & greet #" + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = Tap(SocialLearning("bob", "bob-pass"), "label \"Window display tips\"");

            // Bob opens the options of his earlier comment (the icon after it) and cancels them.
            var lines = screen.Split('\n');
            // The options icon for that comment is three lines below its label.
            int at = Array.FindIndex(lines, l => l.Contains("label \"Tried this at Bristol, works well.\""));
            Screen.Do("tap " + lines[at + 3].Split(' ')[0]);
            // Cancel closes the options without changing the comment.
            screen = Screen.Do("answer Cancel");

            // "editor ()" is the comment editor with an empty placeholder.
            screen = Type(screen, "editor ()", text);
            screen = Tap(screen, "button \"Submit Comment\"");
            Assert.Contains($"label \"{text}\"", screen);
            // The earlier comment must still be listed next to the new one.
            Assert.Contains("label \"Tried this at Bristol, works well.\"", screen);

            // As stored: opened again, the comment is whole.
            screen = Tap(Screen.Do("back"), "label \"Window display tips\"");
            Assert.Contains($"label \"{text}\"", screen);
        }

        [Fact]
        public void A_photo_post_whose_file_is_refused_gives_the_form_back()
        {
            // A file left in the posts' storage under the next post's name by someone else: the server refuses alice's upload of hers.
            var store = AppHost.Store;
            // The leftover row is kept so that the finally block can remove it.
            JObject leftover;
            lock (store)
            {
                // The filename is the next userUploads id with a png extension, which the new
                // post's upload would need, and it is owned by another user.
                leftover = new JObject
                {
                    ["Container"] = "social", ["Filename"] = store.NextId("userUploads", "Id") + ".png", ["Content"] = new JValue(new byte[] { 1 }),
                    ["Uploading"] = false, ["CreateId"] = 2001, ["Date"] = DateTime.Now,
                };
                // The row is added under the store's lock because every test shares the store.
                store.Table("storage").Add(leftover);
            }
            string title = "Till roll change " + Guid.NewGuid().ToString("N").Substring(0, 6);
            try
            {
                var screen = SocialLearning("alice", "alice-pass");
                AppHost.PutInGallery(title.Replace(' ', '-') + ".png");
                screen = Tap(screen, "button \"Post Item\"");
                screen = Type(screen, "entry (Title)", title);
                screen = Screen.Do($"pick {Number(screen, "picker \"Category\"")} Customer Service");
                screen = Tap(screen, "button \"Select Image\"");
                screen = Screen.Do("answer Gallery");
                screen = Tap(screen, "button \"Post Item\"");

                // The refused upload gives a generic error alert.
                Assert.Contains("-- alert \"Error\" \"Something went wrong\"", screen);
                screen = Screen.Do("answer OK");
                // After OK the post form must still be shown with its Post Item button, so the
                // user can try again.
                Assert.Contains("(SocialLearningPost)", screen);
                Assert.Contains("button \"Post Item\" (tap)", screen);
            }
            finally
            {
                // Both the leftover file row and any post row created under this title are
                // removed, even when an assertion fails.
                lock (store)
                {
                    leftover.Remove();
                    // ToList copies the matches first, because removing rows while the query
                    // enumerates them would change the table it reads.
                    foreach (var post in store.Rows("userUploads").Where(u => (string)u["Title"] == title).ToList())
                        post.Remove();
                }
            }
        }
    }
}
