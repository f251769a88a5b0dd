using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using Menu = Bravatec.Xamarin.Forms.Menu.Menu;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Init must come before any Xamarin.Forms view is built.
        /// </summary>
        public MenuTests() => AppHost.Init();

        /// <summary>
        /// The visibility check returns a fixed answer, so one tile is drawn and one is not.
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

            var menu = new Menu(data, new Bravatec.Xamarin.Shell.DataManager("session", new Bravatec.Xamarin.Shell.Options(), null, null, null));

            // Pre-render handlers run before render-complete ones.
            Assert.Equal(new[] { "pre-render", "render-complete" }, raised);
            // Only the grid with ClassId "Tiles" holds the drawn tiles.
            var drawn = menu.tileGridInner.Children.OfType<Grid>().Single(g => g.ClassId == "Tiles").Children.OfType<MenuTile>().Select(t => ((Label)t.Content).Text);
            Assert.Equal(new[] { "Shown" }, drawn);
        }
    }
}
