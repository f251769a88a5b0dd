using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class SocialLearningTests
    {
        static string SocialLearning(string username, string password)
        {
            var screen = SignInTests.SignIn(username, password, () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\"");
            return Tap(screen, "label \"Social Learning\"");
        }

        [Fact]
        public void A_photo_post_shows_its_image_once_approved()
        {
            string title = "Spill kit drill " + Guid.NewGuid().ToString("N").Substring(0, 6);
            var screen = SocialLearning("alice", "alice-pass");
            AppHost.PutInGallery(title.Replace(' ', '-') + ".png");
            screen = Tap(screen, "button \"Post Item\"");
            screen = Type(screen, "entry (Title)", title);
            screen = Screen.Do($"pick {Number(screen, "picker \"Category\"")} Health and Safety");
            screen = Tap(screen, "button \"Select Image\"");
            screen = Screen.Do("answer Gallery");
            screen = Tap(screen, "button \"Post Item\"");
            Assert.Contains("-- alert \"Upload Complete\" \"Your post has been submitted for approval.\"", screen);
            Screen.Do("answer OK");

            screen = SocialLearning("manager", "manager-pass");
            screen = Tap(screen, "label \"Pending\"");
            screen = Tap(screen, $"label \"{title}\"");
            screen = Tap(screen, "button \"Approve\"");
            screen = Screen.Do("answer Approve");

            var row = Section(screen, $"label \"{title}\"", "row");
            var url = Regex.Match(row, @"image (\S+/storage/social/\d+\.png)").Groups[1].Value;
            Assert.NotEqual("", url);
            // The app uploads the photo turned upright (re-encoded): the picture, 2 x 2.
            using var picture = SkiaSharp.SKBitmap.Decode(new HttpClient().GetByteArrayAsync(url).Result);
            Assert.Equal((2, 2), (picture.Width, picture.Height));
        }

        [Fact]
        public void A_post_with_a_comment_opens_and_lists_it()
        {
            var screen = SocialLearning("bob", "bob-pass");

            screen = Tap(screen, "label \"Window display tips\"");

            Assert.Contains("(SocialLearningView)", screen);
            Assert.Contains("label \"Tried this at Bristol, works well.\"", Section(screen, "button \"Submit Comment\"", "button \"Report\""));
        }
    }
}
