/*
 * Covers news posting by a manager. An image post sent to one picked recipient must show, with its
 * stored image address, in that person's feed and in no other user's. Disabling comments on a new
 * text post must keep the create page open.
 */
using System;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class NewsCreateTests
    {
        [Fact]
        public void An_image_post_for_a_picked_colleague_reaches_her_feed_and_no_one_elses()
        {
            // Eight hex characters of a new GUID make the headline unique, so posts from earlier
            // runs cannot satisfy the checks.
            string headline = "Window display " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The gallery file is what the later Gallery answer picks as the post's image.
            AppHost.PutInGallery("display.png");
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"News\"", after: "Keep up-to-date");
            screen = Tap(screen, "label \"Start an Article\"");
            screen = Tap(screen, "label \"Image\"");
            screen = Tap(screen, "label \"Custom selection\"");
            screen = Tap(screen, "button \"Select Recipients\"");
            // Each step of the picker narrows the next: division, site, position, then people.
            foreach (var pick in new[] { "Sales", "Leeds Store", "Sales Assistant", "Alice Archer" })
            {
                // Each pick must be tapped before Next so that the following step lists the
                // narrowed choices.
                screen = Tap(screen, $"label \"{pick}\"");
                screen = Tap(screen, "button \"Next\"");
            }
            screen = Tap(screen, "button \"Select Image\"");
            // Choosing Gallery takes the file put in the gallery at the start.
            screen = Screen.Do("answer Gallery");
            screen = Type(screen, "editor (Headline)", headline);
            screen = Tap(screen, "button \"Publish\"");
            Assert.Contains("-- alert \"News Published\" \"News published to selected recipients\"", screen);
            Screen.Do("answer OK");

            screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"News\"", after: "Keep up-to-date");
            // Within three lines after the headline, the image must point at the server's news
            // media storage, named as digits, an underscore and the original name with a png
            // extension.
            Assert.Matches($"label \"{headline}\"(\\n.*){{0,3}}image {AppHost.Url}/storage/newsmedia/\\d+_.+\\.png", screen);

            screen = SignInTests.SignIn("bob", "bob-pass");
            screen = Tap(screen, "label \"News\"", after: "Keep up-to-date");
            // Checking the page name first ensures that a missing headline means a filtered feed
            // rather than a failed navigation.
            Assert.Contains("(NewsPage)", screen);
            Assert.DoesNotContain(headline, screen);
        }

        [Fact]
        public void Comments_can_be_disabled_on_a_new_text_post()
        {
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"News\"", after: "Keep up-to-date");
            screen = Tap(screen, "label \"Start an Article\"");
            screen = Tap(screen, "label \"Text\"");
            screen = Tap(screen, "label \"Disable Comments\"");
            // The screen driver marks a crash with "* crash", so tapping the toggle must not raise
            // one and must stay on the create page.
            Assert.DoesNotContain("* crash", screen);
            Assert.Contains("(NewsCreateItem)", screen);
        }
    }
}
