using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// User profile extended with the configuration profile id and a profile address.
	/// </summary>
	public class MultiUserProfile : MultiUser //team Member Profiles(what exists in their MultiUser Table along with any other relative data)
	{
        public int ConfigProfileId { get; set; }
        public string ProfileUrl { get; set; }
    }
}
