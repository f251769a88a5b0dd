/*
 * Exercises the messages area through the screen stub: sending to a colleague, a failing large
 * attachment, the recipient search, recovery from a send that reaches no one, and deletes that
 * must stay in effect after the inbox is drawn again. Each test reaches Messages by the label that
 * follows "Interact with the team". The attachment test writes a real file into the device's
 * gallery folder and gives its subject a random suffix. Its finally block deletes that file, along
 * with any message rows carrying that subject and the assigns and attachment documents linked to
 * those rows.
 */
using System;
using System.Linq;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class MessagesTests
    {
        [Fact]
        public void A_message_sent_to_a_colleague_is_in_their_inbox()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            screen = Tap(screen, "button \"Create new\"");
            screen = Type(screen, "entry (To...)", "Bob");
            screen = Tap(screen, "row \"Bob Baker");
            screen = Type(screen, "entry (Subject)", "Till training");
            screen = Type(screen, "editor (Your message)", "Can you cover the till training on Saturday?");
            screen = Tap(screen, "button \"Send\"");
            Assert.Contains("Message sent", screen);
            screen = Tap(Screen.Do("answer OK"), "label \"Sent\"");
            // The server keeps a sent message (it deletes received ones), so deleting it is not reported as done.
            Hold(screen, "label \"Till training\"");
            Assert.Contains("Could not delete message", Screen.Do("answer Delete"));
            Screen.Do("answer Close");

            screen = SignInTests.SignIn("bob", "bob-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");

            // The inbox row: the sender, then the subject.
            Assert.Matches("label \"Alice Archer\"\n\\d+ +label \"Till training\"", screen);
        }

        [Fact]
        public void An_attachment_the_server_refuses_is_reported_as_failed_not_as_sent()
        {
            // A unique subject lets the cleanup find only this run's message rows.
            string subject = "Rota file " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var screen = SignInTests.SignIn("alice", "alice-pass");
            // Larger than the server takes in one request (30,000,000 bytes).
            string file = System.IO.Path.Combine(Device.GalleryFolder, "rota-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".png");
            // The file is 31,000,000 zero bytes, 1,000,000 over the limit.
            System.IO.File.WriteAllBytes(file, new byte[31_000_000]);
            try
            {
                screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
                screen = Tap(screen, "button \"Create new\"");
                screen = Type(screen, "entry (To...)", "Bob");
                screen = Tap(screen, "row \"Bob Baker");
                screen = Type(screen, "entry (Subject)", subject);
                screen = Type(screen, "editor (Your message)", "The rota is attached.");
                Tap(screen, "button \"Attachments\"");
                Screen.Do("answer Photos");
                // Choosing Photos, then Gallery, attaches the file before Send is tapped.
                Tap(Screen.Do("answer Gallery"), "button \"Send\"");
                // The large file warning, then the upload.
                screen = Screen.Do("answer OK");
                Assert.Contains("-- alert \"Upload Failed\"", screen);
                // Closing the failure alert must not be followed by a sent confirmation.
                Assert.DoesNotContain("Message sent", Screen.Do("answer OK"));
            }
            finally
            {
                System.IO.File.Delete(file);
                foreach (var message in AppHost.Store.Rows("messages").Where(m => (string)m["MessageTitle"] == subject).ToList())
                {
                    // Rows are matched on MessageId compared as text, so numeric and string ids
                    // match alike. ToList copies them before removal.
                    AppHost.Store.Rows("messageAssigns").Where(a => a["MessageId"].ToString() == message["MessageId"].ToString()).ToList().ForEach(a => a.Remove());
                    AppHost.Store.Rows("documents").Where(d => d["ItemId"].ToString() == message["MessageId"].ToString() && (string)d["DocumentType"] == "Attachment").ToList().ForEach(d => d.Remove());
                    message.Remove();
                }
            }
        }

        [Fact]
        public void The_recipient_picker_finds_a_colleague_by_full_name()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            screen = Tap(screen, "button \"Create new\"");
            screen = Tap(screen, "image SvgImageSource", after: "entry (To...)");
            // The full name, with its space, must still find the colleague.
            screen = Type(screen, "entry (Search)", "Bob Baker");

            Assert.Contains("label \"Bob Baker\"", screen);
        }

        [Fact]
        public void After_a_send_that_reaches_no_one_the_message_can_be_sent_to_a_colleague()
        {
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            screen = Tap(screen, "button \"Create new\"");
            // The role "Managers" holds only the sender, so the send reaches no one.
            screen = Tap(screen, "image SvgImageSource", after: "entry (To...)");
            screen = Tap(screen, "label \"Roles\"");
            screen = Tap(screen, "label \"Managers\"");
            screen = Tap(screen, "button \"Confirm\"");
            screen = Type(screen, "entry (Subject)", "Rota swaps");
            screen = Type(screen, "editor (Your message)", "Please agree swaps with me by Friday.");
            screen = Tap(screen, "button \"Send\"");
            // Sending to that role must report an error.
            Assert.Contains("Error Sending Message", screen);
            screen = Screen.Do("answer OK");

            // The same draft stays open, so only the recipient is changed before sending again.
            screen = Type(screen, "entry (To...)", "Bob");
            screen = Tap(screen, "row \"Bob Baker");
            screen = Tap(screen, "button \"Send\"");
            Assert.Contains("Message sent", screen);
            Screen.Do("answer OK");
        }

        [Fact]
        public void A_deleted_message_stays_gone_when_the_inbox_is_drawn_again()
        {
            // Deleted from its row's context actions.
            var screen = SignInTests.SignIn("manager", "manager-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            Hold(screen, "label \"Stock count\"");
            Screen.Do("answer Delete");
            // Switching to Sent and back to Inbox redraws the inbox.
            screen = Tap(Screen.Do("answer Close"), "label \"Sent\"");
            Assert.DoesNotContain("Stock count", Tap(screen, "label \"Inbox\""));

            // Deleted as a selection.
            screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"Messages\"", after: "Interact with the team");
            // The first unticked checkbox after that label is ticked for the selected delete.
            screen = Tap(screen, "checkbox off", after: "label \"Welcome to the team!\"");
            Tap(screen, "button \"Delete Selected\"");
            Screen.Do("answer Yes");
            screen = Tap(Screen.Do("answer Close"), "label \"Sent\"");
            screen = Tap(screen, "label \"Inbox\"");
            // After the redraw the Welcome message is still listed and Stock count is gone.
            Assert.Contains("Welcome to the team!", screen);
            Assert.DoesNotContain("Stock count", screen);
        }
    }
}
