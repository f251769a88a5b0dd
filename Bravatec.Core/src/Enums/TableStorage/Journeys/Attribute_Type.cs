/*
 * Journey attribute kinds, where Title, numbered 1, is the only member.
 */
namespace Bravatec.Core.Enums.TableStorage.Journeys {
	public enum Attribute_Type {
		Title = 1
	}
}
