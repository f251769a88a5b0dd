using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The category icons of social learning (/v1/misc/SocialLearningIcons) and the urls of the custom ones.
    /// </summary>
    public class SocialLearningIcons
    {
        public List<Generic_Configuration> l_Icons { get; set; } = new List<Generic_Configuration>();
        public List<Documents> l_CustomIcons { get; set; } = new List<Documents>();
        public Dictionary<string, string> AzureUrls { get; set; } = new Dictionary<string, string>();
    }
}
