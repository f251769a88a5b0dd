/*
 * Lookup sort orders with Default as 1 and Popularity as 2, so zero is undefined.
 */
namespace Bravatec.Core.Enums.Sql {
	public enum LookupSortByType {
		Default = 1,
		Popularity = 2
	}
}
