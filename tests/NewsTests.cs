/*
 * Likes a news post and checks that its like count shown in the feed goes from 1 to 2.
 */
using Xunit;
using static Tests.ScreenText;

namespace Tests
{
    public class NewsTests
    {
        [Fact]
        public void Liking_a_news_post_counts_the_like()
        {
            var screen = SignInTests.SignIn("alice", "alice-pass");
            screen = Tap(screen, "label \"News\"", after: "Keep up-to-date");
            Assert.Contains("(NewsPage)", screen);
            // Section cuts the screen from this post's headline to the next post's, so the "1"
            // counted is this post's own.
            Assert.Contains("label \"1\"", Section(screen, "Summer rota published", "Leeds store refit complete"));

            // The post's first icon is its like.
            screen = Tap(screen, "image SvgImageSource", after: "Summer rota published");

            // The count is read again from the screen that the tap returned, within the same
            // post's span.
            Assert.Contains("label \"2\"", Section(screen, "Summer rota published", "Leeds store refit complete"));
        }
    }
}
