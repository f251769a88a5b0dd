/*
 * Coffee chat views numbered 1 to 9, including members 3 and 4 named only by underscores.
 */
namespace Bravatec.Core.Enums.Api.CoffeeChat {
	public enum ViewTypes {
		Recipient = 1,
		Invited = 2,
		_ = 3,
		__ = 4,
		DetailedView = 5,
		PermissionCheck = 6,
		Administration = 7,
		Topics = 8,
		Archived = 9
	}
}
