/*
 * Content hub view modes, Modal as 1 or Redirect as 2, with no member at zero.
 */
namespace Bravatec.Core.Enums.ContentHub {
	public enum ViewType {
		Modal = 1,
		Redirect = 2
	}
}
