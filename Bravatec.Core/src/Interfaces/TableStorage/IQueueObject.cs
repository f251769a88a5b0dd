/*
 * Queue object contract that carries a nullable long id.
 */
namespace Bravatec.Core.Interfaces.TableStorage {
	public interface IQueueObject {
		long? Id { get; set; }
	}
}
