using Bravatec.Stubs;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class BenefitsTests
    {
        [Fact]
        public void A_benefits_tile_opens_its_content()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass", () => new MelriVo.App());
            screen = Tap(screen, "label \"Life at Work\"");
            Assert.Contains("(BenefitsMenu)", screen);
            // A folder's tiles, then one of them.
            screen = Tap(screen, "wellbeing.png");
            screen = Tap(screen, "cycle.png");

            Assert.Contains("(BenefitsContent)", screen);
            Assert.Contains("Spread the cost of a new bike over twelve months, tax free.", screen);
        }

        [Fact]
        public void Back_from_a_folder_inside_a_folder_returns_to_the_top_level()
        {
            // A folder inside Wellbeing, with one tile of its own.
            static JObject Tile(int id, int parent, string name, string image) => new JObject
            {
                ["Id"] = id, ["MultiId"] = 1001, ["Parent_Id"] = parent, ["Description"] = name, ["l_TileContent"] = new JArray(), ["l_TileLinks"] = new JArray(),
                ["l_AlternativeTileContent"] = null, ["l_Images"] = new JArray(new JObject { ["KeyId"] = 1426, ["LinkTableId"] = 0, ["Id"] = id + 10, ["Description"] = image }),
            };
            JObject folder, tile;
            lock (AppHost.Store)
            {
                // NextId gives a free Id. The folder takes it and the tile takes id + 1 with the
                // folder as its parent, while the folder's parent places it inside Wellbeing as
                // the comment above says.
                int id = AppHost.Store.NextId("benefitTiles", "Id");
                AppHost.Store.Table("benefitTiles").Add(folder = Tile(id, 24301, "Mindfulness", "mindfulness.png"));
                AppHost.Store.Table("benefitTiles").Add(tile = Tile(id + 1, id, "Breathing", "breathing.png"));
            }
            try
            {
                var screen = SignInTests.SignIn("alice", "alice-pass", () => new MelriVo.App());
                screen = Tap(screen, "label \"Life at Work\"");
                screen = Tap(screen, "wellbeing.png");
                screen = Tap(screen, "mindfulness.png");
                Assert.Contains("breathing.png", screen);

                // The first Back leaves Mindfulness for Wellbeing, where the seeded cycle tile
                // shows again.
                screen = Tap(screen, "label \"< Back\"");
                Assert.Contains("cycle.png", screen);
                screen = Tap(screen, "label \"< Back\"");

                // The second Back reaches the top level: Wellbeing is listed, its tiles are not,
                // and no Back link remains.
                Assert.Contains("wellbeing.png", screen);
                Assert.DoesNotContain("cycle.png", screen);
                Assert.DoesNotContain("< Back", screen);
            }
            finally
            {
                lock (AppHost.Store)
                {
                    // Each JObject is removed from the table array it was added to.
                    folder.Remove();
                    tile.Remove();
                }
            }
        }
    }
}
