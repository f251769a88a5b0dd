using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class SurveyTests
    {
        [Fact]
        public void The_survey_list_shows_each_surveys_status()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Surveys\"");

            Assert.Matches("Induction Feedback\"(\\n.*){0,3}Submitted", screen);
            Assert.Matches("Store Experience Survey\"(\\n.*){0,3}Not Started", screen);
        }
    }
}
