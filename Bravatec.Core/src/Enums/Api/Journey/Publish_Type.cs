/*
 * Journey publish type with Optional as 9 and Mandatory as 10, so the zero default matches
 * neither.
 */
namespace Bravatec.Core.Enums.Api.Journey {
	public enum Publish_Type {
		Optional = 9,
		Mandatory = 10
	}
}
