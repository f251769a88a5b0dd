/*
 * Tests the shared Menu control built directly from MenuData, and how ObdeVo's Learning page
 * handles campus tiles and branding that seeded store rows supply. The first test builds a Menu in
 * code and inspects its tile grid. The others add JSON rows to AppHost.Store under its lock, sign
 * in as alice, drive the screens, and remove the rows in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Menu = Bravatec.Xamarin.Forms.Menu.Menu;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so AppHost.Init runs before every test in this
        /// class.
        /// </summary>
        public MenuTests() => AppHost.Init();

        /// <summary>
        /// A tile whose visibility action returns the fixed flag, so the menu's check can be
        /// steered per tile.
        /// </summary>
        static MenuTile Tile(string text, bool visible) => new MenuTile
        {
            Content = new Label { Text = text },
            Actions = new Dictionary<string, BooleanDelegate> { { "visibility", () => visible } },
        };

        [Fact]
        public void A_menu_runs_its_pre_render_handlers_then_draws_only_the_tiles_whose_check_allows_them()
        {
            var raised = new List<string>();
            var data = new MenuData
            {
                RenderOnCreation = true,
                Columns = new ColumnDefinitionCollection { new ColumnDefinition() },
                Tiles = new List<MenuTile> { Tile("Shown", true), Tile("Hidden", false) },
                PreRenderEventHandlers = new List<EventHandler<MenuEventArgs>> { (s, e) => raised.Add("pre-render") },
                RenderCompleteEventHandlers = new List<EventHandler<MenuEventArgs>> { (s, e) => raised.Add("render-complete") },
            };

            // With RenderOnCreation set, the constructor renders at once. Both handlers and the
            // tile filtering have therefore run by the next line.
            var menu = new Menu(data, new Bravatec.Xamarin.Shell.DataManager("session", new Bravatec.Xamarin.Shell.Options(), null, null, null));

            // Pre-render handlers must run before render-complete ones.
            Assert.Equal(new[] { "pre-render", "render-complete" }, raised);
            // The drawn tiles are the MenuTile children of the inner grid whose ClassId is
            // "Tiles"; the hidden tile must not be among them.
            var drawn = menu.tileGridInner.Children.OfType<Grid>().Single(g => g.ClassId == "Tiles").Children.OfType<MenuTile>().Select(t => ((Label)t.Content).Text);
            Assert.Equal(new[] { "Shown" }, drawn);
        }

        [Fact]
        public void A_campus_tile_the_app_cannot_follow_says_so_instead_of_crashing()
        {
            // An administrator adds three tiles to ObdeVo's Learning channel: one to an account page other than coffee chats and
            // insights, a link tile not yet given its address, and a benefits tile not yet given its destination.
            JObject Tile(int id, int row, string title, string action, string value) => JObject.Parse(@"{ ""ChannelId"": 8090,
                ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Tile, Bravatec.Core"", ""platforms"": [{ ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Platform.Mobile, Bravatec.Core"" }],
                ""id"": " + id + @", ""name"": ""Tile"", ""columnIndex"": 0, ""colspan"": 5, ""rowIndex"": " + row + @", ""rowspan"": 2, ""content"": [{ ""ref"": ""title"", ""name"": ""Text"", ""value"": """ + title + @""" }],
                ""media"": [], ""action"": [{ ""ref"": """ + action + @""", ""value"": " + value + " }] }");
            var tiles = new[] { Tile(18399, 7, "My Account", "navigate", "\"account/settings\""), Tile(18398, 9, "Help Link", "absoluteurl", "null"),
                Tile(18397, 11, "Staff Perks", "navigate", "\"benefits\"") };
            lock (AppHost.Store)
                AppHost.Store.Table("campusTiles").Add(tiles);
            try
            {
                var learning = Tap(SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App()), "label \"Learning\"");
                var screen = Tap(learning, "label \"My Account\"");
                // An account page the app does not handle must raise the Coming Soon alert.
                Assert.Contains("-- alert \"Coming Soon\" \"This item is coming soon\"", screen);

                screen = Tap(Bravatec.Stubs.Screen.Do("answer OK"), "label \"Help Link\"");
                Assert.DoesNotContain("* crash", screen);
                // A link tile with a null address must raise a warning rather than crash.
                Assert.Contains("-- alert \"Warning\" \"Error Loading Tile action\"", screen);

                screen = Tap(Bravatec.Stubs.Screen.Do("answer OK"), "label \"Staff Perks\"");
                Assert.DoesNotContain("* crash", screen);
                Assert.Contains("-- alert \"Warning\" \"Error Loading Tile action\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    foreach (var tile in tiles)
                        tile.Remove();
            }
        }

        [Fact]
        public void A_branding_header_image_leaves_the_no_events_text_as_it_is()
        {
            // Alice's company's branding sets the menu container's header image.
            var file = JObject.Parse(@"{ ""Location"": ""brand/obdevo/MultiId/1001"", ""Filename"": ""Settings.json"", ""Value"": { ""CDN_MenuContainerHeaderImage"": ""https://cdn.example/header.png"" } }");
            lock (AppHost.Store)
                AppHost.Store.Table("files").Add(file);
            try
            {
                // Opens Events under Learning with the branding file in place.
                var screen = Tap(Tap(SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App()), "label \"Learning\""), "label \"Events\"");
                // A search that matches nothing makes the empty-list text show.
                screen = Type(screen, "entry (Search)", "zzz");

                Assert.Contains("label \"No Course Booking\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    file.Remove();
            }
        }
    }
}
