/*
 * User group rule kinds numbered 0 to 3, with Include as the zero default.
 */
namespace Bravatec.Core.Enums.Api.UserGroup {
	public enum RuleType {
		Include = 0,
		Exclude = 1,
		And = 2,
		Or = 3
	}
}
