using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Stubs;
using Xamarin.Forms;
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

        /// <summary>
        /// Sets a picker of the form as its dialog would. The form's date, time and topic pickers are hidden and opened by
        /// Focus(), and the platform stand-in opens no dialog for a hidden picker.
        /// </summary>
        static void Choose<T>(string automationId, Action<T> choose) where T : Element => Screen.Invoke(() =>
        {
            IEnumerable<Element> All(Element e) => e.LogicalChildren.SelectMany(All).Prepend(e);
            var page = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            choose(All(page).OfType<T>().First(e => e.AutomationId == automationId));
        });

        [Fact]
        public void A_coffee_chat_requested_reaches_the_colleague_who_accepts_it()
        {
            var screen = Tap(CoffeeChats("alice", "alice-pass"), "toolbar \"New\"");
            Choose<DatePicker>("cch_New_DatePicker", d => d.Date = DateTime.Today.AddDays(2));
            Choose<TimePicker>("cch_New_StartTimePicker", t => t.Time = new TimeSpan(10, 0, 0));
            Choose<TimePicker>("cch_New_EndTimePicker", t => t.Time = new TimeSpan(10, 30, 0));
            Choose<Picker>("cch_New_TopicPicker", p => p.SelectedIndex = p.Items.IndexOf("Project catch-up"));
            screen = Tap(Screen.Render(), "label \"Location:\"");
            screen = Screen.Do($"type {Number(Section(screen, "Location:", "Recipient:"), "entry")} Staff room");
            screen = Tap(screen, "label \"Recipient:\"");
            screen = Screen.Do($"type {Number(Section(screen, "Recipient:", "Notes:"), "entry")} Bob");
            screen = Tap(screen, "row \"Bob Baker\"");
            screen = Type(screen, "editor", "Catch up on the spring launch");
            screen = Tap(screen, "button \"Send Request\"");
            Assert.Contains("Do you wish to upload an attachment for this chat?", screen);
            Screen.Do("answer Not Now");

            screen = CoffeeChats("bob", "bob-pass");
            Assert.Contains("- Invited\"", Section(screen, "row \"Project catch-up\"", "\n"));
            screen = Tap(screen, "row \"Project catch-up\"");
            Assert.Contains("Requested by Alice Archer", screen);
            screen = Tap(screen, "button \"Accept\"");

            Assert.Contains("Status: Accepted", screen);
        }
    }
}
