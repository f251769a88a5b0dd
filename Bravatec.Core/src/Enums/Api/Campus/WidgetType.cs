/*
 * Lists numbered widget kinds; the values skip 7 and 9 to 11, and List alone carries a negative
 * number, -2.
 */
namespace Bravatec.Core.Enums.Api.Campus {
	public enum WidgetType {
		UserProgress = 1,
		List = -2,
		ActivtyCentre = 2,
		News = 3,
		Tiles = 4,
		ContextMenu = 5,
		SearchBox = 6,
		Discover = 8,
		Tile = 12,
		Legacy = 13,
		UserManagement = 14,
		Compliance = 15,
		LearningJourney = 16,
		Report = 17,
		JourneyReporting = 18,
		ComplianceReporting = 19,
		ReportingSuite = 20
	}
}
