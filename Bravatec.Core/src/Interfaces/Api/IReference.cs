/*
 * Reference contract that exposes a read-only string value.
 */
namespace Bravatec.Core.Interfaces.Api {
	public interface IReference {
		string Value { get; }
	}
}
