/*
 * Journey item contract with a nullable id, a name and a nullable order.
 */
namespace Bravatec.Core.Interfaces.Api.Journey {
	public interface IItemObject {
		long? Id { get; set; }

		string Name { get; set; }

		int? Order { get; set; }
	}
}
