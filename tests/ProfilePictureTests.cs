using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class ProfilePictureTests
    {
        /// <summary>A real 2 x 2 PNG for the phone's gallery.</summary>
        static readonly byte[] Photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGM4oaEBRAwQCgAhLgRhHuBtwgAAAABJRU5ErkJggg==");

        [Fact]
        public void A_new_profile_picture_is_kept()
        {
            var screen = SignInTests.SignIn("bob", "bob-pass");
            File.WriteAllBytes(Path.Combine(Device.GalleryFolder, "bob-" + Guid.NewGuid().ToString("N").Substring(0, 6) + ".png"), Photo);
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");
            screen = Tap(screen, "imagebutton");
            Assert.Contains("-- alert \"Change Profile Picture?\"", screen);
            Screen.Do("answer OK");
            screen = Screen.Do("answer Gallery");
            Assert.Contains("-- alert \"Notice\" \"Profile picture has been updated successfully!\"", screen);
            Screen.Do("answer Close");

            screen = SignInTests.SignIn("bob", "bob-pass");
            screen = Tap(screen, "label \"User Profile\"", after: "Upload a picture");

            var url = Regex.Match(screen, @"imagebutton (\S+/storage/userprofilepics/\d+\.jpg)").Groups[1].Value;
            Assert.NotEqual("", url);
            Assert.Equal(Photo, new HttpClient().GetByteArrayAsync(url).Result);
        }
    }
}
