/*
 * Benefit discount kinds, with Percentage as the zero default and AbsoluteValue as 1.
 */
namespace Bravatec.Core.Models.Api.Campus.Benefit {
	public enum DiscountType {
		Percentage = 0,
		AbsoluteValue = 1
	}
}
