/*
 * Tests the edges of a session through the screen driver and the shared store. The push test runs
 * once for a brand that starts through its own splash activity and once for one started by the
 * host. The Welcome test relies on acceptance being remembered between sign-ins. The version test
 * adds a gate row to the store and removes it in a finally block.
 */
using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    /// <summary>Around a session: a push notification opened from the background, the terms on first sign-in, the version gate.</summary>
    public class LifecycleTests
    {
        [Theory]
        [InlineData("PrireLin")] // its own head: SplashActivity, then MainActivity
        [InlineData("IxviRa")] // no head activity: started as the launcher starts it
        public void A_push_opened_after_sleep_shows_its_message_on_resume(string brand)
        {
            AppHost.Init();
            // The PrireLin branch starts its Android activity directly on the screen's thread
            // instead of through AppHost.Start.
            if (brand == "PrireLin")
                Screen.Invoke(() => Android.App.Activity.Start(typeof(PrireLin.Droid.SplashActivity)));
            else
                AppHost.Start(() => new IxviRa.App());
            // Neither start path hands back a screen here, so Render reads the one the started app
            // shows.
            var screen = Tap(Screen.Render(), "button \"Sign In\"");
            screen = Type(screen, "field Username", "alice");
            screen = Type(screen, "field Password", "alice-pass");
            Assert.Contains("(Menu)", Tap(screen, "submit \"Sign in\""));

            // Order matters: the app sleeps, then the push arrives carrying a message id and is
            // opened, and only on resume must the messages view show that message.
            Screen.Do("sleep");
            Screen.Do("push BravatecMobileConsolePushMessageIdToLaunch=1 title=Inbox body=You_have_a_new_message");
            Screen.Do("open");
            screen = Screen.Do("resume");

            Assert.Contains("(MessagesView)", screen);
            Assert.Contains("text \"Welcome to the team!\"", screen);
        }

        [Fact]
        public void Welcome_Continue_reaches_the_menu_and_the_next_sign_in_skips_it()
        {
            // The first sign-in of this account on ObdeVo stops at the Welcome terms instead of
            // the menu.
            var screen = SignInTests.SignIn("tessa", "tessa-pass", () => new ObdeVo.App());
            Assert.Contains("(Welcome)", screen);

            screen = Tap(screen, "button \"Continue\"");
            Assert.Contains("(Menu)", screen);

            // Continue is remembered, so a fresh start and sign-in goes straight to the menu.
            screen = SignInTests.SignIn("tessa", "tessa-pass", () => new ObdeVo.App());
            Assert.Contains("(Menu)", screen);
            Assert.DoesNotContain("(Welcome)", screen);
        }

        [Fact]
        public void A_version_no_longer_supported_is_refused_before_the_menu()
        {
            var screen = AppHost.Start(() => new IxviRa.App());
            // A Settings instance supplies the application id and the version label that the gate
            // row must name.
            var settings = new IxviRa.Settings();
            // This app's own version (the one its Settings show) on the server's list of unsupported Android versions.
            var gate = new JObject
            {
                ["Id"] = 15901, ["Generic_Configuration_Table_Id"] = 79, ["Parent_Id"] = settings.ApplicationId, ["Generic_Configuration_Key_Id"] = 1145,
                ["Value"] = settings.VersionLabelText.Replace("Version ", "") + "~This version of the app is no longer supported. Please update to continue.~",
            };
            // Every test shares the store, so rows are added and removed under its lock.
            lock (AppHost.Store)
                AppHost.Store.Table("genericConfiguration").Add(gate);
            // The finally removes the gate even when an assertion fails, so later sign-ins to this
            // app are not refused.
            try
            {
                screen = Tap(screen, "button \"Sign In\"");
                screen = Type(screen, "field Username", "bob");
                screen = Type(screen, "field Password", "bob-pass");
                screen = Tap(screen, "submit \"Sign in\"");

                // The alert body is the part of the row's Value between the tildes.
                Assert.Contains("-- alert \"App Version Not Supported\" \"This version of the app is no longer supported. Please update to continue.\"", screen);
                // Dismissing the alert must not continue on to the menu.
                Assert.DoesNotContain("(Menu)", Screen.Do("answer OK"));
            }
            finally
            {
                lock (AppHost.Store)
                    gate.Remove();
            }
        }
    }
}
