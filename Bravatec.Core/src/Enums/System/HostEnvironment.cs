/*
 * Hosting environments numbered 0 to 4, where the zero default is Local.
 */
namespace Bravatec.Core.Enums.System {
	public enum HostEnvironment {
		Local = 0,
		PreProd = 1,
		Stage = 2,
		Demo = 3,
		Prod = 4
	}
}
