/*
 * Signs in to the default app and walks its course, stats and learning screens, checking the
 * rendered text, including stats that reflect an earlier tap. Signing in again starts over from
 * the home screen. The individual account ivy has no company user, and its test checks that each
 * screen it visits copes with that.
 */
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class CourseTests
    {
        [Fact]
        public void A_course_tapped_opens_on_the_course_host_and_stats_show_it_last_accessed()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            // The after: argument narrows the tap to a match placed after the given text.
            screen = Tap(screen, "label \"Courses\"", after: "Take your courses");
            Assert.Contains("(Courses)", screen);

            screen = Tap(screen, "label \"Food Hygiene Level 2\"");
            // The course does not open inside the app: the check looks for the external course
            // host being opened with an SSO query string.
            Assert.Contains("* opened https://course.coursehost.example/?SSO=", screen);

            // Signing in again returns to the home screen, and the stats read afterwards must show
            // the course just opened.
            screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            // Up to three lines may sit between the heading and the course name.
            Assert.Matches("Last course accessed\"(\\n.*){0,3}label \"Food Hygiene Level 2\"", screen);
        }

        [Fact]
        public void An_individual_account_signs_in_and_its_courses_lists_its_own_courses()
        {
            var screen = SignInTests.SignIn("ivy", "ivy-pass");
            // With no company user, her inbox is empty rather than failing on the server.
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            Assert.Contains("label \"No messages\"", screen);

            screen = Tap(Screen.Do("back"), "label \"Courses\"", after: "Take your courses");

            Assert.Contains("(Courses)", screen);
            Assert.Contains("label \"Fire Warden Training\"", screen);
            Assert.Contains("label \"First Aid at Work\"", screen);
            // Fire Safety Awareness, which alice has, must not appear in ivy's list.
            Assert.DoesNotContain("Fire Safety Awareness", screen);

            // Her stats list her courses, with no summary ring for a company user she does not have.
            screen = Tap(Screen.Do("back"), "label \"Stats\"", after: "Monitor your individual progress");
            Assert.Contains("label \"Fire Warden Training\"", screen);
            Assert.DoesNotContain("complete\"", screen);

            // ObdeVo's Learning channel: with no company, the quiz has no team for her, and a site's sign-on key names her.
            screen = Tap(SignInTests.SignIn("ivy", "ivy-pass", () => new ObdeVo.App()), "label \"Learning\"");
            screen = Tap(screen, "label \"Quiz\"");
            Assert.Contains("label \"You are not in a team yet\"", screen);
            screen = Tap(Screen.Do("back"), "label \"Career Pathway\"");
            // The Career Pathway page must name her by full name and user name.
            Assert.Contains("Signed in as Ivy Irving (ivy).", screen);
        }

        [Fact]
        public void A_courses_answers_tab_lists_the_users_answers()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            screen = Tap(screen, "label \"Fire Safety Awareness\"");
            // The exam time sits two lines below its label.
            Assert.Matches("label \"Exam Time\"\\n.*\\n.*label \"8 minutes\"", screen);
            screen = Tap(screen, "label \"Answers\"");

            Assert.Contains("label \"Q2 - Which extinguisher is safe on electrical fires?\"", screen);
            // The load-handling question must not appear among her answers.
            Assert.DoesNotContain("Where should you hold a load", screen);
        }

        [Fact]
        public void A_courses_time_comparison_shows_half_a_minute_as_thirty_seconds()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Stats\"", after: "Monitor your individual progress");
            screen = Tap(screen, "label \"Fire Safety Awareness\"");

            // Her company's exam times on it are 8 and 7 minutes: an average of 7.5, shown as minutes.seconds.
            Assert.Matches("label \"Company Average\"\\n.*label \"7\\.30\"", screen);
        }
    }
}
