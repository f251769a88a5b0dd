/*
 * Journey contract that carries only a nullable long id.
 */
namespace Bravatec.Core.Interfaces.Api.Journey {
	public interface IDependancyObject {
		long? Id { get; set; }
	}
}
