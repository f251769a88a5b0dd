/*
 * List formatting options, where InlineCss, at zero, is the only member.
 */
namespace Bravatec.Core.Models.Api.Campus.List {
	public enum Format {
		InlineCss = 0
	}
}
