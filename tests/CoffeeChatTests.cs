/*
 * Sends a coffee chat request through the form as one user and then signs in as the recipient. The
 * recipient must see the chat marked as invited and, on opening it, who requested it.
 */
using System;
using Bravatec.Stubs;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class CoffeeChatTests
    {
        static string CoffeeChats(string username, string password)
        {
            var screen = SignInTests.SignIn(username, password, () => new ObdeVo.App());
            screen = Tap(screen, "label \"Work\" (tap)");
            return Tap(screen, "label \"Coffee Chats\"");
        }

        [Fact]
        public void A_coffee_chat_requested_reaches_the_colleague()
        {
            var screen = Tap(CoffeeChats("alice", "alice-pass"), "toolbar \"New\"");
            // The form's rows open their pickers' dialogs.
            Tap(screen, "label \"Date:\"");
            // The date is two days ahead in yyyy-MM-dd form, so it is in the future on whatever
            // day the test runs.
            screen = Screen.Do("answer " + DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"));
            Tap(screen, "label \"Proposed Start Time:\"");
            screen = Screen.Do("answer 10:00");
            Tap(screen, "label \"Proposed End Time:\"");
            screen = Screen.Do("answer 10:30");
            Tap(screen, "label \"Topic:\"");
            screen = Screen.Do("answer Project catch-up");
            screen = Tap(screen, "label \"Location:\"");
            screen = Screen.Do($"type {Number(Section(screen, "Location:", "Recipient:"), "entry")} Staff room");
            screen = Tap(screen, "label \"Recipient:\"");
            screen = Screen.Do($"type {Number(Section(screen, "Recipient:", "Notes:"), "entry")} Bob");
            screen = Tap(screen, "row \"Bob Baker\"");
            screen = Type(screen, "editor", "Catch up on the spring launch");
            screen = Tap(screen, "button \"Send Request\"");
            Assert.Contains("Do you wish to upload an attachment for this chat?", screen);
            // Answering Not Now to the attachment prompt completes the request.
            Screen.Do("answer Not Now");

            screen = CoffeeChats("bob", "bob-pass");
            // Cutting the section at the next newline limits the check to this chat's own row.
            Assert.Contains("- Invited\"", Section(screen, "row \"Project catch-up\"", "\n"));
            screen = Tap(screen, "row \"Project catch-up\"");
            Assert.Contains("Requested by Alice Archer", screen);
        }
    }
}
