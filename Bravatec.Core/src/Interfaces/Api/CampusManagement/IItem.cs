/*
 * Campus management item contract with a nullable long id.
 */
namespace Bravatec.Core.Interfaces.Api.CampusManagement {
	public interface IItem {
		long? Id { get; set; }
	}
}
