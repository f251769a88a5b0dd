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
        public MenuTests() => AppHost.Init();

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

            var menu = new Menu(data, new Bravatec.Xamarin.Shell.DataManager("session", new Bravatec.Xamarin.Shell.Options(), null, null, null));

            Assert.Equal(new[] { "pre-render", "render-complete" }, raised);
            var drawn = menu.tileGridInner.Children.OfType<Grid>().Single(g => g.ClassId == "Tiles").Children.OfType<MenuTile>().Select(t => ((Label)t.Content).Text);
            Assert.Equal(new[] { "Shown" }, drawn);
        }

        [Fact]
        public void A_campus_tile_to_an_account_page_the_app_does_not_have_is_coming_soon()
        {
            // An administrator adds a tile to ObdeVo's Learning channel that goes to an account page other than coffee chats and insights.
            var tile = JObject.Parse(@"{ ""ChannelId"": 8090, ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Tile, Bravatec.Core"",
                ""platforms"": [{ ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Platform.Mobile, Bravatec.Core"" }], ""id"": 18399, ""name"": ""Account tile"",
                ""columnIndex"": 0, ""colspan"": 5, ""rowIndex"": 7, ""rowspan"": 2, ""content"": [{ ""ref"": ""title"", ""name"": ""Text"", ""value"": ""My Account"" }],
                ""media"": [], ""action"": [{ ""ref"": ""navigate"", ""value"": ""account/settings"" }] }");
            lock (AppHost.Store)
                AppHost.Store.Table("campusTiles").Add(tile);
            try
            {
                var screen = Tap(SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App()), "label \"Learning\"");
                screen = Tap(screen, "label \"My Account\"");

                Assert.DoesNotContain("* crash", screen);
                Assert.Contains("-- alert \"Coming Soon\" \"This item is coming soon\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
                    tile.Remove();
            }
        }

        [Fact]
        public void A_campus_link_tile_with_no_address_yet_warns_instead_of_crashing()
        {
            // An administrator adds a link tile to ObdeVo's Learning channel before giving it its address.
            var tile = JObject.Parse(@"{ ""ChannelId"": 8090, ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Tile, Bravatec.Core"",
                ""platforms"": [{ ""$type"": ""Bravatec.Core.Models.Api.Campus.Widget.Platform.Mobile, Bravatec.Core"" }], ""id"": 18398, ""name"": ""Link tile"",
                ""columnIndex"": 0, ""colspan"": 5, ""rowIndex"": 7, ""rowspan"": 2, ""content"": [{ ""ref"": ""title"", ""name"": ""Text"", ""value"": ""Help Link"" }],
                ""media"": [], ""action"": [{ ""ref"": ""absoluteurl"", ""value"": null }] }");
            lock (AppHost.Store)
                AppHost.Store.Table("campusTiles").Add(tile);
            try
            {
                var screen = Tap(Tap(SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App()), "label \"Learning\""), "label \"Help Link\"");

                Assert.DoesNotContain("* crash", screen);
                Assert.Contains("-- alert \"Warning\" \"Error Loading Tile action\"", screen);
            }
            finally
            {
                lock (AppHost.Store)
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
                var screen = Tap(Tap(SignInTests.SignIn("alice", "alice-pass", () => new ObdeVo.App()), "label \"Learning\""), "label \"Events\"");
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
