/*
 * Benefit contract made of a name plus an identifier typed as object, so any key type fits.
 */
namespace Bravatec.Core.Interfaces.Api.Campus {
	public interface IBenefitObject {
		object UniqueIdentifier { get; set; }

		string Name { get; set; }
	}
}
