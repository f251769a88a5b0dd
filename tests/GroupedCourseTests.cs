/*
 * Signs in to the default brand, opens Courses, and checks that a parent course lists its child
 * courses only on its own grouped page once it is tapped.
 */
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class GroupedCourseTests
    {
        [Fact]
        public void A_parent_course_opens_its_group_of_courses()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            // The after argument starts the search at the first line holding "Take your courses",
            // so the tap lands on the Courses tile at or below it.
            screen = Tap(screen, "label \"Courses\"", after: "Take your courses");
            // The group's courses are listed under it, not beside it.
            Assert.DoesNotContain("Our Company Values", screen);

            screen = Tap(screen, "label \"New Starter Programme\"");

            Assert.Contains("== New Starter Programme == (CoursesGrouped)", screen);
            Assert.Contains("label \"Our Company Values\"", screen);
            Assert.Contains("label \"Working Safely on the Shop Floor\"", screen);
        }
    }
}
