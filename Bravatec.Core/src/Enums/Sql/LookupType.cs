/*
 * Lookup kinds with fixed, non-sequential numbers; Image at 12622 stands apart from the run 12601
 * to 12604.
 */
namespace Bravatec.Core.Enums.Sql {
	public enum LookupType {
		Folder = 12601,
		Document = 12602,
		Pdf = 12603,
		Audio = 12604,
		Image = 12622
	}
}
