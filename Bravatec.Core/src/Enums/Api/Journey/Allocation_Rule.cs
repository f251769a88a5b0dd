/*
 * Journey allocation rule, Individual or UserGroup, with Individual as the zero default.
 */
namespace Bravatec.Core.Enums.Api.Journey {
	public enum Allocation_Rule {
		Individual = 0,
		UserGroup = 1
	}
}
