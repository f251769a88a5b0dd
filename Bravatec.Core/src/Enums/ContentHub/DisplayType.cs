/*
 * Content hub display modes numbered 1 to 3, where None is 1 and not zero.
 */
namespace Bravatec.Core.Enums.ContentHub {
	public enum DisplayType {
		None = 1,
		Compact = 2,
		Detailed = 3
	}
}
