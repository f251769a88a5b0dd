/*
 * Library view modes numbered 1 to 6, with no member at zero.
 */
namespace Bravatec.Core.Enums.Api.Library {
	public enum ViewType {
		Explore = 1,
		Uploads = 2,
		Shared = 3,
		Favourites = 4,
		Detailed = 5,
		Administration = 6
	}
}
