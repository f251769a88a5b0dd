using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Plays one video full page. The navigation container disposes it when it is closed, which
    /// stops the playback.
    /// </summary>
    public class VideoPlayer : ContentPage
    {
        readonly MediaView mv_Player;

        public VideoPlayer(string title, string url)
        {
            Title = title;
            BackgroundColor = Color.Black;
            mv_Player = new MediaView { AutoPlay = true, Url = url };
            Content = mv_Player;
        }

        public void Dispose()
        {
            mv_Player.Url = null;
        }
    }
}
