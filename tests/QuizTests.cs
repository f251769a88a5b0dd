/*
 * Plays quiz and survey flows in the ObdeVo brand. Video progress is reported into the web player
 * by messages to its number. One test finishes a quiz round and reads the team's points on the
 * leaderboard. One lets the intro video stall until the way back appears. One moves through a
 * two-section survey.
 */
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class QuizTests
    {
        [Fact]
        public void An_answered_round_adds_the_teams_points_on_the_leaderboard()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Quiz\"");
            screen = Tap(screen, "button \"Play Summer Quiz\"");

            // The player reports the intro video, then the round's video, under way.
            var video = "web " + Number(screen, "web ") + " mediaview://time?current=0.5&duration=1";
            // The message tells the player that the video with duration 1 is at 0.5, half way
            // through.
            Screen.Do(video);
            // The two-second wait lets the quiz move from the intro video to the round before the
            // same report is sent again.
            Screen.Do("wait 2");
            screen = Screen.Do(video);
            screen = Tap(screen, "button \"Red\"");
            screen = Tap(screen, "button \"2 minutes\"");
            // Two answers, the colour and the time, make up the round, and the result names the
            // team and the points it scored.
            Assert.Contains("Leeds Legends scored 10 points over 2 questions", screen);

            screen = Tap(screen, "button \"Back to the quiz\"");
            screen = Tap(screen, "button \"Leaderboard\"");
            // The tabs are individual, team and site, shown by their pictures.
            screen = Screen.Do("tap " + Number(screen.Substring(screen.IndexOf("image StreamImageSource")), "area (tap)"));

            // The team's row is followed by one line and then a numbered label showing 10 points.
            Assert.Matches("label \"Leeds Legends\"\\n.*\\n\\d+ +label \"10\"", screen);
        }

        [Fact]
        public void A_stalled_intro_video_offers_the_way_back()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Learning\" (tap)");
            screen = Tap(screen, "label \"Quiz\"");
            screen = Tap(screen, "button \"Play Summer Quiz\"");

            // The player reports the intro video under way once, then it stops there.
            Screen.Do("web " + Number(screen, "web ") + " mediaview://time?current=3&duration=30000");
            // After nine seconds without progress the player offers the escape button.
            screen = Tap(Screen.Do("wait 9"), "button \"Oops! Something went wrong\"");
            Assert.Contains("-- alert \"Video Buffering\"", screen);

            // Dismissing the buffering alert returns to the quiz home page.
            Assert.Contains("(QuizHome)", Screen.Do("answer OK"));
        }

        [Fact]
        public void A_two_section_survey_shows_the_second_sections_intro()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Surveys\"");
            screen = Tap(screen, "label \"Working Week Survey\"");
            screen = Tap(screen, "button \"Start\"");
            Assert.Contains("(SurveySectionIntro)", screen);
            // The first Start leaves the survey's page and the second leaves the first section's
            // intro.
            screen = Tap(screen, "button \"Start\"");
            screen = Tap(screen, "button \"Yes\"");
            screen = Tap(screen, "button \"Next\"");

            // After the first section's Yes and Next, the second section's own intro must show
            // with its title.
            Assert.Contains("(SurveySectionIntro)", screen);
            Assert.Contains("label \"Your team\"", screen);
            Assert.Contains("button \"Continue\"", screen);
        }
    }
}
