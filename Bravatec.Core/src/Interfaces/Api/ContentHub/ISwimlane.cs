/*
 * Content hub swimlane contract that exposes only a settable name.
 */
namespace Bravatec.Core.Interfaces.Api.ContentHub {
	public interface ISwimlane {
		string Name { get; set; }
	}
}
