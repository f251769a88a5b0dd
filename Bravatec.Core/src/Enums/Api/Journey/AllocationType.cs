/*
 * Journey allocation scope with All as 1 and Allocated as 2, so no member is zero.
 */
namespace Bravatec.Core.Enums.Api.Journey {
	public enum AllocationType {
		All = 1,
		Allocated = 2
	}
}
