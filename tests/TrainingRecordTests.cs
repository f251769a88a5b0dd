using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class TrainingRecordTests
    {
        [Fact]
        public void The_timeline_lists_training_records_with_completed_courses()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Training Record\"");

            Assert.Contains("(StatsTimeline)", screen);
            // A "* crash" line on the screen means the page failed to load.
            Assert.DoesNotContain("* crash", screen);
            // The result must be on the line straight after the course name.
            Assert.Matches("label \"First Aid at Work\"\\n\\d+ +label \"Pass\"", screen);
            Assert.Matches("label \"Fire Safety Awareness\"\\n\\d+ +label \"Pass\"", screen);
        }

        [Fact]
        public void An_individual_account_opens_the_training_record_without_a_crash()
        {
            // Ivy signs in with an individual account.
            var screen = SignInTests.SignIn("ivy", "ivy-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Training Record\"");

            Assert.Contains("(StatsTimeline)", screen);
            Assert.DoesNotContain("* crash", screen);
        }
    }
}
