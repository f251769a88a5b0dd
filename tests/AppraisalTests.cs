/*
 * Signs in to ObdeVo, walks to an appraisal form, saves answers and reopens the form to check they
 * were kept. Both tests share the host's server store, so the manager test deletes the answer rows
 * it created when it ends, whether it passed or not.
 */
using System;
using System.Linq;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class AppraisalTests
    {
        [Fact]
        public void An_appraisal_answer_saved_is_there_when_the_form_is_opened_again()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            screen = Tap(screen, "label \"Appraisals\"");
            screen = Tap(screen, "label \"Annual Review 2026\"");
            Assert.Contains("(AppraisalsContent)", screen);
            // Cutting the screen at the question makes Number find the first editor after it,
            // which is that question's answer box.
            screen = Screen.Do($"type {Number(screen.Substring(screen.IndexOf("What went well this year?")), "editor")} Opened the new till area on time");
            screen = Tap(screen, "button \"Save\"");
            Assert.Contains("Your changes have been saved", screen);
            Screen.Do("answer OK");

            screen = Screen.Do("back");
            screen = Tap(screen, "label \"Annual Review 2026\"");

            // Section limits the check to the text between this question and the documents
            // heading, so the answer must show under its own question.
            Assert.Contains("Opened the new till area on time", Section(screen, "What went well this year?", "Documents ("));
        }

        [Fact]
        public void A_managers_saved_rating_is_kept_when_she_then_comments_on_it()
        {
            try
            {
                var screen = SignInTests.SignIn("manager", "manager-pass", () => new ObdeVo.App());
                screen = Tap(screen, "label \"Work\" (tap)");
                screen = Tap(screen, "label \"Appraisals\"");
                screen = Tap(screen, "label \"My team\"");
                screen = Tap(screen, "label \"Bob Baker\"");
                screen = Tap(screen, "label \"Annual Review 2026\"");
                string question = screen.Substring(screen.IndexOf("How well did you meet your targets?"));
                // Adds two to the number of the first image after "Manager:" to pick an element
                // further along; the final check expects this choice to read "Met".
                screen = Screen.Do($"tap {int.Parse(Number(question.Substring(question.IndexOf("Manager:")), "image")) + 2}");
                screen = Tap(screen, "button \"Save\"");
                Screen.Do("answer OK");
                // Uses the question text read before the first save, so it relies on element
                // numbers being unchanged after saving.
                screen = Screen.Do($"type {Number(question.Substring(question.IndexOf("Manager: comments")), "editor")} Hit every target");
                screen = Tap(screen, "button \"Save\"");
                Screen.Do("answer OK");

                screen = Screen.Do("back");
                screen = Tap(screen, "label \"Annual Review 2026\"");

                Assert.Contains("label \"Met\"", Section(screen, "How well did you meet your targets?", "Employee: comments"));
            }
            finally
            {
                // Removes the rows for assignment 332 by user 2001 under the store's lock, leaving
                // the seeded data for tests that run later.
                lock (AppHost.Store)
                    foreach (var row in AppHost.Store.Rows("appraisalAnswers").Where(a => a["appraisalassignid"].ToString() == "332" && (int)a["multiuserid"] == 2001).ToList())
                        row.Remove();
            }
        }
    }
}
