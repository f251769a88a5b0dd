/*
 * Course kinds Internal, Scorm and xAPI, with Internal as the zero default.
 */
namespace Bravatec.Core.Enums.Api.Courses {
	public enum Type {
		Internal = 0,
		Scorm = 1,
		xAPI = 2
	}
}
