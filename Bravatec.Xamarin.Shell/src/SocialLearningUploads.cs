using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One page of social learning posts (/v1/misc/UserUploads): the live posts, the user's pending ones and the image url of each by file name.
    /// </summary>
    public class SocialLearningUploads
    {
        public List<SocialWithReadFlag> l_UserUploads { get; set; } = new List<SocialWithReadFlag>();
        public List<UserUploads> l_Pending { get; set; } = new List<UserUploads>();
        public Dictionary<string, string> l_UploadImages { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> l_PendingUploadImages { get; set; } = new Dictionary<string, string>();
    }
}
