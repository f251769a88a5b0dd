/*
 * Item contract with a nullable long id; it has the same shape as CampusManagement.IItem but is a
 * separate type.
 */
namespace Bravatec.Core.Interfaces.Api {
	public interface IItem {
		long? Id { get; set; }
	}
}
