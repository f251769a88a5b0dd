using Bravatec.Stubs;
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
    }
}
