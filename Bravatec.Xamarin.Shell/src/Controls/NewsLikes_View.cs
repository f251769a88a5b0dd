using System;

namespace Bravatec.Xamarin.Shell.Controls
{
    /// <summary>
    /// Who liked a news post, and when.
    /// </summary>
    public class NewsLikes_View
    {
        public DateTime LikeDate { get; set; }
        public string Liker { get; set; }
        public int MultiUserId { get; set; }
    }
}
