/*
 * Link kinds Parent, Related and Child numbered 0 to 2, with Parent as the default.
 */
namespace Bravatec.Core.Enums.CosmosDB {
	public enum LinkType {
		Parent = 0,
		Related = 1,
		Child = 2
	}
}
