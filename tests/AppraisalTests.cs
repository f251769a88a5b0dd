using System;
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
            // The editor number is looked up in the text after the question, so the answer goes
            // into the editor that follows it, not the first editor on the page.
            screen = Screen.Do($"type {Number(screen.Substring(screen.IndexOf("What went well this year?")), "editor")} Opened the new till area on time");
            screen = Tap(screen, "button \"Save\"");
            Assert.Contains("Your changes have been saved", screen);
            Screen.Do("answer OK");

            screen = Screen.Do("back");
            screen = Tap(screen, "label \"Annual Review 2026\"");

            // Only the part between the question and the documents list is searched, so the saved
            // text must show under its own question.
            Assert.Contains("Opened the new till area on time", Section(screen, "What went well this year?", "Documents ("));
        }
    }
}
