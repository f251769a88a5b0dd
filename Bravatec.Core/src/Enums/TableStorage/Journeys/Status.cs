/*
 * Journey statuses start at 1, so a default 0 matches none of them.
 */
namespace Bravatec.Core.Enums.TableStorage.Journeys {
	public enum Status {
		Create_InProgress = 1,
		Locked,
		Paused,
		MissedDeadline,
		ProgressComplete
	}
}
