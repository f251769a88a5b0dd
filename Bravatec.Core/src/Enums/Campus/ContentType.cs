/*
 * Campus content kinds numbered 0 to 4, with Url as the zero default.
 */
namespace Bravatec.Core.Enums.Campus {
	public enum ContentType {
		Url = 0,
		Content = 1,
		StringContent = 2,
		Json = 3,
		JSON_String = 4
	}
}
