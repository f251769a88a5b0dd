/*
 * Journey object kinds Item, Section, Journey and Dependancy, numbered 1 to 4.
 */
namespace Bravatec.Core.Enums.TableStorage.Journeys {
	public enum Object_Type {
		Item = 1,
		Section = 2,
		Journey = 3,
		Dependancy = 4
	}
}
