/*
 * Association contract with a read-only id and type id, and a settable first name and surname.
 */
namespace Bravatec.Core.Interfaces.Api {
	public interface IAssociation {

		long Id { get; }

		int TypeId { get; }

		string Firstname { get; set; }

		string Surname { get; set; }
	}
}
