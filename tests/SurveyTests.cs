/*
 * Tests the survey list and the survey answering flow in ObdeVo. AddSurvey writes a survey, its
 * section, its questions, an assignment to the user whose MultiUserId is 2002 and any given
 * answers straight into the shared store, and returns the assignment id. RemoveSurvey takes that
 * id and deletes the same rows in a finally block, so that other tests see the store unchanged.
 */
using System;
using System.Linq;
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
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

            // Each status must appear within three lines after the survey's title.
            Assert.Matches("Induction Feedback\"(\\n.*){0,3}Submitted", screen);
            Assert.Matches("Store Experience Survey\"(\\n.*){0,3}Not Started", screen);
        }

        /// <summary>An administrator's one-section survey of Alice's company, assigned to her, with the questions
        /// (type, text, parameters) and the answers she gave to the first of them; returns its assignment id.</summary>
        static int AddSurvey(string title, (int Type, string Text, string Parameters)[] questions, params string[] answers)
        {
            lock (AppHost.Store)
            {
                // NextId supplies fresh ids under the lock, so parallel tests do not take the same
                // ones.
                int survey = AppHost.Store.NextId("surveys", "SurveyId"), section = AppHost.Store.NextId("surveySections", "Id");
                int question = AppHost.Store.NextId("surveyQuestions", "Id"), assign = AppHost.Store.NextId("surveyAssigns", "SurveyAssignId");
                // The survey went live yesterday and ends in 30 days, so it is current today.
                AppHost.Store.Table("surveys").Add(new JObject { ["SurveyId"] = survey, ["MultiId"] = 1001, ["Title"] = title, ["Description"] = title, ["LiveStartDate"] = DateTime.Today.AddDays(-1), ["LiveEndDate"] = DateTime.Today.AddDays(30), ["Active"] = true, ["Display_Type"] = null });
                AppHost.Store.Table("surveySections").Add(new JObject { ["Id"] = section, ["SurveyId"] = survey, ["Title"] = "About you", ["Description"] = "", ["Order"] = 1 });
                // CompletedDate is null, so the survey shows as not finished.
                AppHost.Store.Table("surveyAssigns").Add(new JObject { ["SurveyAssignId"] = assign, ["SurveyId"] = survey, ["MultiUserId"] = 2002, ["Active"] = true, ["CreateDate"] = DateTime.Today, ["CompletedDate"] = null });
                // Question ids run on from the first one: with a first id of 40, the questions are
                // 40, 41, 42 and so on.
                for (int i = 0; i < questions.Length; i++)
                {
                    // "{next}" becomes the id of the following question: with a first id of 40, it
                    // becomes 42 in the question at index 1.
                    AppHost.Store.Table("surveyQuestions").Add(new JObject { ["Id"] = question + i, ["SurveyId"] = survey, ["SectionId"] = section, ["QuestionTypeId"] = questions[i].Type, ["QuestionOrder"] = i + 1,
                        ["QuestionDescription"] = questions[i].Text, ["QuestionParameters"] = questions[i].Parameters.Replace("{next}", (question + i + 1).ToString()), ["Information"] = "", ["Mandatory"] = "true" });
                    // Answers pair with questions from the first onward, so passing two answers
                    // answers only the first two questions.
                    if (i < answers.Length)
                        AppHost.Store.Table("surveyAnswers").Add(new JObject { ["Id"] = AppHost.Store.NextId("surveyAnswers", "Id"), ["SurveyAssignId"] = assign, ["SurveyQuestionId"] = question + i, ["Answer"] = answers[i], ["Active"] = true });
                }
                // The assignment id is the key that RemoveSurvey needs.
                return assign;
            }
        }

        static void RemoveSurvey(int assign)
        {
            lock (AppHost.Store)
            {
                // The survey id is read before the assignment row is deleted below, because it is
                // needed for the later tables.
                var survey = AppHost.Store.Row("surveyAssigns", "SurveyAssignId", assign)["SurveyId"].ToString();
                // Answers and assignments are matched by the assignment id, and questions,
                // sections and the survey itself by the survey id, with values compared as
                // strings.
                foreach (var (table, key) in new[] { ("surveyAnswers", "SurveyAssignId"), ("surveyAssigns", "SurveyAssignId"), ("surveyQuestions", "SurveyId"), ("surveySections", "SurveyId"), ("surveys", "SurveyId") })
                    foreach (var row in AppHost.Store.Rows(table).Where(r => r[key].ToString() == (key == "SurveyId" ? survey : assign.ToString())).ToList())
                        row.Remove();
            }
        }

        [Fact]
        public void A_typed_answer_and_a_picked_answer_are_sent_as_given()
        {
            // Type 11 is answered in an editor, type 12 by picking one of its options.
            int assign = AddSurvey("Shift Preferences", new[] { (11, "Which shift suits you best?", ""), (12, "Which store do you work at most?", "Leeds;York") });
            try
            {
                var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
                screen = Tap(screen, "label \"Surveys\"");
                screen = Tap(screen, "label \"Shift Preferences\"");
                screen = Tap(screen, "button \"Start\"");
                screen = Type(screen, "editor", "Early mornings");
                screen = Tap(screen, "button \"Next\"");
                // The tappable area is the first line holding "area (tap)" at or below the York
                // label.
                screen = Tap(screen, "area (tap)", "label \"York\"");
                screen = Tap(screen, "button \"Submit\"");
                // Reopening the survey after submitting shows its summary, which is read from the
                // server.
                screen = Tap(screen, "button \"Back to Menu\"");
                screen = Tap(screen, "label \"Surveys\"");
                screen = Tap(screen, "label \"Shift Preferences\"");

                // Each answer must appear on the summary as it was given.
                Assert.Contains("(SurveySummary)", screen);
                Assert.Contains("Ans: Early mornings", screen);
                Assert.Contains("Ans: York", screen);
            }
            finally
            {
                RemoveSurvey(assign);
            }
        }

        [Fact]
        public void Resuming_skips_a_question_whose_own_condition_was_not_met()
        {
            // The second question opens the third only when answered Yes; she answered the first Yes and the second No.
            int assign = AddSurvey("Travel to Work", new[] { (5, "Do you drive to work?", "YesText:Yes;NoText:No"), (5, "Do you work night shifts?", "YesText:Yes~{next};NoText:No"),
                (5, "Is the car park lit at night?", "YesText:Yes;NoText:No"), (1, "Anything else about your journey?", "") }, "Yes", "No");
            try
            {
                var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
                screen = Tap(screen, "label \"Surveys\"");
                screen = Tap(screen, "label \"Travel to Work\"");
                screen = Tap(screen, "button \"Resume\"");
                // This answer jumps past the answered questions to the next question that applies.
                screen = Screen.Do("answer Go to last answered question");

                // With the third question skipped, resuming lands on the fourth.
                Assert.Contains("label \"Anything else about your journey?\"", screen);
                Assert.DoesNotContain("Is the car park lit at night?", screen);
            }
            finally
            {
                RemoveSurvey(assign);
            }
        }
    }
}
