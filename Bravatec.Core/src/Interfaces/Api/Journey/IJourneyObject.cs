/*
 * Journey contract that exposes only a settable name.
 */
namespace Bravatec.Core.Interfaces.Api.Journey {
	public interface IJourneyObject {
		string Name { get; set; }
	}
}
