using System;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A social learning post with whether the signed-in user has viewed it.
    /// </summary>
    public class SocialWithReadFlag : UserUploads
    {
        public DateTime? ReadDate { get; set; }
        public bool Viewed { get; set; }
        public string TitleToDisplay => Title;
    }
}
