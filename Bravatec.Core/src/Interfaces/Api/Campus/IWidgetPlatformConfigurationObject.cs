/*
 * Per-platform widget configuration contract that exposes only a name.
 */
namespace Bravatec.Core.Interfaces.Api.Campus {
	public interface IWidgetPlatformConfigurationObject {
		string Name { get; set; }
	}
}
