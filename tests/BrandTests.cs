/*
 * Checks behaviour that differs between the brands sharing the shell. It covers the landing
 * wording, clearing the push-launch keys on sleep, one brand's tile order, a footer item, and a
 * start through a splash activity. AppHost.Start loads an app into the shell activity and returns
 * the rendered first screen. The sleep test reads the ISettingsManager found through
 * DependencyService after the start.
 */
using System;
using System.Linq;
using Bravatec.Stubs;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class BrandTests
    {
        [Fact]
        public void Every_brand_starts_on_its_landing_page_with_its_own_wording()
        {
            // Only the first two brands have their own wording; all the others share the same
            // line.
            var brands = new (Func<Application> App, string Wording)[]
            {
                (() => new IxviRa.App(), "Change. It's easier than you think."),
                (() => new ObdeVo.App(), "Learning Hub"),
                (() => new PrireLin.App(), "Realise your potential with us"),
                (() => new MelriVo.App(), "Realise your potential with us"),
                (() => new NorleVo.App(), "Realise your potential with us"),
                (() => new JallaDor.App(), "Realise your potential with us"),
                (() => new talbeto.App(), "Realise your potential with us"),
                (() => new Lanrivik.App(), "Realise your potential with us"),
                (() => new ralsavel.App(), "Realise your potential with us"),
                (() => new welmenix.App(), "Realise your potential with us"),
                (() => new TeltaNor.App(), "Realise your potential with us"),
            };
            // Every brand is started in turn within this one test, and each first screen must be
            // the landing page with a Sign In button.
            foreach (var (app, wording) in brands)
            {
                var screen = AppHost.Start(app);
                Assert.Contains("(Landing)", screen);
                Assert.Contains($"label \"{wording}\"", screen);
                Assert.Contains("button \"Sign In\"", screen);
            }
        }

        [Fact]
        public void Going_to_sleep_empties_the_push_notification_keys()
        {
            AppHost.Start(() => new IxviRa.App());
            var settings = DependencyService.Get<ISettingsManager>();
            settings.Save("BravatecMobileConsolePushMessageIdToLaunch", "42");
            settings.Save("BravatecMobileConsolePushNewsIdToLaunch", "7");

            // Sleep and resume run the app's lifecycle. The two keys must then read back as empty
            // strings.
            Screen.Do("sleep");
            Screen.Do("resume");

            Assert.Equal("", settings.Load("BravatecMobileConsolePushMessageIdToLaunch"));
            Assert.Equal("", settings.Load("BravatecMobileConsolePushNewsIdToLaunch"));
        }

        [Fact]
        public void TeltaNor_replaces_the_standard_tiles_with_its_own_order()
        {
            AppHost.Start(() => new TeltaNor.App());

            var tiles = new TeltaNor.Settings().MenuData.Tiles.Select(t => t.Token).ToList();

            // The first eight tokens are the brand's own order. The rest starts with an empty
            // token and ends with the account items.
            Assert.Equal(new[] { "User Profile", "News", "Library", "Stats", "Courses", "Certificates", "Inbox", "Checklists" }, tiles.Take(8));
            Assert.Equal(new[] { "", "Account", "Help", "Log Out" }, tiles.Skip(8));
        }

        [Fact]
        public void NorleVo_footer_My_Content_opens_the_My_Content_folder_as_its_tile_does()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new NorleVo.App());
            // A footer item's tap area is the line after its label.
            string footer = ScreenText.Section(screen, "label \"Home\"", "label \"Ask\"");
            // The footer is the part of the screen from Home to Ask. A label's tap area is the
            // next element number, so a My Content label at 57 gives "tap 58".
            screen = Screen.Do("tap " + (int.Parse(ScreenText.Number(footer, "label \"My Content\"")) + 1));

            Assert.Contains("== My Content == (Bookshelf)", screen);
            Assert.Contains("label \"My saved content\"", screen);
            Assert.DoesNotContain("label \"Health and Safety\"", screen);
        }

        [Fact]
        public void PrireLin_starts_through_its_splash_activity()
        {
            AppHost.Init();
            // Starts the splash activity instead of the shell directly. It must still end on the
            // landing page with this brand's App as Application.Current.
            Screen.Invoke(() => Android.App.Activity.Start(typeof(PrireLin.Droid.SplashActivity)));

            Assert.Contains("(Landing)", Screen.Render());
            Assert.IsType<PrireLin.App>(Application.Current);
        }
    }
}
