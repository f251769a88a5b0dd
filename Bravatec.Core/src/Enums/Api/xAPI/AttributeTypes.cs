/*
 * xAPI attribute kinds, where Session_Time, numbered 1, is the only member.
 */
namespace Bravatec.Core.Enums.Api.xAPI {
	public enum AttributeTypes {
		Session_Time = 1
	}
}
