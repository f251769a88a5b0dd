/*
 * Uploads pictures from the phone's gallery through the PrireLin documents page and checks the
 * document list, both at once and after reopening the page. Each file name gets a random
 * eight-character suffix, so repeated runs against the same server store never match an earlier
 * upload.
 */
using System;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class DocumentsTests
    {
        [Fact]
        public void A_document_added_from_the_gallery_is_listed_among_my_documents()
        {
            string photo = "payslip-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AppHost.PutInGallery(photo + ".png");
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new PrireLin.App());
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            screen = Tap(screen, "button \"Documents\"");
            screen = Tap(screen, "button \"Add Document\"");
            // The two answers choose photos and then the gallery, which takes the newest picture
            // there, the one just written.
            screen = Screen.Do("answer Photos");
            screen = Screen.Do("answer Gallery");
            Assert.Contains("-- alert \"Success\" \"Document uploaded\"", screen);
            screen = Screen.Do("answer Close");

            // One larger than the server takes in one request (30,000,000 bytes) is reported as failed.
            string video = "walkthrough-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = System.IO.Path.Combine(Device.GalleryFolder, video + ".png");
            // 31,000,000 zero bytes with a .png name, one million past the limit.
            System.IO.File.WriteAllBytes(file, new byte[31_000_000]);
            try
            {
                Tap(screen, "button \"Add Document\"");
                Screen.Do("answer Photos");
                Screen.Do("answer Gallery");
                Assert.Contains("-- alert \"Failed\" \"Document Failed to upload\"", Screen.Do("answer OK"));
            }
            finally
            {
                // Deleting it in finally keeps the oversized file out of the gallery for later
                // tests, even when the check fails.
                System.IO.File.Delete(file);
            }

            screen = Screen.Do("back");
            screen = Tap(screen, "button \"Documents\"");

            Assert.Contains($"label \"{photo}.png\"", screen);
            // The failed upload must not have been stored.
            Assert.DoesNotContain($"label \"{video}.png\"", screen);
        }

        [Fact]
        public void A_first_document_with_an_ampersand_in_its_name_is_listed_at_once_and_kept()
        {
            string photo = "rota&pay-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            AppHost.PutInGallery(photo + ".png");
            // carol is used because she starts with no documents, as the check below shows.
            var screen = SignInTests.SignIn("carol", "carol-pass", () => new PrireLin.App());
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            screen = Tap(screen, "button \"Documents\"");
            Assert.Contains("There are no documents attached.", screen);
            screen = Tap(screen, "button \"Add Document\"");
            screen = Screen.Do("answer Photos");
            screen = Screen.Do("answer Gallery");
            Assert.Contains("-- alert \"Success\" \"Document uploaded\"", screen);
            // The upload must succeed without a crash even with an ampersand in the name.
            Assert.DoesNotContain("* crash", screen);
            screen = Screen.Do("answer Close");

            // Listed on the page at once, and still there when the page is opened again.
            Assert.Contains($"label \"{photo}.png\"", screen);
            Assert.DoesNotContain("There are no documents attached.", screen);
            screen = Screen.Do("back");
            screen = Tap(screen, "button \"Documents\"");
            screen = Tap(screen, $"label \"{photo}.png\"");
            // Opening the listed document must launch it rather than show the error alert.
            Assert.Contains("* opened ", screen);
            Assert.DoesNotContain("Unable to open document", screen);
        }
    }
}
