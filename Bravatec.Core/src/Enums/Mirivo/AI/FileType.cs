/*
 * AI file kinds numbered 1 to 4, with no member at zero.
 */
namespace Bravatec.Core.Enums.Mirivo.AI {
	public enum FileType {
		Resource = 1,
		Course = 2,
		CustomCourse = 3,
		Event = 4
	}
}
