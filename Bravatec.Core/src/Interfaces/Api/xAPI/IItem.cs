/*
 * xAPI item contract with a string object type and a string id, unlike the long ids used
 * elsewhere.
 */
namespace Bravatec.Core.Interfaces.Api.xAPI {
	public interface IItem {
		string ObjectType { get; set; }

		string Id { get; set; }
	}
}
