/*
 * Export item contract with a nullable long id.
 */
namespace Bravatec.Core.Interfaces.Api {
	public interface IExportItem {
		long? Id { get; set; }
	}
}
