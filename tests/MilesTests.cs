/*
 * Drives the Miles hub of ObdeVo.App through its screen text. Each test signs in, walks to the hub
 * and acts on the first line holding a given text. The gift test compares the receiver's balance
 * before and after. The others change a value in the shared AppHost.Store under its lock and put
 * it back in a finally block, so a failed assertion still restores it.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class MilesTests
    {
        /// <summary>ObdeVo's Miles tile (Work channel) for the user; the hub with their balance.</summary>
        static string Miles(string username, string password)
        {
            var screen = SignInTests.SignIn(username, password, () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            return Tap(screen, "label \"Miles\"");
        }

        /// <summary>
        /// Takes the number on a label line that is directly followed by a numbered line labelled
        /// miles. For example, "4 label \"350\"\n5 label \"miles\"" gives 350. Without a match, the
        /// empty group makes int.Parse throw.
        /// </summary>
        static int Balance(string hub) => int.Parse(Regex.Match(hub, "label \"(\\d+)\"\n\\d+ +label \"miles\"").Groups[1].Value);

        [Fact]
        public void A_gift_of_miles_shows_in_the_colleagues_balance()
        {
            int before = Balance(Miles("carol", "carol-pass"));

            var screen = Tap(Miles("alice", "alice-pass"), "button \"SEND GIFT\"");
            Assert.Contains("(PointsGift)", screen);
            // A reason, chosen or typed, before a name sends nothing yet.
            screen = Screen.Do($"pick {Number(screen, "picker \"Pick Reason\"")} Team Player");
            // The tap's response is only asserted on, so screen stays the form with a reason
            // picked and no name.
            Assert.Contains("is disabled", Tap(screen, "button \"SEND GIFT\""));
            screen = Type(Screen.Do($"pick {Number(screen, "picker \"Pick Reason\"")} User to User Gift"), "entry", "Thanks");
            Assert.Contains("is disabled", Tap(screen, "button \"SEND GIFT\""));
            // Nor does a name with the typed reason left empty, or emptied again.
            screen = Screen.Do($"pick {Number(Type(screen, "entry", ""), "picker \"Pick User\"")} Carol Cooper");
            Assert.Contains("is disabled", Tap(screen, "button \"SEND GIFT\""));
            screen = Type(Type(screen, "entry", "Thanks"), "entry", "");
            Assert.Contains("is disabled", Tap(screen, "button \"SEND GIFT\""));
            screen = Screen.Do($"pick {Number(screen, "picker \"Pick Reason\"")} Great Customer Service");
            screen = Tap(screen, "button \"SEND GIFT\"");
            Assert.Contains("You are about to award Carol Cooper with 50 Miles", screen);
            // The first OK's response is the received alert, and the second OK dismisses it.
            Assert.Contains("Your gift has been received", Screen.Do("answer OK"));
            Screen.Do("answer OK");

            Assert.Equal(before + 50, Balance(Miles("carol", "carol-pass")));
        }

        [Fact]
        public void A_reason_set_as_a_weekly_count_with_a_capital_x_gives_its_miles()
        {
            // The row is fetched outside the lock and only its Value is changed under it. With
            // "3X20" the confirmation must offer 20, the number after the X.
            var value = AppHost.Store.Row("genericConfiguration", "Id", 24013);
            lock (AppHost.Store)
                value["Value"] = "3X20";
            try
            {
                var screen = Tap(Miles("alice", "alice-pass"), "button \"SEND GIFT\"");
                screen = Screen.Do($"pick {Number(screen, "picker \"Pick User\"")} Carol Cooper");
                screen = Screen.Do($"pick {Number(screen, "picker \"Pick Reason\"")} Team Player");
                Assert.Contains("You are about to award Carol Cooper with 20 Miles", Tap(screen, "button \"SEND GIFT\""));
                // CANCEL, not OK, closes the confirmation, so this test only reads the offered
                // amount.
                Screen.Do("answer CANCEL");
            }
            finally
            {
                lock (AppHost.Store)
                    value["Value"] = "3x20";
            }
        }

        [Fact]
        public void A_user_with_no_site_picks_one_on_the_gift_page_opened_again()
        {
            // Bob works at no one site, and gifts go by position: he picks a site, then a name.
            var bob = AppHost.Store.User(2003);
            var scheme = AppHost.Store.Rows("pointSchemes").First();
            lock (AppHost.Store)
            {
                bob["SiteId"] = 0;
                scheme["GiftByPosition"] = true;
            }
            try
            {
                var screen = Tap(Miles("bob", "bob-pass"), "button \"SEND GIFT\"");
                // The gift page is opened, left with back and opened again, and the site picker is
                // used on the second opening.
                screen = Tap(Screen.Do("back"), "button \"SEND GIFT\"");
                screen = Screen.Do($"pick {Number(screen, "picker \"Pick Site\"")} Leeds Store");

                Assert.Contains("picker \"Pick User\" = \"\" [Alice Archer | Carol Cooper | Chloe Chandler | Dana Doyle]", screen);
            }
            finally
            {
                lock (AppHost.Store)
                {
                    // These are fixed values, not ones read before the change, so they must match
                    // the store's starting data.
                    bob["SiteId"] = 3003;
                    scheme["GiftByPosition"] = false;
                }
            }
        }

        [Fact]
        public void A_miles_profile_names_its_member()
        {
            // Her own profile, from her picture on the hub.
            var screen = Tap(Miles("alice", "alice-pass"), "image StreamImageSource");
            Assert.Contains("(PointProfile)", screen);
            Assert.Contains("label \"Alice Archer\"", screen);
            Assert.Contains("label \"Sales Assistant\"", screen);

            // A colleague's, from the leaderboard.
            screen = Tap(Tap(Screen.Do("back"), "area (tap)", after: "label \"PRIZES\""), "label \"Bob Baker\"");
            Assert.Contains("(PointProfile)", screen);
            Assert.Contains("label \"Bob Baker\"", screen);
            Assert.Contains("label \"Bristol Store\"", screen);
        }
    }
}
