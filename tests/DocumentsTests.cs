using System;
using System.IO;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class DocumentsTests
    {
        /// <summary>A real 2 x 2 PNG for the phone's gallery.</summary>
        static readonly byte[] Photo = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGM4oaEBRAwQCgAhLgRhHuBtwgAAAABJRU5ErkJggg==");

        [Fact]
        public void A_document_added_from_the_gallery_is_listed_among_my_documents()
        {
            string photo = "payslip-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            File.WriteAllBytes(Path.Combine(Device.GalleryFolder, photo + ".png"), Photo);
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new PrireLin.App());
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            screen = Tap(screen, "button \"Documents\"");
            screen = Tap(screen, "button \"Add Document\"");
            screen = Screen.Do("answer Photos");
            screen = Screen.Do("answer Gallery");
            Assert.Contains("-- alert \"Success\" \"Document uploaded\"", screen);
            Screen.Do("answer Close");

            screen = Screen.Do("back");
            screen = Tap(screen, "button \"Documents\"");

            Assert.Contains($"label \"{photo}.png\"", screen);
        }
    }
}
