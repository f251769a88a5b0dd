/*
 * Compliance requirement in which All is 2 and Any is 1, declared out of numeric order.
 */
namespace Bravatec.Core.Enums.Compliance.Property {
	public enum Requirement {
		All = 2,
		Any = 1
	}
}
