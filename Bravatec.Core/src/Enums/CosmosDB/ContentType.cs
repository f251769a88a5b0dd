/*
 * Stored content kinds in which None is -1, so the zero default names no member.
 */
namespace Bravatec.Core.Enums.CosmosDB {
	public enum ContentType {
		None = -1,
		Text = 1,
		Uri = 2,
		Image = 3,
		Video = 4
	}
}
