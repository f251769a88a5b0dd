/*
 * List alignment options numbered 0 to 3, with None as the zero default.
 */
namespace Bravatec.Core.Models.Api.Campus.List {
	public enum Alignment {
		None = 0,
		Left = 1,
		Center = 2,
		Right = 3
	}
}
