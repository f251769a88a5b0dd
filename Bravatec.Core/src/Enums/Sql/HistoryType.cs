/*
 * History entry kinds numbered 1 to 8, with no member at zero.
 */
namespace Bravatec.Core.Enums.Sql {
	public enum HistoryType {
		Started = 1,
		Complete = 2,
		Failed = 3,
		Queued = 4,
		Skipped = 5,
		Certificate = 6,
		Viewed = 7,
		Downloaded = 8
	}
}
