/*
 * Uploads a new profile picture from the gallery and, after a fresh sign-in, downloads the stored
 * picture to check that its bytes match the file.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class ProfilePictureTests
    {
        [Fact]
        public void A_new_profile_picture_is_kept()
        {
            var screen = SignInTests.SignIn("bob", "bob-pass");
            // A random suffix keeps the file distinct between runs; PutInGallery returns the
            // file's bytes, which are compared at the end.
            var picture = AppHost.PutInGallery("bob-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".png");
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");
            screen = Tap(screen, "imagebutton");
            Assert.Contains("-- alert \"Change Profile Picture?\"", screen);
            Screen.Do("answer OK");
            // OK confirms the change, and Gallery picks the file added above, which leads to the
            // success notice.
            screen = Screen.Do("answer Gallery");
            Assert.Contains("-- alert \"Notice\" \"Profile picture has been updated successfully!\"", screen);
            Screen.Do("answer Close");

            // A new sign-in reloads the profile from the server instead of reusing the page shown
            // before.
            screen = SignInTests.SignIn("bob", "bob-pass");
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");

            // Groups[1].Value is an empty string when nothing matches, which the next assertion
            // rejects.
            var url = Regex.Match(screen, @"imagebutton (\S+/storage/userprofilepics/\d+\.jpg)").Groups[1].Value;
            Assert.NotEqual("", url);
            // The downloaded bytes must equal the gallery file exactly, even though the stored
            // name ends in jpg.
            Assert.Equal(picture, new HttpClient().GetByteArrayAsync(url).Result);
        }
    }
}
