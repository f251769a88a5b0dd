using System;
using System.Linq;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class CampusTests
    {
        /// <summary>Taps the first area below the line holding the text (a card's share button, a section's tap area, a V2 footer tab).</summary>
        static string TapFrom(string screen, string text)
        {
            var lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Contains(text));
            if (at < 0)
                throw new InvalidOperationException($"'{text}' is not on the screen:\n{screen}");
            while (at < lines.Length - 1 && !lines[at].EndsWith("area (tap)"))
                at++;
            return Screen.Do("tap " + lines[at].TrimStart().Split(' ')[0]);
        }

        [Fact]
        public void Discover_lists_the_users_items_and_a_shared_item_reaches_the_colleague()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Discover\"");

            Assert.Contains("label \"Fire drill: what to expect\"", screen);
            Assert.Contains("label \"Swapping a weekend shift\"", screen);
            // Managers' feed and an item not yet live are not hers.
            Assert.DoesNotContain("Running a morning huddle", screen);
            Assert.DoesNotContain("Autumn range preview", screen);

            // The card's share button sits under its title and likes.
            screen = TapFrom(screen, "label \"Summer range launch\"");
            screen = Type(screen, "entry (Start typing a name)", "chloe");
            screen = Tap(screen, "row \"Chloe Chandler");
            screen = Type(screen, "editor", "Good to know for the shop floor");
            screen = Tap(screen, "button \"Share\"");
            Assert.Contains("Item has been shared", screen);
            Screen.Do("answer OK");

            screen = SignInTests.SignIn("chloe", "chloe-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Activity\"", after: "label \"Bookshelf\"");
            screen = Tap(screen, "Alice Archer shared Summer range launch with you");
            Assert.Contains("(DiscoverActivity)", screen);
            Assert.Matches("label \"Summer range launch\"(\\n.*){0,4}label \"Shared by Alice Archer\"", screen);
            // The activity centre marks what she saw as seen a second or two later, with her sign-in; let it finish.
            Screen.Do("wait 3");
        }

        [Fact]
        public void Picking_a_colleague_already_shared_with_leaves_the_search_working()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = TapFrom(Tap(screen, "label \"Discover\""), "label \"Summer range launch\"");
            screen = Tap(Type(screen, "entry (Start typing a name)", "chloe"), "row \"Chloe Chandler");
            screen = Tap(Type(screen, "entry ", "chloe"), "row \"Chloe Chandler");
            Assert.Contains("User already selected", screen);

            screen = Type(Screen.Do("answer OK"), "entry ", "bob");
            Assert.Contains("row \"Bob Baker", screen);
        }

        [Fact]
        public void A_learning_journey_opens_its_sections()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Journeys\"");
            screen = Tap(screen, "label \"New Starter Journey\"");

            Assert.Contains("(LearningJourneyGridView)", screen);
            Assert.Contains("label \"Week two: Food safety\"", screen);
            // Week three waits on week one, which alice has not finished.
            Assert.Contains("alert \"Locked\"", TapFrom(screen, "label \"Week three: Customer service\""));
            screen = Screen.Do("answer OK");

            screen = TapFrom(screen, "label \"Week one: Safety\"");
            // Her finished course shows as completed; the other one is under way.
            Assert.Matches("label \"Completed\"\\n.*label \"Fire Safety Awareness\"", screen);
            Assert.Contains("label \"Manual Handling\"", screen);
        }

        [Fact]
        public void A_campus_search_finds_a_seeded_course_and_not_a_missing_one()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new PrireLin.App());
            screen = TapFrom(screen, "label \"Search\"");
            Assert.Contains("(CampusSearch)", screen);

            // The search runs when the box loses focus after typing.
            Type(screen, "entry (Search...)", "fire safety");
            screen = Screen.Do("wait 2");
            Assert.Matches("label \"Fire Safety Awareness\"\\n.*label \"eLearning\"", screen);

            Type(screen, "entry \"fire safety\"", "forklift");
            screen = Screen.Do("wait 2");
            Assert.Contains("No Results Found...", screen);
            Assert.DoesNotContain("Fire Safety Awareness", screen);
        }

        [Fact]
        public void A_category_unchecked_after_two_searches_is_hidden()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new PrireLin.App());
            screen = TapFrom(screen, "label \"Search\"");
            Type(screen, "entry (Search...)", "fire");
            screen = Screen.Do("wait 2");
            Type(screen, "entry \"fire\"", "fire safety");
            screen = Screen.Do("wait 2");
            Assert.Contains("label \"Fire Safety Awareness\"", screen);

            // The filters open from the area beside the results line; unchecking eLearning and closing them hides its results.
            screen = TapFrom(screen, "label \"Showing results for fire safety\"");
            screen = Screen.Do("toggle " + Number(screen.Substring(screen.IndexOf("label \"Filters\"")), "checkbox on"));
            screen = TapFrom(screen, "label \"Filters\"");

            Assert.DoesNotContain("Fire Safety Awareness", screen);
            Assert.Contains("No Results Found...", screen);
        }

        [Fact]
        public void A_V2_tile_shows_its_unread_count()
        {
            var screen = SignInTests.SignIn("chloe", "chloe-pass");

            // IxviRa names the Inbox tile "Messages" and Checklists "Authorisations".
            Assert.Matches("label \"Messages\"\\n.*\\n.*label \"2\"", screen);
            Assert.Matches("label \"Authorisations\"\\n.*\\n.*label \"1\"", screen);
            Assert.DoesNotMatch("label \"News\"\\n.*\\n.*label \"\\d+\"", screen);
        }

        [Fact]
        public void A_journey_section_set_up_without_an_active_flag_still_shows_with_the_ones_after_it()
        {
            // An administrator sets week two up with a progress bar and no "active" flag.
            var weekTwo = AppHost.Store.Row("journeys", "Id", 17301)["Configuration"]["children"].Children<JObject>().First(s => (int)s["id"] == 17312);
            var properties = weekTwo["properties"];
            lock (AppHost.Store)
                weekTwo["properties"] = new JArray(new JObject { ["ref"] = "progressbar", ["value"] = "true" });
            try
            {
                var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
                screen = Tap(screen, "label \"Journeys\"");
                screen = Tap(screen, "label \"New Starter Journey\"");

                Assert.Contains("(LearningJourneyGridView)", screen);
                Assert.Contains("label \"Week one: Safety\"", screen);
                Assert.Contains("label \"Week two: Food safety\"", screen);
                Assert.Contains("label \"Week three: Customer service\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    weekTwo["properties"] = properties;
            }
        }

        [Fact]
        public void An_activity_without_an_icon_leaves_the_campus_home_working()
        {
            // Her newest activity has no icon (the campus activity list then gives it no media).
            var activity = new JObject
            {
                ["Id"] = 17499, ["MultiUserId"] = 2002, ["Tile"] = "News", ["Text"] = "New company news: Store opening hours", ["Detail"] = "", ["Path"] = null,
                ["Action"] = null, ["Seen"] = true, ["Acknowledged"] = false, ["UTC_Create_Date"] = DateTime.Now,
            };
            lock (AppHost.Store)
                AppHost.Store.Table("activities").Add(activity);
            try
            {
                var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
                screen += Screen.Do("wait 2");

                // The home channel's widgets are drawn as the answers come; the activity one must not crash the app.
                Assert.DoesNotContain("* crash", screen);
                Assert.Contains("label \"Summer rota published\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    activity.Remove();
            }
        }
    }
}
