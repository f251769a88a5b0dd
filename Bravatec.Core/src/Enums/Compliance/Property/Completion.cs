/*
 * Compliance completion flag in which Optional is zero and so is the default.
 */
namespace Bravatec.Core.Enums.Compliance.Property {
	public enum Completion {
		Optional = 0,
		Mandatory = 1
	}
}
