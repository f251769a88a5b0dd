/*
 * Channel contract that exposes only a settable name.
 */
namespace Bravatec.Core.Interfaces.Api.Campus {
	public interface IChannelObject {
		string Name { get; set; }
	}
}
